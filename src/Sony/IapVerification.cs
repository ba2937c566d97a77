using System;
using System.Collections;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using UnityEngine.Purchasing;
using Sony;
using UnityEngine;
using QuameVio.Purchasing;

namespace Sony
{
	public class IapVerification : MonoBehaviour, IReceiptValidator
    {
        public static IapVerification Instance;

        const string verifyReceiptURL = "https://iap-api.example/prod/iap";

        [HideInInspector]
        public bool DoCancelRequest;

        public void Init()
        {
            if (Instance == null)
            {
                Instance = this;
            }
        }

        public void Verify(Product p, Action<bool> callback)
        {
            Hashtable jsondec = MiniJSON.jsonDecode(p.receipt) as Hashtable;
            string purchaseData = jsondec["Payload"].ToString();

            purchaseData = GetAndroidPurchaseToken(purchaseData);

            StartCoroutine(VerifyCR(p.definition.storeSpecificId, purchaseData, callback));
        }


        public void Validate(Product p, Action<bool, Product> callback)
        {
            Verify(p, valid => callback(valid, p));
        }

        public void CancelRequest()
        {
            DoCancelRequest = true;
        }

        public void Verify(string productId, string purchaseData, Action<bool> callback)
        {
            StartCoroutine(VerifyCR(productId, purchaseData, callback));
        } 

        IEnumerator VerifyCR(string productId, string purchaseData, Action<bool> callback)
        {
            if(GameConstants.GetInt("IAP_VERIFICATION_ENABLED") == 0)
            {
                Analytics.Basic_Event("IapValidation_Disabled");

                callback(true);
                yield break;
            }

            DoCancelRequest = false;

            #region Construct body

            string platform = string.Empty;
            #if UNITY_ANDROID
            platform = "google";
            #elif UNITY_IOS
            platform = "apple";
            #endif

            DateTime epochStart = new DateTime(1970, 1, 1,0,0,0,DateTimeKind.Utc);
            string cur_time = ((int)(DateTime.UtcNow - epochStart).TotalSeconds).ToString();

            #region body construction

            string body = "{"
                + "\"signature\":" + "\"" + GenerateSignature(purchaseData, cur_time) + "\",";

            body += "\"time\":" + "\"" + cur_time + "\",";
            body +="\"platform\":" + "\"" + platform + "\",";
            body += "\"receipt\":" + "\"" + purchaseData + "\",";
            body += "\"productId\":" + "\"" + productId + "\"}";



            #endregion
            #endregion
            byte[] encodedBody = System.Text.Encoding.ASCII.GetBytes(body);

            Dictionary<string, string> headers = new Dictionary<string, string>
            {
                {"Content-Type", "application/json"}
            };

            #region request update
            WWW www = new WWW(verifyReceiptURL, encodedBody, headers);
            #endregion

            #region verify event
            Analytics.Basic_Event("IapValidation_Attempt");
            #endregion

            yield return www;

            if (DoCancelRequest)
            {
                Analytics.Basic_Event("IapValidation_Cancelled");
                yield break;
            }

            #region response event
            Analytics.Basic_Event("IapValidation_Response");
            #endregion

            Hashtable response = new Hashtable();

            try
            {
                response = MiniJSON.jsonDecode(www.text) as Hashtable;
            }
            catch (Exception)
            {
                SonyLog.Error(this, "Could not parse incoming verification JSON response.\nFull response: "+ www.text);
                #region response error event
                Analytics.Basic_Event("IapValidation_ParseError");
                #endregion
            }

            if (response == null || Convert.ToInt32(response["result"]) == 0)
            {
                SonyLog.Warning(this, "Received a failed verification response for product purchase: " + productId + "\nFull response: " + www.text);
                #region response error event
                Analytics.Basic_Event("IapValidation_Failed");
                #endregion

                callback(false);

                yield break;
            }

            string rSig = string.Empty;
            string rTime = string.Empty;
            string rTransactionId = string.Empty;
            try
            {
                rSig = response["signature"].ToString();
                rTime = response["time"].ToString();
                rTransactionId = response["transactionId"].ToString();
            }
            catch (Exception)
            {
                SonyLog.Error(this, "Could not find a necessary key in verification responsen\nFull response: " + www.text);
                #region response error event
                Analytics.Basic_Event("IapValidation_KeyError");
                #endregion
            }
            
            if (!VerifySignature(rTime, rTransactionId, productId, rSig))
            {
                SonyLog.Log(this, "Incoming IAP verification message's signature did not validate.");
                #region response error event
                Analytics.Basic_Event("IapValidation_Failed_BadSig");
                #endregion
                callback(false);
                yield break;
            }

            int purchaseState = Convert.ToInt32(response["purchaseState"]);

            callback(purchaseState == 0);

            #region response success event
            Analytics.Basic_Event("IapValidation_Success");
            #endregion
        }

        string GetAndroidPurchaseToken(string receiptPayload)
        {
            Hashtable payloadHash = MiniJSON.jsonDecode(receiptPayload) as Hashtable;

            if (payloadHash == null)
            {
                return null;
            }

            if (!payloadHash.ContainsKey("json"))
            {
                return null;
            }


            string json = payloadHash["json"].ToString();
            Hashtable jsonHash = MiniJSON.jsonDecode(json) as Hashtable;
            if (jsonHash != null && jsonHash.ContainsKey("purchaseToken"))
            {
                return jsonHash["purchaseToken"].ToString();
            }

            return null;
        }

#region Signature methods
        string GenerateSignature(string receipt, string time)
        {
            byte[] hashByteInput = Encoding.UTF8.GetBytes(receipt + Keys.LAMBDA_SEC_SIG + time);
           
            MD5 md5 = new MD5CryptoServiceProvider();
            byte[] targetData = md5.ComputeHash(hashByteInput);

            return BitConverter.ToString(targetData).Replace("-", string.Empty).ToLower();
        }

        bool VerifySignature(string time, string transactionId, string productId,string receivedSignature)
        {
            //you have less than 5 digits for time, time is incorrect
            if (time.Length < 5)
            {
                return false;
            }

            string generatedSignature = GenerateSignature(transactionId + productId, time);

            if (generatedSignature != receivedSignature)
            {
                return false;
            }

            return true;
        }
#endregion
    }
}
