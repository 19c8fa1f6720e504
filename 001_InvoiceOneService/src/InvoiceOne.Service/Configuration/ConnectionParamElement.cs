/*
 * Defines a configuration section element holding database access, Windows credentials, API
 * settings and service tuning values. Each property reads and writes the base element's attribute
 * dictionary under a key taken from a private constant. An attribute missing from the config file
 * falls back to its declared DefaultValue.
 */
using System;
using System.Configuration;

namespace InvoiceOne.Service.Configuration
{
    public class ConnectionParamElement : ConfigurationElement
    {
       
        /// <summary>
        /// These constants are the attribute names used in the config file. Renaming one stops
        /// existing config files from setting that property.
        /// </summary>
        private const string dbUser = "dbUser";
        private const string dbPassword = "dbPassword";
        private const string name = "serverName";
        private const string instance = "instanceName";
        private const string isCcc = "isCcc";
        private const string companyDb = "companyDb";
        private const string winUser = "winUser";
        private const string winPassword = "winPassword";
        private const string tokenApi = "tokenApi";
        private const string portaApi = "portaApi";
        private const string dbConfigurados = "dbConfigurados";
        private const string tempoExecucaoServico = "tempoExecucaoServico";
        private const string infLogProcesso = "infLogProcesso";
        private const string limiteDeConsumo = "limiteDeConsumo";
        #region Acesso
        [ConfigurationProperty(dbUser, DefaultValue = "db_user", IsRequired = false)]
        public string DBUser
        {
            get { return base[dbUser] as string; }
            set { base[dbUser] = value; }
        }

        [ConfigurationProperty(dbPassword, DefaultValue = "<db-password>", IsRequired = false)]
        public string DBPassword
        {
            get { return base[dbPassword] as string; }
            set { base[dbPassword] = value; }
        }

        [ConfigurationProperty(winUser, DefaultValue = "Administrador", IsRequired = false)]
        public string WindowsUser
        {
            get { return base[winUser] as string; }
            set { base[winUser] = value; }
        }

        [ConfigurationProperty(winPassword, DefaultValue = "<windows-password>", IsRequired = false)]
        public string WindowsPassword
        {
            get { return base[winPassword] as string; }
            set { base[winPassword] = value; }
        }

        [ConfigurationProperty(name, DefaultValue = "localhost", IsRequired = false)]
        public string Name
        {
            get { return base[name] as string; }
            set { base[name] = value; }
        }

        [ConfigurationProperty(instance, DefaultValue = "sqlexpress", IsRequired = false)]
        public string InstanceName
        {
            get { return base[instance] as string; }
            set { base[instance] = value; }
        }

        /// <summary>
        /// The default is the text "false", and the getter converts it with Convert.ToBoolean. So
        /// "true" or "false" in any letter case parses, and any other text throws FormatException.
        /// </summary>
        [ConfigurationProperty(isCcc, DefaultValue = "false", IsRequired = false)]
        public bool IsCCC
        {
            get { return Convert.ToBoolean(base[isCcc]); }
            set { base[isCcc] = value; }
        }

        /// <summary>
        /// Although this holds a database name, its declared default is the text "false", not an
        /// empty string.
        /// </summary>
        [ConfigurationProperty(companyDb, DefaultValue = "false", IsRequired = false)]
        public string CompanyDb
        {
            get { return base[companyDb] as string; }
            set { base[companyDb] = value; }
        }
        #endregion
        #region Configuração da api
        /// <summary>
        /// An empty default means no API token is set unless the config file supplies one.
        /// </summary>
        [ConfigurationProperty(tokenApi, DefaultValue = "", IsRequired = false)]
        public string TokenApi
        {
            get { return base[tokenApi] as string; }
            set { base[tokenApi] = value; }
        }

        /// <summary>
        /// The port is kept as text, so callers must parse it before binding.
        /// </summary>
        [ConfigurationProperty(portaApi, DefaultValue = "5000", IsRequired = false)]
        public string PortaApi
        {
            get { return base[portaApi] as string; }
            set { base[portaApi] = value; }
        }

        [ConfigurationProperty(dbConfigurados, DefaultValue = "", IsRequired = false)]
        public string BancoDeDadosConfigurados
        {
            // A direct cast, not "as", so a stored value that is not a string throws
            // InvalidCastException instead of returning null.
            get { return (string)base[dbConfigurados]; }
            set { base[dbConfigurados] = value; }

        }

        /// <summary>
        /// The default is the integer 15000. The getter uses "as int?", so a stored value that is
        /// not an int comes back as null instead of throwing.
        /// </summary>
        [ConfigurationProperty(tempoExecucaoServico, DefaultValue = 15000, IsRequired = false)]
        public int? TempoExecucaoServico
        {
            get { return base[tempoExecucaoServico] as int?; }
            set { base[tempoExecucaoServico] = value; }

        }
        
        [ConfigurationProperty(infLogProcesso, DefaultValue = false, IsRequired = false)]
        public bool InfLogProcesso
        {
            // The direct cast to bool depends on the default false always supplying a value.
            get { return (bool)base[infLogProcesso]; }
            set { base[infLogProcesso] = value; }

        }

        /// <summary>
        /// The limit is stored as text with default "600", and any numeric use needs a parse by the
        /// caller.
        /// </summary>
        [ConfigurationProperty(limiteDeConsumo, DefaultValue = "600", IsRequired = false)]
        public string LimiteDeConsumo
        {
            get => base[limiteDeConsumo] as string;
            set => base[limiteDeConsumo] = value;

        }

        #endregion
    }
}
