/*
 * Deserialization target for an authentication error body, which may also carry a token under
 * either casing of its JSON key.
 */
using Newtonsoft.Json;
using System.Net;

namespace InvoiceOne.DI.ApiRest
{
    public class AuthenticationErrorResponse
    {
        public string TimeStamp { get; set; }
        public HttpStatusCode Status { get; set; }
        public string Error { get; set; }
        public string Message { get; set; }
        public string Path { get; set; }
        [JsonProperty(PropertyName = "token")]
        public string token { get; set; }
        [JsonProperty(PropertyName = "Token")]
        public string Token { get; set; }

        /// <summary>
        /// The lowercase-keyed value wins and the capitalized one is the fallback, so the result is
        /// null only when neither was present in the body.
        /// </summary>
        public string GetToken() => token ?? Token;

    }
}
