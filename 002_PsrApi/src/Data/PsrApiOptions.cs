/*
 * Carries client name, version and a factory for HTTP message handlers.
 */
using System;
using System.Net.Http;

namespace PsrApi.Data
{
    public class PsrApiOptions
    {
        public Func<HttpMessageHandler> HttpMessageHandlerFactoryCallback;
        public Version ClientVersion;
        public string ClientName;
    }
}
