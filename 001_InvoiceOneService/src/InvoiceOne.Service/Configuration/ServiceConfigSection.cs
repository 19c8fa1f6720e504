using System.Configuration;

namespace InvoiceOne.Service.Configuration
{
    /// <summary>Section &lt;invoiceOneService&gt; of InvoiceOne.Service.exe.config: the connection and API settings.</summary>
    public class ServiceConfigSection : ConfigurationSection
    {
        public const string NomeDaSecao = "invoiceOneService";
        private const string connectionParam = "connectionParam";

        [ConfigurationProperty(connectionParam, IsRequired = false)]
        public ConnectionParamElement ConnectionParam
        {
            get { return (ConnectionParamElement)base[connectionParam]; }
        }
    }
}
