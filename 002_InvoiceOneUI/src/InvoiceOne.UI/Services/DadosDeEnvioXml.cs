namespace InvoiceOne.UI.Services
{
    using InvoiceOne.DI.Settings;

    /// <summary>
    /// Dados de Envio Xml
    /// </summary>
    public class DadosDeEnvioXml
    {
        /// <summary>
        /// Gets or sets the configuração.
        /// </summary>
        public SettingCompany Setting
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the process.
        /// </summary>
        public long BatchId
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the caminho do Xml.
        /// </summary>
        public string CaminhoXml
        {
            get;
            set;
        }
    }
}
