/*
 * Registers a user with a remote accounts service through three chained HTTP GET calls run as a
 * coroutine: initRegistration returns a regToken, register sends the collected data and profile
 * fields with that token, and finalizeRegistration completes it. Callers fill the field tables
 * through the setters and then call Send, and setEmail must have run because register reads that
 * entry directly. The object is kept across scene loads during the exchange and destroys its own
 * GameObject when the chain ends, whether it succeeds or stops early.
 */
using System;
using System.Collections;
using UnityEngine;

[Serializable]
class GigyaResponse {
	// 200 OK
	public string regToken;
	// 400 for errrrs
	public int statusCode;
	public int errorCode;
	public string statusReason;
	public string callId;
	public string time;
	// Finalize
	public bool newUser;
	public string UID;

	public bool isRegistered;
	public GigyaResponse() {
		// Starting at zero lets a reply without an errorCode field count as success in the
		// errorCode > 0 checks.
		errorCode = 0;
	}
}

public class GigyaRegistration : MonoBehaviour {
	const string GIGYA_APIKEY = "YOUR_GIGYA_API_KEY";
	const string GIGYA_SECRET = "YOUR_GIGYA_SECRET";
	const string GIGYA_USER_KEY = "YOUR_GIGYA_USER_KEY";
	const string GIGYA_UNIVERSAL_USER_PASSWORD = "YOUR_GIGYA_UNIVERSAL_PASSWORD";
	/// <summary>
	/// {0} takes the accounts method name and {1} takes extra query parameters already starting
	/// with "&amp;", e.g. "register" with "&amp;regToken=abc" gives
	/// ".../accounts.register?apiKey=...&amp;secret=...&amp;regToken=abc".
	/// </summary>
	const string GIGYA_URL = "https://accounts.us1.gigya.com/accounts.{0}?apiKey=" + GIGYA_APIKEY + "&secret=" + GIGYA_SECRET + "{1}";

    /// <summary>
    /// Hashtable.Add in the setters throws ArgumentException if the same setter is called twice,
    /// and enumeration order is not insertion order, so key order in the built JSON is unspecified.
    /// </summary>
    Hashtable mProfileFields = new Hashtable();
    Hashtable mDataFields = new Hashtable();

    IEnumerator SendToServer() {
		// Keeps the object alive across scene loads so the coroutine can finish.
		DontDestroyOnLoad(this);

		// Check if we can contact the Server
		if (Application.internetReachability == NetworkReachability.NotReachable)	{
			Debug.LogWarning ("Gigya not reachable.");
			Destroy (gameObject);
			yield break;
		}

		WWW request;
		request = new WWW(string.Format(GIGYA_URL, "initRegistration", ""));

		yield return request; // Wait until the download is done

		// Check for errors
		if (!(string.IsNullOrEmpty(request.error))) {
			Debug.LogWarning ("There was an error sending initRegistration to Gigya: Response:\n" + request.error);
			Destroy (gameObject);
			yield break;
		}

		// Get the regToken ... ?
		GigyaResponse g = new GigyaResponse();
		JsonUtility.FromJsonOverwrite(request.text, g);
		if (g.errorCode > 0 ) {
			Debug.Log("1 : " + request.text);
			Destroy(gameObject);
			yield break;
		}

		// If setEmail was never called the lookup returns null and ToString throws, ending the
		// coroutine before any Destroy runs.
		request = new WWW(string.Format(GIGYA_URL, "register", "&data="+WWW.EscapeURL(GetData())
			+ "&email="+WWW.EscapeURL(mProfileFields["email"].ToString())
			+ "&password="+ GIGYA_UNIVERSAL_USER_PASSWORD
			+ "&profile="+WWW.EscapeURL(GetProfile())
		    + "&regToken="+g.regToken));

		yield return request; // Wait until the download is done

		// Check for errors
		if (!(string.IsNullOrEmpty(request.error))) {
			Debug.LogWarning ("There was an error sending register to Gigya: Response:\n" + request.error);
			Destroy (gameObject);
			yield break;
		}

		// Get the regToken ... ?
		JsonUtility.FromJsonOverwrite(request.text, g);
		// Error 400009 means the account already exists, so the chain stops here without
		// finalizing and without logging it as a failure.
		if (g.errorCode == 400009) {
			// Already registered. Carry on.
			Debug.Log("Already Gigya registered.");
			Destroy(gameObject);
			yield break;
		}
		if (g.errorCode > 0 ) {
			Debug.Log("2 : " + request.text);
			Destroy(gameObject);
			yield break;
		}

		// g.regToken is the register reply's token if it sent one, otherwise the initRegistration
		// token kept by the overwrite.
		request = new WWW(string.Format(GIGYA_URL, "finalizeRegistration", "&regToken="+g.regToken));
		yield return request;
		// Check for errors
		if (!(string.IsNullOrEmpty(request.error))) {
			Debug.LogWarning ("There was an error sending finalizeRegistration to Gigya: Response:\n" + request.error);
			Destroy (gameObject);
			yield break;
		}

		// The finalize reply body is not parsed; only a transport error changes the log.
		Destroy(gameObject);
	}

	public void Send() {
		StartCoroutine(SendToServer());
	}

	public void setPlayerId(string value) {
		mDataFields.Add("playerId", value);
	}

	public void setProductVersion(string value) {
		mDataFields.Add("productVersion", value);
	}

	string GetData() {
		// With playerId "p1" this yields {"mobilereg":1,"playerId":"p1"}.
		string data = "{\"mobilereg\":1";

		foreach( DictionaryEntry entry in mDataFields) {
			data += "," + string.Format("\"{0}\":\"{1}\"",entry.Key,entry.Value);
		}

		return data + "}";
	}

	public void setEmail(string value) {
		mProfileFields.Add("email", value);
	}

	public void setFirstName(string value) {
		mProfileFields.Add("firstName", value);
	}

	public void setLastName(string value) {
		mProfileFields.Add("lastName", value);
	}


	string GetProfile() {
		string data = "{";
		// The counter puts a comma only between entries, so an empty table gives "{}" and email
		// "a" plus firstName "b" gives {"email":"a","firstName":"b"} in table order.
		int count = 0;
		foreach( DictionaryEntry entry in mProfileFields) {
			if(count++ > 0)
				data += ",";
			data += string.Format("\"{0}\":\"{1}\"",entry.Key,entry.Value);
		}

		return data+"}";
	}
}
