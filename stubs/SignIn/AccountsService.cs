// Stand-in for the sign-in service: answers the accounts calls (initRegistration, register,
// finalizeRegistration) handed to it by the engine's WWW stand-in, in memory and
// with no network. It keeps the registrations it was given, hands out a regToken, finalizes it,
// and answers an error for a missing or bad field.
using System;
using System.Collections.Generic;
using System.Text.Json;
using System.Web;
using UnityEngine;

namespace SignIn
{
    public class AccountsService
    {
        private readonly Dictionary<string, string> m_emailByRegToken = new Dictionary<string, string>();
        private readonly Dictionary<string, string> m_uidByEmail = new Dictionary<string, string>();

        /// <summary>The answer to one request; the host registers this for the service's host name.</summary>
        public string Handle(WWW request)
        {
            var uri = new Uri(request.url);
            var query = HttpUtility.ParseQueryString(uri.Query);
            // Any non-empty apiKey is accepted here, while the real accounts service also rejects
            // a key it does not know.
            if (string.IsNullOrEmpty(query["apiKey"]))
                return Error(400002, "Missing required parameter: apiKey");
            string regToken = query["regToken"];
            switch (uri.AbsolutePath.Substring(uri.AbsolutePath.LastIndexOf('.') + 1))
            {
                case "initRegistration":
                    regToken = Guid.NewGuid().ToString("N");
                    m_emailByRegToken[regToken] = null;
                    return Answer(new Dictionary<string, object> { { "regToken", regToken } });
                case "register":
                    string email = query["email"];
                    if (regToken == null || !m_emailByRegToken.ContainsKey(regToken))
                        return Error(400006, "Invalid parameter value: regToken");
                    // The password is only checked for presence and is never stored, so no account
                    // made here can later be signed into with it.
                    foreach (var field in new[] { "email", "password", "profile", "data" })
                        if (string.IsNullOrEmpty(query[field]))
                            return Error(400002, "Missing required parameter: " + field);
                    if (!email.Contains("@") || m_uidByEmail.ContainsKey(email))
                        return Error(400009, "Validation error: email");
                    m_emailByRegToken[regToken] = email;
                    return Answer(new Dictionary<string, object> { { "regToken", regToken } });
                case "finalizeRegistration":
                    string registered;
                    if (regToken == null || !m_emailByRegToken.TryGetValue(regToken, out registered) || registered == null)
                        return Error(400006, "Invalid parameter value: regToken");
                    m_emailByRegToken.Remove(regToken);
                    string uid = Guid.NewGuid().ToString("N");
                    m_uidByEmail[registered] = uid;
                    return Answer(new Dictionary<string, object> { { "newUser", true }, { "UID", uid }, { "isRegistered", true } });
                default:
                    return Error(400096, "Not supported: " + uri.AbsolutePath);
            }
        }

        private static string Error(int errorCode, string reason)
        {
            return JsonSerializer.Serialize(new Dictionary<string, object> { { "statusCode", 400 }, { "errorCode", errorCode }, { "statusReason", reason } });
        }

        private static string Answer(Dictionary<string, object> fields)
        {
            fields["statusCode"] = 200;
            fields["errorCode"] = 0;
            fields["statusReason"] = "OK";
            fields["time"] = DateTime.UtcNow.ToString("o");
            return JsonSerializer.Serialize(fields);
        }
    }
}
