/*
 * Declares the invoiceOneService configuration section, which holds the optional connectionParam
 * element that ServiceConfig reads through its Conexao property.
 */
using System.Configuration;

namespace InvoiceOne.Service.Configuration
{
    /// <summary>Seção &lt;invoiceOneService&gt; do InvoiceOne.Service.exe.config: a conexão e a API.</summary>
    public class ServiceConfigSection : ConfigurationSection
    {
        public const string NomeDaSecao = "invoiceOneService";
        private const string connectionParam = "connectionParam";

        [ConfigurationProperty(connectionParam, IsRequired = false)]
        public ConnectionParamElement ConnectionParam
        {
            // When the element is absent from the file, this returns one with default values.
            get { return (ConnectionParamElement)base[connectionParam]; }
        }
    }
}
