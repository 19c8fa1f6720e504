using System;
using System.Diagnostics;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;

namespace InvoiceOne.Tests.ServidoresExternos
{
    // Starts a stand-in of stubs/ (its exe, under mono) once for the run, when nothing listens on its port yet.
    internal static class ServidorLocal
    {
        public static void Garantir(Assembly servidor, int porta, string argumentos = "")
        {
            if (Escutando(porta))
                return;
            var processo = Process.Start(new ProcessStartInfo("mono", $"\"{servidor.Location}\" --port {porta} {argumentos}") { UseShellExecute = false, RedirectStandardOutput = true });
            AppDomain.CurrentDomain.ProcessExit += (s, e) => { try { processo.Kill(); } catch (InvalidOperationException) { } };
            for (var i = 0; i < 50 && !Escutando(porta); i++)
                Thread.Sleep(200);
        }

        private static bool Escutando(int porta)
        {
            try
            {
                using (new TcpClient("127.0.0.1", porta))
                    return true;
            }
            catch (SocketException)
            {
                return false;
            }
        }
    }
}
