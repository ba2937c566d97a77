// Stand-in for the receipt-check server that the game posts purchase receipts to. It answers in
// process behind the engine stand-in's WWW, for the host it is given; nothing goes over the
// network. A request is valid when its signature is the MD5 of receipt + shared secret + time;
// the answer then carries the receipt as the transaction id, signed the same way.
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using UnityEngine;

namespace ReceiptCheck
{
    public class ReceiptCheckServer
    {
        private readonly string m_secret;

        /// <summary>Receipts that were checked, with whether each was valid.</summary>
        public readonly List<KeyValuePair<string, bool>> Checked = new List<KeyValuePair<string, bool>>();

        public ReceiptCheckServer(string host, string secret)
        {
            m_secret = secret;
            WWW.RegisterHandler(host, Handle);
        }

        private string Handle(WWW request)
        {
            var body = JsonSerializer.Deserialize<Dictionary<string, string>>(Encoding.ASCII.GetString(request.postData));
            string receipt = body.GetValueOrDefault("receipt");
            string time = body.GetValueOrDefault("time") ?? string.Empty;
            bool valid = !string.IsNullOrEmpty(receipt) && body.GetValueOrDefault("signature") == Sign(receipt + m_secret + time);
            Checked.Add(new KeyValuePair<string, bool>(receipt, valid));
            if (!valid)
                return JsonSerializer.Serialize(new Dictionary<string, object> { { "result", 0 } });
            string productId = body.GetValueOrDefault("productId");
            string now = DateTimeOffset.UtcNow.ToUnixTimeSeconds().ToString();
            return JsonSerializer.Serialize(new Dictionary<string, object>
            {
                { "result", 1 }, { "purchaseState", 0 }, { "time", now }, { "transactionId", receipt },
                { "signature", Sign(receipt + productId + m_secret + now) }
            });
        }

        private static string Sign(string text)
        {
            return Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(text))).ToLowerInvariant();
        }
    }
}
