/*
 * Runs one executable in two roles: a launcher (install, uninstall, admin screen, console) and the
 * host of a single service picked from its own command line. Service and console modes share one
 * path: find the definition whose command appears in the command line, set up log4net for it, fill
 * the shared connection parameters and test the database, then start the service class. A failed
 * test only warns. It leaves the server name empty, and ProcessoDoServico reads that as "database
 * unavailable" and retries through SetSetupConnectionAndConncted. SetStartup rebinds singletons in
 * the current kernel: the connected company, the connection string and the connected user.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.ServiceProcess;
using System.Text;
using System.Threading;
using log4net;
using log4net.Appender;
using log4net.Filter;
using log4net.Layout;
using log4net.Repository.Hierarchy;
using Nampula.DI;
using Nampula.UI;
using Nampula.UI.DinamicInterface;
using Nampula.UI.Inject;
using InvoiceOne.DI;
using InvoiceOne.DI.Companies;
using InvoiceOne.DI.Scripts;
using InvoiceOne.DI.Settings;
using InvoiceOne.Service.Configuration;
using InvoiceOne.Service.Servicos;
using InvoiceOne.Service.Servicos.Autorizacao;

namespace InvoiceOne.Service
{
    static class Program
    {
        /// <summary>
        /// Registry of every service this executable can host. Install and uninstall walk it in
        /// this order. The command-line lookup and the memory and status code in ProcessoDoServico
        /// also read it, so a service missing here can't be installed, started or monitored.
        /// </summary>
        internal static readonly List<DefinicaoDeServico> ListaDeServicos = new List<DefinicaoDeServico>
        {
            ServicoDeComunicacaoApi.DefinicaoDeServico,
            ServicoDeComunicacaoRetornoApi.DefinicaoDeServico,
            ServicoDeEnvioDeEventosApi.DefinicaoDeServico,
            ServicoDeEnvioDeEventosReformaTributariaApi.DefinicaoDeServico,
            ServicoDoWindowsDeEnvioDeEvento.DefinicaoDeServico,
            ServicoDeManutencaoDeArquivos.DefinicaoDeServico,
            ServicoDeSincronizacaoEpec.DefinicaoDeServico,
            ServicoDoWindowsDeEnvioDeEmail.DefinicaoDeServico,
            ServicoDoWindowsDeSincronizacaoCloud.DefinicaoDeServico,
            ServicoDoWindowsDeEnvioDeInutilizacao.DefinicaoDeServico,
            ServicoDoWindowsDeEnvioDeNotas.DefinicaoDeServico,
            ServicoDoWindowsDeRetornoDeInutilizacao.DefinicaoDeServico,
            ServicoDoWindowsDeRetornoDeNotas.DefinicaoDeServico,
            ServicoDoWindowsDoRetornoDeEvento.DefinicaoDeServico,
            ServicoDoWindowsDeEnvioDeCancelamento.DefinicaoDeServico,
            ServicoDoWindowsDeRetornoDeCancelamento.DefinicaoDeServico,
            ServicoDoWindowsParaResumoDeMovimento.DefinicaoDeServico,
            ServicoDeRecebimentoApi.DefinicaoDeServico,
            ServicoDeImpressaoDeDanfes.DefinicaoDeServico,
            InvoiceOneServiceMonitor.DefinicaoDeServico,
            ServicoDoWindowsDeEnvioDeNfe1.DefinicaoDeServico,
            ServicoDoWindowsDeEnvioDeNfe2.DefinicaoDeServico,
            ServicoDoWindowsDeEnvioDeNfe3.DefinicaoDeServico,
            ServicoDoWindowsDeEnvioDeNfe4.DefinicaoDeServico,
            ServicoDoWindowsDeEnvioDeNfe5.DefinicaoDeServico,
            ServicoDoWindowsDeEnvioDeNfe6.DefinicaoDeServico,
            ServicoDoWindowsDeEnvioDeNfe7.DefinicaoDeServico,
            ServicoDoWindowsDeEnvioDeNfe8.DefinicaoDeServico,
            ServicoDoWindowsDeEnvioDeNfe9.DefinicaoDeServico,
            ServicoDoWindowsDeEnvioDeNfe10.DefinicaoDeServico,
            ServicoDoWindowsDeRetornoDeNfe1.DefinicaoDeServico,
            ServicoDoWindowsDeRetornoDeNfe2.DefinicaoDeServico,
            ServicoDoWindowsDeRetornoDeNfe3.DefinicaoDeServico,
            ServicoDoWindowsDeRetornoDeNfe4.DefinicaoDeServico,
            ServicoDoWindowsDeRetornoDeNfe5.DefinicaoDeServico,
            ServicoDoWindowsDeRetornoDeNfe6.DefinicaoDeServico,
            ServicoDoWindowsDeRetornoDeNfe7.DefinicaoDeServico,
            ServicoDoWindowsDeRetornoDeNfe8.DefinicaoDeServico,
            ServicoDoWindowsDeRetornoDeNfe9.DefinicaoDeServico,
            ServicoDoWindowsDeRetornoDeNfe10.DefinicaoDeServico,
            ServicoDoWindowsDeImportacaoDeXml.DefinicaoDeServico,
            ServicoDoWindowsDeImportacaoDeXmlNfse.DefinicaoDeServico,
            ServicoDoWindowsDeImportacaoDeXmlPorEmail.DefinicaoDeServico,
            ServicoDeDownloadNfePorNsu.DefinicaoDeServico,
            ServicoDeDownloadCtePorNsu.DefinicaoDeServico,
            ServicoDeDownloadNfseAdnPorNsu.DefinicaoDeServico,
            ServicoDeEnvioDeCienciaDaOperacao.DefinicaoDeServico,
            ServicoDeInclusaoDeDocumentoNoSap.DefinicaoDeServico,
            ServicoDoWindowsParaServicoTomado.DefinicaoDeServico,
            ServicoDoWindowsParaServicoTomadoRetorno.DefinicaoDeServico,
            ServicoDoWindowsDeServicosPrestados.DefinicaoDeServico,
            ServicoDeRegularidadeDoParceiroDoSap.DefinicaoDeServico,
            ServicoDoWindowsDeIntegracaoPdvMVarandas.DefinicaoDeServico,
            ServicoDoWindowsDeImportacaoDeEcf.DefinicaoDeServico,
        };

        static void Main(string[] arg)
        {
            // No Mono, Environment.UserInteractive é sempre false: serviço é só o que o mono-service inicia
            var iniciadoPeloMonoService = Path.GetFileName(Environment.GetCommandLineArgs()[0]).StartsWith("mono-service", StringComparison.OrdinalIgnoreCase);
            // Since && binds tighter than ||, the test is UserInteractive OR (running on Mono AND
            // not started by mono-service). So under Mono only a mono-service launch reaches the
            // service path; any other Mono launch counts as interactive.
            if (Environment.UserInteractive || Type.GetType("Mono.Runtime") != null && !iniciadoPeloMonoService)
            {
                ExecutarStandAlone(arg);
                return;
            }

            ExecuteService();
        }

        private static void ExecutarStandAlone(string[] args)
        {
            // With no argument the action is the empty string, which falls to the default case and
            // throws NotSupportedException.
            var action = args.FirstOrDefault() ?? string.Empty;
            switch (action)
            {
                case "--install":
                    var caminhoDoServico = Assembly.GetExecutingAssembly().Location;
                    foreach (var servico in ListaDeServicos)
                    {
                        // Empty when the definition has no dependency, so SC gets no depend=
                        // option at all.
                        var dependencia = !string.IsNullOrWhiteSpace(servico.ServicoDependencia) ? "depend= " + servico.ServicoDependencia : string.Empty;
                        // binPath holds the quoted exe path followed by the service's command.
                        // That same command text is what ObterServicoDoCommandLine later looks for
                        // in the command line, so it has to stay in binPath.
                        var args1 = $"create {servico.NomeDoServico} binPath= \"\\\"{caminhoDoServico}\\\" {servico.Commando}\" DisplayName= \"{servico.NomeDeExibicao}\" {dependencia}";
                        // Each SC process is started and not waited for, so the creates may still
                        // be running when the loop ends.
                        Process.Start(new ProcessStartInfo("SC", args1) { WindowStyle = ProcessWindowStyle.Hidden });
                    }
                    // Only install uses break. The other cases return, so just this path reaches
                    // the delayed-auto configuration below.
                    break;
                case "--uninstall":
                    foreach (var servico in ListaDeServicos)
                    {
                        // SC stop is started without waiting, and the one-second sleep gives the
                        // stop time before delete. A service still stopping may only be marked for
                        // deletion.
                        Process.Start(new ProcessStartInfo("SC", "stop " + servico.NomeDoServico) { WindowStyle = ProcessWindowStyle.Hidden });
                        Thread.Sleep(1001);
                        Process.Start(new ProcessStartInfo("SC", "delete " + servico.NomeDoServico) { WindowStyle = ProcessWindowStyle.Hidden });
                    }
                    return;
                case "--admin":
                    // Admin mode sets the skin and starts the application before the Windows Forms
                    // loop, which blocks until the administration screen closes.
                    ThemeSkinManager.Instance.SetCurrentSchema(SAP10PL1AboveSkin.FIORI_STYLE);
                    Application.GetInstance().StartApplication("INV");
                    System.Windows.Forms.Application.Run(new TelaDeAdministracaoDosServicos());
                    return;
                case "--console":
                    ExecuteConsole();
                    return;
                default:
                    throw new NotSupportedException(action);
            }

            // Looked up by name from the list, so the config command runs only when that
            // definition is registered.
            var servicoWnfFinanceiro = ListaDeServicos.FirstOrDefault(s => s.NomeDoServico == ServicoDeRecebimentoApi.DefinicaoDeServico.NomeDoServico);
            if (servicoWnfFinanceiro != null)
            {
                Process.Start(new ProcessStartInfo("SC", "config " + servicoWnfFinanceiro.NomeDoServico + " start= delayed-auto") { WindowStyle = ProcessWindowStyle.Hidden });
            }
        }

        private static DefinicaoDeServico ObterServicoDoCommandLine()
        {
            var command = Environment.CommandLine ?? string.Empty;
            // Definitions with a blank command are skipped, since an empty string is contained in
            // any command line. Longest first matters when one command contains another. For
            // example, with commands "X" and "X1" and a command line holding "X1", both match, and
            // ordering by length picks "X1".
            var servico = ListaDeServicos
                .Where(d => !string.IsNullOrWhiteSpace(d.Commando))
                .OrderByDescending(d => d.Commando.Length)
                .FirstOrDefault(d => command.Contains(d.Commando));
            return servico;
        }

        private static void ExecuteConsole()
        {
                var servico = ObterServicoDoCommandLine();
                // No match ends the process silently, because logging isn't configured yet.
                if (servico == null) return;
                // The log is set up before the connection test, so a failed test goes into this
                // service's own log file.
                ConfigureLogFor(servico.NomeDeExibicao);

            // The service still starts when the database is down. The definition-based loop in
            // ProcessoDoServico skips each run and reconnects until it succeeds.
            if (!SetSetupConnectionAndConncted(servico.NomeDeExibicao))
            {
                LogManager.GetLogger(typeof(Program).Name).WarnFormat("!!!!! BANCO DE DADOS !!!!!!! O teste de conexão com o banco de dados no inicio do serviço não realizado com sucesso. Pode ser que o serviço não funcione até que o banco de dados esteja disponível!");
            }
            Program.ChangeName(servico.NomeDoServico);
            var servicoParaRodar = Assembly.GetAssembly(servico.ClasseDoServico).CreateInstance(servico.ClasseDoServico.FullName) as ServiceBase;
            // There is no service manager in console mode, so the protected OnStart is called
            // through reflection with an empty argument array. The process then lives until ENTER
            // is read.
            typeof(ServiceBase).GetMethod("OnStart", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(servicoParaRodar, new object[] { new string[0] });
            Console.WriteLine("Serviço rodando em modo console...");
            Console.WriteLine("Pressione ENTER para parar.");
            Console.ReadLine();
        }

        private static void ExecuteService()
        {
            var servico = ObterServicoDoCommandLine();
            if (servico == null) return;
            ConfigureLogFor(servico.NomeDeExibicao);

            if (!SetSetupConnectionAndConncted(servico.NomeDeExibicao))
            {
                LogManager.GetLogger(typeof(Program).Name).WarnFormat("!!!!! BANCO DE DADOS !!!!!!! O teste de conexão com o banco de dados no inicio do serviço não realizado com sucesso. Pode ser que o serviço não funcione até que o banco de dados esteja disponível!");
            }
            Program.ChangeName(servico.NomeDoServico);
            var servicosParaRodar = new List<ServiceBase>();
            var servicoParaRodar = Assembly.GetAssembly(servico.ClasseDoServico).CreateInstance(servico.ClasseDoServico.FullName) as ServiceBase;
            servicosParaRodar.Add(servicoParaRodar);
            // ServiceBase.Run hands the single instance to the service host and blocks until it
            // stops.
            ServiceBase.Run(servicosParaRodar.ToArray());
        }

        private static void ConfigureLogFor(string appendToFileName)
        {
            var versionStr = ObterVersao();
            var igualLinha = new string('=', 150);
            // The header starts each file with a rule line, the display name, the product version
            // and the current time.
            var patternNormal = new PatternLayout("%newline ::::: [%thread] :%date{HH:mm:sss} ::::: --%level--%logger::%stacktrace{2}%newline ::::: %message%newline") {Header = $"\n\n{igualLinha}\n{appendToFileName} {versionStr}  [{DateTime.Now}]"};
            patternNormal.ActivateOptions();
            var roller = new RollingFileAppender
            {
                Layout = patternNormal,
                AppendToFile = true,
                DatePattern = "yyyy\\\\MM\\\\dd'_" + appendToFileName + ".log'",
                RollingStyle = RollingFileAppender.RollingMode.Date,
                MaxSizeRollBackups = 20,
                MaximumFileSize = "10MB",
                StaticLogFileName = false,
                File = ObterCaminhoDosLogs(),
                Encoding = Encoding.UTF8
            };
            // Matches either the configured display name or a fixed text, for the DANFE printing
            // service only.
            if (appendToFileName.Contains(ServicoDeImpressaoDeDanfes.DefinicaoDeServico.NomeDeExibicao) || appendToFileName.Contains("Serviço de impressão de DANFEs"))
            {
                // log4net's LoggerMatchFilter matches names that begin with the given text. With
                // AcceptOnMatch false these mapper loggers are kept out of the file. The console
                // appender added below has no filters.
                roller.AddFilter(new LoggerMatchFilter { LoggerToMatch = "NotaFiscalMapper", AcceptOnMatch = false });
                roller.AddFilter(new LoggerMatchFilter { LoggerToMatch = "InvoiceMapper400", AcceptOnMatch = false });
                roller.AddFilter(new LoggerMatchFilter { LoggerToMatch = "InvoiceMapper", AcceptOnMatch = false });
            }
            // Options set through properties only take effect after ActivateOptions.
            roller.ActivateOptions();
            var hierarchy = (Hierarchy)LogManager.GetRepository();
            hierarchy.Root.AddAppender(roller);
            // The root accepts every level, and Configured marks the repository as set up in code.
            hierarchy.Root.Level = log4net.Core.Level.All;
            hierarchy.Configured = true;
            var consoleAppender = new ColoredConsoleAppender();
            hierarchy.Root.AddAppender(consoleAppender);
            LogManager.GetLogger(typeof(Program).Name);
        }

        public static string ObterCaminhoDosLogs()
        {
            // Ends with a separator so log4net treats File as a folder to which the date pattern
            // is appended. ProcessoDoServico uses the same folder to measure and delete logs.
            return Path.Combine(ObterNomeDoDiretorio(), "logs") + Path.DirectorySeparatorChar;
        }

        public static string ObterVersao()
        {
            var fileVersion = FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location);
            return fileVersion.ProductVersion;
        }

        public static string ObterNomeDoDiretorio()
        {
            var executingFileName = Assembly.GetExecutingAssembly().Location;
            var fileInfo = new FileInfo(executingFileName);
            return fileInfo.Directory?.FullName;
        }

        public static void ChangeName(string windowName)
        {
        }

        /// <summary>
        /// Callers pass either the service name (ProcessoDoServico) or the display name
        /// (ExecuteService). Both resolve to the display name used as UserName, and an unknown
        /// value is used as it stands. Fills the singleton Connection parameters from ServiceConfig
        /// and returns whether every connection test passed.
        /// </summary>
        public static bool SetSetupConnectionAndConncted(string nomeDoAplicativo, bool throwEx = false, string companyDb = "")
        {
            var connectionParameter = Connection.Instance.ConnectionParameter;
            Connection.Instance.DontCreateDb = true;
            var nomeDoServico = Program.ListaDeServicos.FirstOrDefault(x => x.NomeDoServico == nomeDoAplicativo || x.NomeDeExibicao == nomeDoAplicativo)?.NomeDeExibicao ?? nomeDoAplicativo;
            connectionParameter.DbServerType = ServiceConfig.ServerType;
            connectionParameter.Server = ServiceConfig.DBServerName;
            connectionParameter.DBUser = ServiceConfig.DBUser;
            connectionParameter.DBPassword = ServiceConfig.DBPassword;
            connectionParameter.UserName = nomeDoServico ?? "";
            connectionParameter.ApplicationName = nomeDoAplicativo;
            connectionParameter.IsHostedEnvironment = ServiceConfig.IsCcc;
            if (ServiceConfig.IsCcc == false)
            {
                // Outside the hosted mode there is a single company database, taken from the
                // configuration.
                connectionParameter.CompanyDb = ServiceConfig.CompanyDb;
                // o banco corrente da conexão é o do InvoiceOne (consultas que leem suas tabelas sem o nome do banco)
                connectionParameter.Database = DBInvOne.Instance.DataBaseName;
                return TestarConexao(connectionParameter, throwEx);
            }

            else
            {
                connectionParameter.IsHostedEnvironment = true;
                // A given company database is tested alone, and it never throws even when throwEx
                // is true.
                if (!string.IsNullOrWhiteSpace(companyDb))
                {
                    connectionParameter.CompanyDb = companyDb;
                    connectionParameter.Database = companyDb;
                    return TestarConexao(connectionParameter, false);
                }

                List<bool> result = new List<bool>();

                // In hosted mode an empty database list throws whatever throwEx says, which also
                // means the All below never runs on an empty list.
                if (ServiceConfig.IsCcc && !ServiceConfig.BancoDeDadosConfigurados.Any())
                {
                    throw new Exception("Nenhum banco de dados configurado");
                }

                foreach (var bancoConfigurado in ServiceConfig.BancoDeDadosConfigurados)
                {
                    // Server is set again on each pass because a failed TestarConexao clears it,
                    // and every pass reuses the same parameter object.
                    connectionParameter.Server = ServiceConfig.DBServerName;
                    connectionParameter.CompanyDb = bancoConfigurado.BancoDeDados;
                    connectionParameter.Database = bancoConfigurado.BancoDeDados;
                    // With throwEx the first failure throws and the later databases are not
                    // tested. Otherwise each one is tested and the parameters end holding the last
                    // database.
                    result.Add(TestarConexao(connectionParameter, throwEx));
                }

                // True only when every configured database connected. One failure among three
                // gives false.
                return result.All(x => x);
            }

        }

        public static bool TestarConexao(ConnectionParameter connectionParameter, bool throwEx = false)
        {
            var logger = LogManager.GetLogger(typeof(Program).Name);
            Connection.Instance.DontCreateDb = true;
            try
            {  
                var dbInvOne = new DBInvOne {NotCheckVersion = true};
                // Starts DBInvOne with the given parameters, then updates the procedures for all
                // company settings and refreshes them. An exception at any step counts as a failed
                // connection.
                dbInvOne.Start(connectionParameter);
                var serviceDeScript = new TransNoticeService();
                serviceDeScript.UpdateProcs(DBInvOne.GetAll<SettingCompany>());


                var refreshCompanySetting = new CompanySourceService();
                refreshCompanySetting.RefreshCompanySetting();

                return true;
            }
            catch (Exception ex)
            {
                // An empty Server is how a failed test is signalled, since BancoDeDadosDisponivel
                // in ProcessoDoServico retries the connection when Server is empty.
                connectionParameter.Server = string.Empty;
                logger.Fatal("Erro iniciando conexão com DBInvOne", ex);
                // throw; rethrows the original exception after it has been logged and Server has
                // been cleared.
                if (throwEx) { throw; }
            } 
          
            return false;
        }

        public static string ObterNomeDoArquivoDeReinicio(string nomeDoServico)
        {
            // The file sits next to the executable and is named after the service with the .excep
            // extension.
            return Path.Combine(ObterNomeDoDiretorio(), nomeDoServico + ".excep");
        }

        internal static string GetCompanyDb()
        {
            return Application.GetInstance().Company.DatabaseName;
        }
    }

    /// <summary>
    /// Each Start call rebinds its singletons, replacing any earlier binding, so later resolves see
    /// the new company, user and connection string.
    /// </summary>
    public class SetStartup : ISetStartup
    {
        /// <summary>
        /// Adapter that hands the COM company built in AtribuiEmpresaCorrente to code asking for
        /// ISboCompanyFromTelas.
        /// </summary>
        internal class SboCompanyFromTelas : TaxOne.Infra.BancoDeDados.ISboCompanyFromTelas
        {
            private readonly SAPbobsCOM.Company _company;

            public SboCompanyFromTelas(SAPbobsCOM.Company company)
            {
                _company = company;
            }

            public SAPbobsCOM.ICompany Company => _company;
        }

        /// <summary>
        /// Maps the database version code to the SQL Server type for the COM company. For example,
        /// code "15" gives dst_MSSQL2019. Codes not listed, and a null company, fall back to
        /// dst_MSSQL2008.
        /// </summary>
        private SAPbobsCOM.BoDataServerTypes ObterTipoDeBancoDeDados(TaxOne.Dominio.Sbo.Empresas.IEmpresaDoSap empresaDoSap)
        {
            var todasAsVersaoDoBancoDeDados = this.Resolve<TaxOne.Dominio.BancoDeDados.ITodasAsVersaoDoBancoDeDados>();
            // A null company becomes an empty code instead of calling Obter, and so lands in the
            // default case.
            var versaoAtual = empresaDoSap == null ? new TaxOne.Dominio.BancoDeDados.VersaoDeBancoDeDados { Codigo = string.Empty } : todasAsVersaoDoBancoDeDados.Obter(empresaDoSap);
            switch (versaoAtual.Codigo)
            {
                case "16":
                    return SAPbobsCOM.BoDataServerTypes.dst_MSSQL2022;
                case "15":
                    return SAPbobsCOM.BoDataServerTypes.dst_MSSQL2019;
                case "14":
                    return SAPbobsCOM.BoDataServerTypes.dst_MSSQL2017;
                case "13":
                    return SAPbobsCOM.BoDataServerTypes.dst_MSSQL2016;
                case "12":
                    return SAPbobsCOM.BoDataServerTypes.dst_MSSQL2014;
                case "11":
                    return SAPbobsCOM.BoDataServerTypes.dst_MSSQL2012;
                case "10":
                    return SAPbobsCOM.BoDataServerTypes.dst_MSSQL2008;
                default:
                    return SAPbobsCOM.BoDataServerTypes.dst_MSSQL2008;
            }
        }

        public void Start(string databaseName, int userId, string userName, TaxOne.Dominio.ConfiguracoesGerais.Entidades.Entidade entidade)
        {
            // The connection string is bound first, then the company, then the user, and each
            // binding is independent of the others.
            this.SetConnectionString(databaseName);
            this.AtribuiEmpresaCorrente(entidade);
            this.AtribuirUsuarioConectado(userId, userName);
        }

        private void AtribuiEmpresaCorrente(TaxOne.Dominio.ConfiguracoesGerais.Entidades.Entidade entidade)
        {
            var connection = Connection.Instance.ConnectionParameter;
            // Server, database and database credentials come from the shared connection
            // parameters. The SAP user and password come from entidade and stay null when it is
            // null.
            SAPbobsCOM.Company company = new SAPbobsCOM.CompanyClass()
            {
                Server = connection.Server,
                CompanyDB = connection.CompanyDb,
                DbUserName = connection.DBUser,
                DbPassword = connection.DBPassword,
                UserName = entidade?.UserName,
                Password = entidade?.Password
            };

            // HANA wins over the version lookup. When not on HANA and entidade is null,
            // DbServerType is left unset.
            if (Nampula.DI.Connection.Instance.IsHana)
            {
                company.DbServerType = SAPbobsCOM.BoDataServerTypes.dst_HANADB;
            }
            else if (entidade != null)
            {
                // The entidade itself is passed as the SAP company whose database version decides
                // the server type.
                company.DbServerType = ObterTipoDeBancoDeDados(entidade);
            }
            
            // The factory wraps the same company object captured above, so every resolve sees that
            // one instance.
            AppExtentions.CurrentKernel(this).Rebind<TaxOne.Infra.BancoDeDados.ISboCompanyFromTelas>()
                .ToMethod(c => new SboCompanyFromTelas(company)).InSingletonScope();
        }

        private void AtribuirUsuarioConectado(int userId, string userName)
        {
            AppExtentions.CurrentKernel(this).Rebind<TaxOne.Dominio.Sbo.Configuracoes.IUsuarioDoSapConectado>()
                .ToMethod(c => new TaxOne.Dominio.Sbo.Configuracoes.UsuarioDoSapConectado
                {
                    UserId = userId,
                    UserName = userName,
                }).InSingletonScope();
        }

        public void SetConnectionString(string databaseName)
        {
            var param = Connection.Instance.ConnectionParameter;

            // The factories read param, the shared ConnectionParameter object, when they run
            // instead of copying its values now. A later change to that object before the first
            // resolve is what they pick up.
            AppExtentions.CurrentKernel(this).Rebind<TaxOne.Dominio.Sbo.Empresas.IEmpresaDoSapConectada>()
                .ToMethod(x => new TaxOne.Dominio.Sbo.Empresas.EmpresaDoSapConectada(
                    param.IsHostedEnvironment,
                    Nampula.DI.Connection.Instance.IsHana)
                {
                    CompanyDb = param.CompanyDb,
                }).InSingletonScope();

            // BancoDoAddon is the databaseName argument. Every other field comes from the shared
            // connection parameters and the HANA flag.
            AppExtentions.CurrentKernel(this).Rebind<TaxOne.Dominio.Contexto.IDbConnectionString>()
                .ToMethod(c => new TaxOne.Infra.BancoDeDados.DbConnectionString
                {
                    IsHana = Nampula.DI.Connection.Instance.IsHana,
                    Server = param.Server,
                    DbUser = param.DBUser,
                    DbPassword = param.DBPassword,
                    CompanyDb = param.CompanyDb,
                    UserName = param.UserName,
                    AmbienteCloud = param.IsHostedEnvironment,
                    BancoDoAddon = databaseName,
                }).InSingletonScope();
        }
    }
}
