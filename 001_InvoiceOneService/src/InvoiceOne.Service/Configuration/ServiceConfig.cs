/*
 * Static access to the service settings in the exe's .config file. Connection and API values come
 * from the ConnectionParamElement of the invoiceOneService section, and everything else comes from
 * appSettings keys through Ler, LerInt, LerBool and Gravar. The Configuration object is opened
 * lazily under Trava and kept for the life of the process, and the print settings are read once
 * into a cached object. Setters change only memory until Save copies the print cache into
 * appSettings and writes the file. ImportarArquivoDeConfiguracao replaces the file and drops all
 * caches so that the next access reopens it.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using InvoiceOne.DI.Impressao.Impressora;
using InvoiceOne.Service.Servicos.Database;
using Nampula.DI;
using Newtonsoft.Json;

namespace InvoiceOne.Service.Configuration
{
    /// <summary>
    /// Configuração do InvoiceOne.Service, guardada no arquivo de configuração do exe (InvoiceOne.Service.exe.config ao lado do exe).
    /// A conexão e a API ficam na seção &lt;invoiceOneService&gt; (ConnectionParamElement); o resto
    /// (tipo de servidor, balanceamento, impressão, parâmetros de cada serviço) são chaves de &lt;appSettings&gt;.
    /// Lida uma vez por processo; a tela de administração grava com Save().
    /// </summary>
    public static class ServiceConfig
    {
        /// <summary>
        /// Guards the lazy open, the print cache, Save and the import. Monitor locks are reentrant,
        /// so Save can hold this lock and still read Configuracao, which takes it again.
        /// </summary>
        private static readonly object Trava = new object();
        private static System.Configuration.Configuration _configuracao;
        private static ServiceConfigSection _secao;
        private static ConfiguracaoDeImpressaoGlobal _configImpressaoGlobal;

        /// <summary>
        /// The same file OpenExeConfiguration opens from the assembly location; import and export
        /// copy it by this path.
        /// </summary>
        public static string CaminhoDoArquivo => Assembly.GetExecutingAssembly().Location + ".config";

        private static System.Configuration.Configuration Configuracao
        {
            get
            {
                lock (Trava)
                {
                    if (_configuracao == null)
                    {
                        _configuracao = ConfigurationManager.OpenExeConfiguration(Assembly.GetExecutingAssembly().Location);
                        // A missing section comes back as null and is replaced by an empty one
                        // added to the configuration. From then on _secao is never null, and Save
                        // writes the section out.
                        _secao = _configuracao.GetSection(ServiceConfigSection.NomeDaSecao) as ServiceConfigSection;
                        if (_secao == null)
                        {
                            _secao = new ServiceConfigSection();
                            _configuracao.Sections.Add(ServiceConfigSection.NomeDaSecao, _secao);
                        }
                    }

                    return _configuracao;
                }
            }
        }

        private static ConnectionParamElement Conexao
        {
            get
            {
                // Read only for its side effect: it opens the file and fills _secao before the
                // next line dereferences it.
                var configuracao = Configuracao;
                return _secao.ConnectionParam;
            }
        }

        #region Conexão
        public static DbServerType ServerType
        {
            // A missing or unrecognized serverType key falls back to SQL Server 2008. Gravar
            // stores the enum by its name, which TryParse reads back.
            get { return Enum.TryParse(Ler("serverType"), out DbServerType tipo) ? tipo : DbServerType.dst_MSSQL2008; }
            set { Gravar("serverType", value); }
        }

        /// <summary>Servidor como o driver o recebe: "servidor\instância" no SQL Server, só o servidor no HANA.</summary>
        public static string DBServerName
        {
            get
            {
                // Example: ServerName SRV with InstanceName SQL01 gives SRV\SQL01 on SQL Server,
                // but just SRV on HANA or when the instance is blank.
                if (ServerType == DbServerType.dst_HANADB || string.IsNullOrWhiteSpace(InstanceName))
                {
                    return ServerName;
                }

                return ServerName + "\\" + InstanceName;
            }
        }

        public static string ServerName
        {
            get { return Conexao.Name; }
            set { Conexao.Name = value; }
        }

        public static string InstanceName
        {
            get { return Conexao.InstanceName; }
            set { Conexao.InstanceName = value; }
        }

        public static string DBUser
        {
            get { return Conexao.DBUser; }
            set { Conexao.DBUser = value; }
        }

        public static string DBPassword
        {
            get { return Conexao.DBPassword; }
            set { Conexao.DBPassword = value; }
        }

        public static bool IsCcc
        {
            get { return Conexao.IsCCC; }
            set { Conexao.IsCCC = value; }
        }

        public static string CompanyDb
        {
            get { return Conexao.CompanyDb; }
            set { Conexao.CompanyDb = value; }
        }

        public static string WindowsUser
        {
            get { return Conexao.WindowsUser; }
            set { Conexao.WindowsUser = value; }
        }

        public static string WindowsPassword
        {
            get { return Conexao.WindowsPassword; }
            set { Conexao.WindowsPassword = value; }
        }

        /// <summary>Bancos de empresas SAP de uma instalação hospedada (CCC), guardados em JSON em dbConfigurados.</summary>
        public static IEnumerable<BancoDeDadosSap> BancoDeDadosConfigurados
        {
            get
            {
                var json = Conexao.BancoDeDadosConfigurados;
                // An empty value and the JSON literal null both give an empty list, so callers
                // never get null.
                return string.IsNullOrWhiteSpace(json)
                    ? new List<BancoDeDadosSap>()
                    : JsonConvert.DeserializeObject<List<BancoDeDadosSap>>(json) ?? new List<BancoDeDadosSap>();
            }
            // A null assignment is stored as an empty JSON array.
            set { Conexao.BancoDeDadosConfigurados = JsonConvert.SerializeObject((value ?? Enumerable.Empty<BancoDeDadosSap>()).ToList()); }
        }
        #endregion

        #region Execução dos serviços
        /// <summary>Limite de memória de um serviço, em MB.</summary>
        public static string LimiteDeConsumo
        {
            get { return Conexao.LimiteDeConsumo; }
            set { Conexao.LimiteDeConsumo = value; }
        }

        /// <summary>Milissegundos entre duas execuções dos serviços que controlam o próprio intervalo (EhHoraDeExecutar).</summary>
        public static int? TempoExecucaoServico => Conexao.TempoExecucaoServico;

        public static bool InfLogProcesso => Conexao.InfLogProcesso;

        /// <summary>As filas de autorização reservam seus documentos no banco (ServicoAuxiliarDoProcesso).</summary>
        public static bool BalancearEnvio
        {
            get { return LerBool("balancearEnvio", false); }
            set { Gravar("balancearEnvio", value); }
        }

        /// <summary>Milissegundos entre duas execuções do serviço de eventos da API.</summary>
        public static int DelayDeExecucao => LerInt("delayDeExecucao") ?? 15000;

        public static ParametrosDoServico ObterParametrosDoServico(string nomeDoServico)
        {
            // Each key is the service name plus a suffix, so service X reads X.ativo and
            // X.tempoExecucaoServico. Missing keys give Ativo false and a null interval.
            return new ParametrosDoServico
            {
                NomeDoServico = nomeDoServico,
                Ativo = LerBool(nomeDoServico + ".ativo", false),
                TempoExecucaoServico = LerInt(nomeDoServico + ".tempoExecucaoServico")
            };
        }

        public static void SalvarParametrosDoServico(ParametrosDoServico parametros)
        {
            Gravar(parametros.NomeDoServico + ".ativo", parametros.Ativo);
            // A null interval is written as an empty string, which LerInt reads back as null. Save
            // then also writes the cached print settings and any other pending change.
            Gravar(parametros.NomeDoServico + ".tempoExecucaoServico", parametros.TempoExecucaoServico);
            Save();
        }
        #endregion

        #region Api
        public static string TokenApi
        {
            // A missing token reads as an empty string, never as null.
            get { return Conexao.TokenApi ?? string.Empty; }
            set { Conexao.TokenApi = value; }
        }

        public static string PortaApi
        {
            get { return Conexao.PortaApi; }
            set { Conexao.PortaApi = value; }
        }

        /// <summary>Requisições que a API atende ao mesmo tempo (0: sem limite).</summary>
        public static int ApiMaxConcurrentRequests => LerInt("apiMaxConcurrentRequests") ?? 10;
        #endregion

        #region Impressão
        public static ConfiguracaoDeImpressaoGlobal ConfigImpressaoGlobal
        {
            get
            {
                lock (Trava)
                {
                    // Built once from the impressao.* keys and then always returned as the same
                    // instance, so edits made on it are what GravarConfigImpressaoGlobal writes on
                    // Save. Missing keys give the default perfil, empty strings, false flags and 1
                    // copy.
                    if (_configImpressaoGlobal == null)
                    {
                        _configImpressaoGlobal = new ConfiguracaoDeImpressaoGlobal
                        {
                            PerfilDeRecursosEnum = Enum.TryParse(Ler("impressao.perfilDeRecursos"), out PerfilDeRecursosEnum perfil) ? perfil : default(PerfilDeRecursosEnum),
                            Impressora = Ler("impressao.impressora", string.Empty),
                            Agrupar = LerBool("impressao.agrupar", false),
                            Copias = (short)(LerInt("impressao.copias") ?? 1),
                            ImpressoraPdf = LerBool("impressao.impressoraPdf", false),
                            CaminhoImpressoraPdf = Ler("impressao.caminhoImpressoraPdf", string.Empty)
                        };
                    }

                    return _configImpressaoGlobal;
                }
            }
        }

        private static void GravarConfigImpressaoGlobal()
        {
            // Nothing is written when the print settings were never read in this process, so the
            // keys already in the file stay as they are.
            if (_configImpressaoGlobal == null)
            {
                return;
            }

            // Convert.ToString turns an enum into its name, which matches the Enum.TryParse used
            // when reading.
            Gravar("impressao.perfilDeRecursos", _configImpressaoGlobal.PerfilDeRecursosEnum);
            Gravar("impressao.impressora", _configImpressaoGlobal.Impressora);
            Gravar("impressao.agrupar", _configImpressaoGlobal.Agrupar);
            Gravar("impressao.copias", _configImpressaoGlobal.Copias);
            Gravar("impressao.impressoraPdf", _configImpressaoGlobal.ImpressoraPdf);
            Gravar("impressao.caminhoImpressoraPdf", _configImpressaoGlobal.CaminhoImpressoraPdf);
        }
        #endregion

        #region Arquivo
        public static void Save()
        {
            lock (Trava)
            {
                // Copied into appSettings first so the Configuration object holds these values
                // before it is written.
                GravarConfigImpressaoGlobal();
                // Full: o Mono 6.8 omite, no modo Modified, a seção <invoiceOneService> lida e não alterada
                Configuracao.Save(ConfigurationSaveMode.Full);
                // Makes ConfigurationManager.AppSettings reread the file, so code that reads it
                // directly sees the new values.
                ConfigurationManager.RefreshSection("appSettings");
            }
        }

        /// <summary>Troca o arquivo de configuração pelo informado e o lê de novo.</summary>
        public static void ImportarArquivoDeConfiguracao(string arquivo)
        {
            lock (Trava)
            {
                // Overwrites the exe's config file, and any change set in memory but not yet saved
                // is lost.
                File.Copy(arquivo, CaminhoDoArquivo, true);
                // Clearing the caches makes the next Configuracao or ConfigImpressaoGlobal access
                // reopen and reread the new file.
                _configuracao = null;
                _secao = null;
                _configImpressaoGlobal = null;
            }
        }

        /// <summary>Grava a configuração e copia o arquivo de configuração para a pasta informada.</summary>
        public static void ExportarArquivoDeConfiguracao(string pasta)
        {
            // Saved first so the copy carries the in-memory changes.
            Save();
            // The copy keeps the config file's own name and overwrites any file of that name
            // already in the target folder.
            File.Copy(CaminhoDoArquivo, Path.Combine(pasta, Path.GetFileName(CaminhoDoArquivo)), true);
        }

        private static string Ler(string chave, string padrao = null)
        {
            var item = Configuracao.AppSettings.Settings[chave];
            // A missing key returns padrao, while a key present with an empty value returns the
            // empty string.
            return item == null ? padrao : item.Value;
        }

        private static bool LerBool(string chave, bool padrao)
        {
            // bool.TryParse ignores case, so the True/False text written by Gravar reads back; any
            // other text gives padrao.
            return bool.TryParse(Ler(chave), out var valor) ? valor : padrao;
        }

        private static int? LerInt(string chave)
        {
            // Invariant culture with NumberStyles.Integer accepts an optional sign and surrounding
            // spaces. Empty or non-numeric text gives null.
            return int.TryParse(Ler(chave), NumberStyles.Integer, CultureInfo.InvariantCulture, out var valor) ? valor : (int?)null;
        }

        private static void Gravar(string chave, object valor)
        {
            // Invariant culture keeps numbers independent of the machine's locale, and null
            // becomes an empty string.
            var texto = Convert.ToString(valor, CultureInfo.InvariantCulture) ?? string.Empty;
            var settings = Configuracao.AppSettings.Settings;
            // Adds the key the first time and updates it afterwards, so each key appears once.
            if (settings[chave] == null)
            {
                settings.Add(chave, texto);
            }
            else
            {
                settings[chave].Value = texto;
            }
        }
        #endregion
    }
}
