/*
 * Defines two token types for the service clients. Each returns a fixed header key, and each
 * serializes itself by writing all its public properties as JSON, encoding that text as UTF-8
 * bytes and turning the bytes into Base64. The first type carries client, user and auth fields;
 * the second carries only database, session id and session key.
 */
using System;
using System.Text;
using Newtonsoft.Json;

namespace PsrApi.Internals.ServiceClients
{
    class AuthenticationToken : IAuthenticationToken
    {
        public string SessionId { get; set; }
        public string ClientVersion { get; set; }
        public string ClientInstanceId { get; set; }
        public string Database { get; set; }
        public string UserName { get; set; }
        public string UserHash { get; set; }
        public string UserHashSign { get; set; }
        public string AuthOptions { get; set; }
        public string ClientType { get; set; }

        public string HeaderKey()
        {
            return "Token";
        }

        public string Serialize()
        {
            // Json.NET keeps null properties by default, so a token with only Database set still
            // lists all nine names in its JSON before encoding.
            return Convert.ToBase64String(Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(this)));
        }
    }

    public class AuthenticationToken2 : IAuthenticationToken
    {
        public string Database { get; set; }
        public string SessionId { get; set; }
        public string SessionKey { get; set; }

        public string HeaderKey()
        {
            return "token2";
        }

        public string Serialize()
        {
            return Convert.ToBase64String(Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(this)));
        }

    }

}
