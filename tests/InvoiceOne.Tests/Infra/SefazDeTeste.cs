using System;
using System.Diagnostics;
using System.IO;
using System.Net.Sockets;
using System.Threading;

namespace InvoiceOne.Tests.Infra
{
    // The local SEFAZ stand-in (stubs/sefaz, SefazLocal.exe) on 127.0.0.1:18350, where framework/TaxOne.Sefaz/ServicosDaSefaz.xml
    // points: started once per run (unless one is already listening), with its folder of CT-e, and stopped when the test domain ends.
    public static class SefazDeTeste
    {
        public const int Porta = 18350;
        // os CT-e dados ao stand-in (seu --dir): a distribuição de DF-e do CT-e os entrega aos CNPJ/CPF que eles citam
        public static readonly string PastaDeCte = Path.Combine(Path.GetTempPath(), "sefaz-cte-" + Guid.NewGuid().ToString("N"));
        private static readonly object Trava = new object();
        private static Process _processo;

        public static void Garantir()
        {
            lock (Trava)
            {
                if (Escutando())
                    return;
                var exe = typeof(SefazLocal.Program).Assembly.Location;
                Directory.CreateDirectory(PastaDeCte);
                _processo = Process.Start(new ProcessStartInfo("mono", $"\"{exe}\" --port {Porta} --dir \"{PastaDeCte}\"") { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true });
                _processo.OutputDataReceived += (s, e) => { };
                _processo.ErrorDataReceived += (s, e) => { };
                _processo.BeginOutputReadLine();
                _processo.BeginErrorReadLine();
                AppDomain.CurrentDomain.DomainUnload += (s, e) => Parar();
                AppDomain.CurrentDomain.ProcessExit += (s, e) => Parar();
                for (var i = 0; i < 100 && !Escutando(); i++)
                    Thread.Sleep(100);
                if (!Escutando())
                    throw new InvalidOperationException("SefazLocal não abriu a porta " + Porta);
            }
        }

        private static void Parar()
        {
            try
            {
                if (_processo != null && !_processo.HasExited)
                    _processo.Kill();
            }
            catch (InvalidOperationException)
            {
            }
        }

        private static bool Escutando()
        {
            try
            {
                using (var cliente = new TcpClient())
                {
                    cliente.Connect("127.0.0.1", Porta);
                    return true;
                }
            }
            catch (SocketException)
            {
                return false;
            }
        }
    }
}
