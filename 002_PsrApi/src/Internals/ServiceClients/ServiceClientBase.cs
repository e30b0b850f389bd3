using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace PsrApi.Internals.ServiceClients
{
    /// <summary>
    /// The wire form, which the server follows: every call is POST {server}/{Service}/{Method} with a
    /// JSON array of the arguments as its body and the token under Token.HeaderKey() as
    /// Token.Serialize() (ServiceClient adds its CsrfToken under "CsrfToken"). The answer is the
    /// result as JSON, its objects named by the server's type names in "$type"; an error is a
    /// non-success status with {"Code": "&lt;PsrApiExceptionCode name&gt;", "Message": "..."}. A
    /// server that can't be reached, or that answers 503 for a procedure it doesn't offer, gives
    /// ConnectionToServerDown.
    /// </summary>
    internal abstract class ServiceClientBase
    {
        internal static readonly JsonSerializerSettings ReadSettings = new JsonSerializerSettings
        {
            TypeNameHandling = TypeNameHandling.Auto,
            SerializationBinder = new InheritanceSerializationBinder()
        };

        private readonly HttpClient _httpClient;
        private readonly string _service;

        public IAuthenticationToken Token { get; set; }

        protected ServiceClientBase(HttpClient httpClient, string service)
        {
            _httpClient = httpClient;
            _service = service;
        }

        protected virtual void AddHeaders(HttpRequestMessage request)
        {
            if (Token != null)
            {
                request.Headers.Add(Token.HeaderKey(), Token.Serialize());
            }
        }

        protected Task Call(string method, params object[] args)
        {
            return Call<object>(method, args);
        }

        protected async Task<T> Call<T>(string method, params object[] args)
        {
            var request = new HttpRequestMessage(HttpMethod.Post, _service + "/" + method)
            {
                Content = new StringContent(JsonConvert.SerializeObject(args), Encoding.UTF8, "application/json")
            };
            AddHeaders(request);

            HttpResponseMessage response;
            try
            {
                response = await _httpClient.SendAsync(request);
            }
            catch (HttpRequestException)
            {
                throw new PsrApiException(PsrApiExceptionCode.ConnectionToServerDown);
            }

            var body = await response.Content.ReadAsStringAsync();
            if (response.StatusCode == HttpStatusCode.ServiceUnavailable)
            {
                throw new PsrApiException(PsrApiExceptionCode.ConnectionToServerDown);
            }

            if (!response.IsSuccessStatusCode)
            {
                var error = JsonConvert.DeserializeObject<ServerError>(body);
                throw new PsrApiException(error?.Code ?? PsrApiExceptionCode.Unknown, error?.Message);
            }

            return JsonConvert.DeserializeObject<T>(body, ReadSettings);
        }

        private class ServerError
        {
            public PsrApiExceptionCode Code { get; set; }
            public string Message { get; set; }
        }
    }
}
