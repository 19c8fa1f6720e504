/*
 * Account status flags, plus authorities kept as a list of string pairs. Because a list holds them
 * rather than a dictionary, duplicate keys are kept.
 */
using System.Collections.Generic;

namespace InvoiceOne.DI.ApiRest
{
    public class MeResponse
    {
        public string UserName { get; set; }
        public bool Enabled { get; set; }
        public List<KeyValuePair<string, string>> Authorities { get; set; }
        public bool AccountNonExpired { get; set; }
        public bool AccountNonLocked { get; set; }
        public bool CredentialsNonExpired { get; set; }
    }

}
