/*
 * Plain data classes for an authentication reply: a top-level object with token strings and an
 * expiry, a nested Data record for the user, and that record's list of Tenant entries and
 * authorization strings.
 */
namespace InvoiceOne.DI.Importers.DFe.Integracoes._pribeDex.Api
{
    public class RetornoDaAutenticacao
    {
        public string token { get; set; }
        public string accessToken { get; set; }
        public string refreshToken { get; set; }
        public System.DateTime expirationDate { get; set; }   
        public Data data { get; set; }

    }

    public class Data
    {
        public System.DateTime lastLogin { get; set; }
        public string user_id { get; set; }
        public string username { get; set; }
        public string name { get; set; }
        public string mainTenant { get; set; }
        public string pk { get; set; }
        public System.Collections.Generic.List<Tenant> tenants { get; set; }
        public System.Collections.Generic.List<string> authorizations { get; set; }
    }

    public class Tenant
    {
        /// <summary>
        /// Typed as object rather than a date, so it holds whatever value the reply carries,
        /// including null.
        /// </summary>
        public object lastAccess { get; set; }
        public string tenantId { get; set; }
        public string name { get; set; }
        public string pk { get; set; }
        public string description { get; set; }
        public System.DateTime created_at { get; set; }
        public bool enabled { get; set; }
        public bool userIsMain { get; set; }
    }


}
