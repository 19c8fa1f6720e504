using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Management;
using System.Runtime.InteropServices;
using System.ServiceProcess;
using System.Text;
using System.Threading;
using InvoiceOne.Service.Configuration;
using Nampula.DI;
using TaxOne.Tipos.Log;

namespace InvoiceOne.Service
{
    /// <summary>
    /// Vida dos serviços: o laço sem fim que cada um executa, sua memória, seu estado no gerenciador de serviços,
    /// e o iniciar / parar deles (tela de administração e monitor).
    /// </summary>
    public static class ProcessoDoServico
    {
        private static readonly ILog Log = LogFactory.GetLog("ProcessoDoServico");
        private static readonly TimeSpan TempoDeEsperaDoStatus = TimeSpan.FromSeconds(60);
        private const int TempoPadraoEmSegundos = 15;

        /// <summary>Memória (MB) de cada serviço, pelo seu nome.</summary>
        private static readonly ConcurrentDictionary<string, long> ConsumoDosServicos = new ConcurrentDictionary<string, long>();

        #region Execução
        /// <summary>
        /// Executa a ação até o worker ser cancelado, esperando o "Executar a Cada N Segundos" do serviço entre as execuções.
        /// Enquanto o banco não responde a execução é pulada e a conexão tentada de novo (menos nos
        /// serviços que não precisam dele).
        /// </summary>
        public static void ExecutarInfinitamente(BackgroundWorker backgroundWorker, DefinicaoDeServico definicaoDeServico, Action action)
        {
            ExecutarInfinitamente(backgroundWorker, definicaoDeServico, action, null);
        }

        internal static void ExecutarInfinitamente(BackgroundWorker backgroundWorker, DefinicaoDeServico definicaoDeServico, Action action, int? intervaloEmMilisegundos)
        {
            while (!backgroundWorker.CancellationPending)
            {
                var intervalo = intervaloEmMilisegundos.HasValue
                    ? TimeSpan.FromMilliseconds(intervaloEmMilisegundos.Value)
                    : ObterIntervalo(definicaoDeServico);

                if (definicaoDeServico.NaoPararParaBancoDeDados || BancoDeDadosDisponivel(definicaoDeServico))
                {
                    ExecutarPasso(definicaoDeServico.NomeDoServico, action);
                }

                Aguardar(backgroundWorker, intervalo);
            }
        }

        /// <summary>Forma antiga: a ação controla o próprio intervalo (InvoiceOneServiceMonitor.EhHoraDeExecutar); o laço roda a cada ms.</summary>
        public static void ExecutarInfinitamente(BackgroundWorker backgroundWorker, string nomeDoServico, Action action, int? milisegundos = null)
        {
            var intervalo = TimeSpan.FromMilliseconds(milisegundos ?? InvoiceOneServiceMonitor.TempoDeEsperaEmMilisegundos);
            while (!backgroundWorker.CancellationPending)
            {
                ExecutarPasso(nomeDoServico, action);
                Aguardar(backgroundWorker, intervalo);
            }
        }

        private static void ExecutarPasso(string nomeDoServico, Action action)
        {
            try
            {
                action();
            }
            catch (Exception ex)
            {
                Log.Error("Erro na execução do serviço [" + nomeDoServico + "]", ex);
            }
        }

        private static TimeSpan ObterIntervalo(DefinicaoDeServico definicaoDeServico)
        {
            var segundos = ServiceConfig.ObterParametrosDoServico(definicaoDeServico.NomeDoServico).TempoExecucaoServico;
            if (segundos.HasValue && segundos.Value > 0)
            {
                return TimeSpan.FromSeconds(segundos.Value);
            }

            return definicaoDeServico.Intervalo ?? TimeSpan.FromSeconds(TempoPadraoEmSegundos);
        }

        /// <summary>Um teste de conexão que falhou deixa o servidor vazio (Program.TestarConexao): então ele é tentado de novo.</summary>
        private static bool BancoDeDadosDisponivel(DefinicaoDeServico definicaoDeServico)
        {
            if (!string.IsNullOrEmpty(Connection.Instance.ConnectionParameter.Server))
            {
                return true;
            }

            Log.Warn("Banco de dados indisponível, tentando conectar novamente [" + definicaoDeServico.NomeDeExibicao + "]");
            return Program.SetSetupConnectionAndConncted(definicaoDeServico.NomeDoServico);
        }

        private static void Aguardar(BackgroundWorker backgroundWorker, TimeSpan intervalo)
        {
            var fim = DateTime.Now + intervalo;
            while (!backgroundWorker.CancellationPending && DateTime.Now < fim)
            {
                Thread.Sleep(100);
            }
        }
        #endregion

        #region Memória
        /// <summary>Registra a memória do processo que chama como sendo a do serviço informado.</summary>
        public static void AtualizarConsumoDoServico(string nomeDoServico)
        {
            using (var processo = System.Diagnostics.Process.GetCurrentProcess())
            {
                ConsumoDosServicos[nomeDoServico] = EmMegaBytes(processo.WorkingSet64);
            }
        }

        /// <summary>Memória (MB) registrada por último para o serviço, 0 quando desconhecida.</summary>
        public static long ObterConsumoDoServico(string nomeDoServico)
        {
            return ConsumoDosServicos.TryGetValue(nomeDoServico, out var consumo) ? consumo : 0;
        }

        /// <summary>Lê a memória do processo de cada serviço em execução.</summary>
        public static void AtualizarMoemoria()
        {
            var processos = SemGerenciadorDeServicos ? ProcessosDestaInstalacao() : null;
            foreach (var servico in Program.ListaDeServicos)
            {
                try
                {
                    var idDoProcesso = ObterIdDoProcesso(servico, processos);
                    if (idDoProcesso == null)
                    {
                        ConsumoDosServicos[servico.NomeDoServico] = 0;
                        continue;
                    }

                    using (var processo = System.Diagnostics.Process.GetProcessById(idDoProcesso.Value))
                    {
                        ConsumoDosServicos[servico.NomeDoServico] = EmMegaBytes(processo.WorkingSet64);
                    }
                }
                catch (Exception ex)
                {
                    ConsumoDosServicos[servico.NomeDoServico] = 0;
                    Log.Debug("Não foi possível ler a memória do serviço [" + servico.NomeDoServico + "]: " + ex.Message);
                }
            }
        }

        /// <summary>
        /// Processo de um serviço: pelo gerenciador de serviços (Windows), senão o processo desta instalação cuja
        /// linha de comando tem o comando do serviço (mono-service no Linux).
        /// </summary>
        private static int? ObterIdDoProcesso(DefinicaoDeServico servico, Dictionary<int, string[]> processos)
        {
            if (Environment.OSVersion.Platform == PlatformID.Win32NT)
            {
                using (var consulta = new ManagementObjectSearcher("SELECT ProcessId FROM Win32_Service WHERE Name = '" + servico.NomeDoServico + "'"))
                {
                    foreach (var item in consulta.Get())
                    {
                        var id = Convert.ToInt32(item["ProcessId"]);
                        return id > 0 ? id : (int?)null;
                    }
                }

                return null;
            }

            if (string.IsNullOrWhiteSpace(servico.Commando))
            {
                return null;
            }

            return processos.Where(p => p.Value.Contains(servico.Commando)).Select(p => (int?)p.Key).FirstOrDefault();
        }

        /// <summary>
        /// Processos do Mono (id e argumentos) que carregaram o executável desta instalação: o Mono mapeia o assembly, então
        /// o caminho completo do exe aparece em /proc/id/maps, qualquer que seja a pasta de onde foi iniciado.
        /// </summary>
        private static Dictionary<int, string[]> ProcessosDestaInstalacao()
        {
            var processos = new Dictionary<int, string[]>();
            var caminhoDoExecutavel = typeof(ProcessoDoServico).Assembly.Location;
            foreach (var diretorio in Directory.Exists("/proc") ? Directory.GetDirectories("/proc") : new string[0])
            {
                if (!int.TryParse(Path.GetFileName(diretorio), out var id))
                {
                    continue;
                }

                try
                {
                    var argumentos = File.ReadAllText(Path.Combine(diretorio, "cmdline")).Split('\0');
                    if (Path.GetFileName(argumentos[0]).StartsWith("mono", StringComparison.OrdinalIgnoreCase)
                        && File.ReadLines(Path.Combine(diretorio, "maps")).Any(l => l.EndsWith(" " + caminhoDoExecutavel)))
                    {
                        processos[id] = argumentos;
                    }
                }
                catch (IOException)
                {
                }
                catch (UnauthorizedAccessException)
                {
                }
            }

            return processos;
        }

        [DllImport("libc", SetLastError = true)]
        private static extern int readlink(string caminho, byte[] destino, int tamanho);

        /// <summary>Arquivos mantidos abertos pelos processos desta instalação (no Windows o próprio Delete os recusa).</summary>
        private static HashSet<string> ArquivosAbertosPelosServicos()
        {
            var abertos = new HashSet<string>();
            foreach (var id in SemGerenciadorDeServicos ? ProcessosDestaInstalacao().Keys : Enumerable.Empty<int>())
            {
                try
                {
                    foreach (var descritor in Directory.GetFiles("/proc/" + id + "/fd"))
                    {
                        var destino = new byte[4096];
                        var tamanho = readlink(descritor, destino, destino.Length);
                        if (tamanho > 0)
                        {
                            abertos.Add(Encoding.UTF8.GetString(destino, 0, tamanho));
                        }
                    }
                }
                catch (IOException)
                {
                }
                catch (UnauthorizedAccessException)
                {
                }
            }

            return abertos;
        }

        /// <summary>Tamanho (MB) da pasta de logs.</summary>
        public static long ObterConsumoInMegaBiteDoDiretorioDeLog()
        {
            var diretorio = new DirectoryInfo(Program.ObterCaminhoDosLogs());
            if (!diretorio.Exists)
            {
                return 0;
            }

            return EmMegaBytes(diretorio.GetFiles("*", SearchOption.AllDirectories).Sum(f => f.Length));
        }

        /// <summary>Apaga os arquivos de log (os que um serviço ainda mantém abertos ficam).</summary>
        public static void RemoverLogsDe()
        {
            var diretorio = new DirectoryInfo(Program.ObterCaminhoDosLogs());
            if (!diretorio.Exists)
            {
                return;
            }

            var abertos = ArquivosAbertosPelosServicos();
            foreach (var arquivo in diretorio.GetFiles("*", SearchOption.AllDirectories).Where(a => !abertos.Contains(a.FullName)))
            {
                try
                {
                    arquivo.Delete();
                }
                catch (IOException ex)
                {
                    Log.Debug("Log em uso não removido [" + arquivo.FullName + "]: " + ex.Message);
                }
            }
        }

        private static long EmMegaBytes(long bytes)
        {
            return bytes / (1024 * 1024);
        }
        #endregion

        #region Status
        public static string ObterTextoCompletoDoServico(DefinicaoDeServico definicaoDeServico)
        {
            var consumo = ObterConsumoDoServico(definicaoDeServico.NomeDoServico);
            return $"{definicaoDeServico.NomeDeExibicao} - {ObterNomeDoStatusDoServico(definicaoDeServico.NomeDoServico)} - {consumo} MB";
        }

        public static string ObterNomeDoStatusDoServico(string nomeDoServico)
        {
            switch (LerStatus(nomeDoServico))
            {
                case null:
                    return "Não instalado";
                case ServiceControllerStatus.Running:
                    return "Em execução";
                case ServiceControllerStatus.StartPending:
                    return "Iniciando";
                case ServiceControllerStatus.StopPending:
                    return "Parando";
                case ServiceControllerStatus.Paused:
                    return "Pausado";
                case ServiceControllerStatus.PausePending:
                    return "Pausando";
                case ServiceControllerStatus.ContinuePending:
                    return "Continuando";
                default:
                    return "Parado";
            }
        }

        /// <summary>Estado no gerenciador de serviços; Stopped quando o serviço não está instalado ou não pode ser lido.</summary>
        public static ServiceControllerStatus ObterStatusDoServico(string nomeDoServico)
        {
            return LerStatus(nomeDoServico) ?? ServiceControllerStatus.Stopped;
        }

        private static ServiceControllerStatus? LerStatus(string nomeDoServico)
        {
            try
            {
                if (SemGerenciadorDeServicos)
                {
                    lock (TravaDoStatus)
                    {
                        if (_statusDosServicos == null || DateTime.UtcNow - _statusLidoEm >= ValidadeDoStatus)
                        {
                            _statusLidoEm = DateTime.UtcNow;
                            _statusDosServicos = LerStatusDeTodosOsServicos();
                        }

                        return _statusDosServicos.TryGetValue(nomeDoServico, out var status) ? status : (ServiceControllerStatus?)null;
                    }
                }

                using (var servico = new ServiceController(nomeDoServico))
                {
                    return servico.Status;
                }
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>Estado de cada serviço instalado, numa só consulta "SC query" (sem nome: todos os serviços).</summary>
        private static Dictionary<string, ServiceControllerStatus> LerStatusDeTodosOsServicos()
        {
            var status = new Dictionary<string, ServiceControllerStatus>();
            string nome = null;
            foreach (var linha in Sc("query").Split('\n').Select(l => l.Trim()))
            {
                if (linha.StartsWith("SERVICE_NAME:"))
                {
                    nome = linha.Substring("SERVICE_NAME:".Length).Trim();
                }
                else if (nome != null && linha.StartsWith("STATE"))
                {
                    status[nome] = linha.Contains("RUNNING") ? ServiceControllerStatus.Running
                        : linha.Contains("STOP_PENDING") ? ServiceControllerStatus.StopPending : ServiceControllerStatus.Stopped;
                }
            }

            return status;
        }
        #endregion

        #region Controle
        // o Mono não tem gerenciador de serviços: o substituto do sc (stubs/sc no PATH) inicia, para e informa os serviços.
        private static bool SemGerenciadorDeServicos => Environment.OSVersion.Platform != PlatformID.Win32NT;

        // Os timers da tela (800 ms, um por aba) e o monitor leem o estado da mesma consulta enquanto ela vale
        private static readonly TimeSpan ValidadeDoStatus = TimeSpan.FromMilliseconds(800);
        private static readonly object TravaDoStatus = new object();
        private static Dictionary<string, ServiceControllerStatus> _statusDosServicos;
        private static DateTime _statusLidoEm;

        private static string Sc(string argumentos)
        {
            using (var sc = System.Diagnostics.Process.Start(new ProcessStartInfo("SC", argumentos) { UseShellExecute = false, RedirectStandardOutput = true }))
            {
                var saida = sc.StandardOutput.ReadToEnd();
                sc.WaitForExit();
                if (argumentos != "query")
                {
                    _statusDosServicos = null;
                }

                return saida;
            }
        }

        /// <summary>Inicia o serviço; com aguardar, espera até que ele execute.</summary>
        public static void Iniciar(string nomeDoServico, bool aguardar)
        {
            if (SemGerenciadorDeServicos)
            {
                if (ObterStatusDoServico(nomeDoServico) == ServiceControllerStatus.Stopped)
                    Sc("start " + nomeDoServico);
                return;
            }

            using (var servico = new ServiceController(nomeDoServico))
            {
                if (servico.Status != ServiceControllerStatus.Stopped)
                {
                    return;
                }

                Log.Info("Iniciando o serviço [" + nomeDoServico + "]");
                servico.Start();
                if (aguardar)
                {
                    servico.WaitForStatus(ServiceControllerStatus.Running, TempoDeEsperaDoStatus);
                }
            }
        }

        /// <summary>Para o serviço (e os que dependem dele); com byStop, espera até que tenha parado.</summary>
        public static void Parar(string nomeDoServico, bool byStop)
        {
            if (SemGerenciadorDeServicos)
            {
                Sc("stop " + nomeDoServico);
                if (byStop)
                {
                    // como o WaitForStatus: o processo do serviço fica STOP_PENDING até terminar
                    var limite = DateTime.UtcNow + TempoDeEsperaDoStatus;
                    while (ObterStatusDoServico(nomeDoServico) != ServiceControllerStatus.Stopped && DateTime.UtcNow < limite)
                    {
                        Thread.Sleep(200);
                    }
                }
                return;
            }

            using (var servico = new ServiceController(nomeDoServico))
            {
                if (servico.Status == ServiceControllerStatus.Stopped || servico.Status == ServiceControllerStatus.StopPending)
                {
                    return;
                }

                Log.Info("Parando o serviço [" + nomeDoServico + "]");
                servico.Stop();
                if (byStop)
                {
                    servico.WaitForStatus(ServiceControllerStatus.Stopped, TempoDeEsperaDoStatus);
                }
            }
        }

        public static void Reiniciar(string nomeDoServico, bool aguardar)
        {
            Parar(nomeDoServico, true);
            Iniciar(nomeDoServico, aguardar);
        }
        #endregion
    }
}
