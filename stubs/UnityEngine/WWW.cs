// Stand-in for the engine's web request: nothing goes over the network. Each request is handed
// to the handler registered in-process for its host, which answers with the response text or
// sets error; a host with no handler cannot be resolved.
using System;
using System.Collections.Generic;
using System.Net;
using System.Text.Json;

namespace UnityEngine
{
    public class WWW : CustomYieldInstruction
    {
        private static readonly Dictionary<string, Func<WWW, string>> s_handlers = new Dictionary<string, Func<WWW, string>>();

        public string url { get; private set; }
        public byte[] postData { get; private set; }
        public Dictionary<string, string> requestHeaders { get; private set; }
        public string text { get; private set; }
        public string error { get; set; }
        public bool isDone { get; private set; }

        /// <summary>Answers the requests to a host (the part of the URL between :// and the path).</summary>
        public static void RegisterHandler(string host, Func<WWW, string> handler)
        {
            s_handlers[host] = handler;
        }

        public WWW(string url) : this(url, null, new Dictionary<string, string>())
        {
        }

        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            this.url = url;
            this.postData = postData;
            requestHeaders = headers;
            Func<WWW, string> handler;
            Uri uri;
            if (Uri.TryCreate(url, UriKind.Absolute, out uri) && s_handlers.TryGetValue(uri.Host, out handler))
                text = handler(this) ?? string.Empty;
            else
                error = "Cannot resolve destination host";
            isDone = true;
        }

        public override bool keepWaiting
        {
            get { return !isDone; }
        }

        public static string EscapeURL(string s)
        {
            return WebUtility.UrlEncode(s);
        }
    }

    public static class JsonUtility
    {
        /// <summary>Sets the object's fields named in the JSON; the others keep their values.</summary>
        public static void FromJsonOverwrite(string json, object objectToOverwrite)
        {
            using (JsonDocument doc = JsonDocument.Parse(json))
                foreach (JsonProperty property in doc.RootElement.EnumerateObject())
                {
                    var field = objectToOverwrite.GetType().GetField(property.Name);
                    if (field != null)
                        field.SetValue(objectToOverwrite, property.Value.Deserialize(field.FieldType));
                }
        }
    }
}
