/*
 * Turns an API token that matches ServiceConfig.TokenApi into a principal; any other token,
 * including null, yields null.
 */
using System.Net;
using System.Security.Claims;
using System.Security.Principal;
using InvoiceOne.Service.Configuration;

namespace InvoiceOne.Service.Servicos.ApiDfe
{
    public static class IdentificacaoDeUsuario
    {
        public static ClaimsPrincipal GetUserFromApiKey(string tokenApi)
        {
            if (!ServiceConfig.TokenApi.Equals(tokenApi))
            {
                return null;
            }

            // The identity name is always "API", and the token is kept as its password.
            var userIdentify = new ClaimsPrincipal(new HttpListenerBasicIdentity("API", tokenApi));

            return userIdentify;
        }
    }
}
