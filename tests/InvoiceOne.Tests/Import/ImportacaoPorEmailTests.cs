/*
 * Checks that FetchUnseenMessages, given a limit of messages per call, leaves the remaining unseen
 * messages for a later call. Both calls share one list of seen UIDs, so the second call picks up
 * where the first one stopped. The POP3 server answers on a loopback port with fixed messages.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using InvoiceOne.DI.Importers;
using Xunit;

namespace InvoiceOne.Tests.Import
{
    // A leitura da caixa POP3 da importação de XML por e-mail (--import_doc_by_email, ImportServiceByEmail.FetchUnseenMessages),
    // contra um servidor POP3 mínimo em 127.0.0.1.
    public class ImportacaoPorEmailTests
    {
        [Fact]
        public void NovasAlemDoMaximoVemNaLeituraSeguinte()
        {
            var porta = Pop3(3);
            var vistas = new List<string>();

            // With 3 messages and a limit of 2, the first call returns 2 messages and the second
            // returns the 1 left. After both calls the list holds all three UIDs.
            var primeira = ImportServiceByEmail.FetchUnseenMessages("127.0.0.1", porta, false, "xml@teste", "senha", vistas, 2);
            var segunda = ImportServiceByEmail.FetchUnseenMessages("127.0.0.1", porta, false, "xml@teste", "senha", vistas, 2);

            Assert.Equal(2, primeira.Count);
            Assert.Single(segunda);
            Assert.Equal(new[] { "uid1", "uid2", "uid3" }, vistas.OrderBy(u => u));
        }

        // Atende uma sessão de cada vez com as mensagens 1..N (uid1..uidN); aceita qualquer usuário e senha.
        private static int Pop3(int mensagens)
        {
            // Port 0 lets the OS choose a free port, which is read back when the method returns.
            var escuta = new TcpListener(IPAddress.Loopback, 0);
            escuta.Start();
            var numeros = Enumerable.Range(1, mensagens).ToList();
            // This is a background thread, so its endless accept loop does not keep the test
            // process alive.
            new Thread(() =>
            {
                while (true)
                    using (var cliente = escuta.AcceptTcpClient())
                    {
                        var leitor = new StreamReader(cliente.GetStream(), Encoding.ASCII);
                        var escritor = new StreamWriter(cliente.GetStream(), Encoding.ASCII) { NewLine = "\r\n", AutoFlush = true };
                        escritor.WriteLine("+OK pronto");
                        string linha;
                        // A session ends on QUIT or when the client closes the stream. The +OK
                        // written after the loop is the answer to QUIT.
                        while ((linha = leitor.ReadLine()) != null && !linha.StartsWith("QUIT"))
                        {
                            var partes = linha.Split(' ');
                            switch (partes[0])
                            {
                                // Multi-line replies end with a line holding only a dot, as POP3
                                // requires.
                                case "CAPA": escritor.Write("+OK\r\nUSER\r\nUIDL\r\n.\r\n"); break;
                                case "STAT": escritor.WriteLine($"+OK {mensagens} {mensagens * 100}"); break;
                                // The UIDL reply lists every message with its UID, for example "1
                                // uid1".
                                case "UIDL": escritor.Write("+OK\r\n" + string.Concat(numeros.Select(n => $"{n} uid{n}\r\n")) + ".\r\n"); break;
                                case "LIST": escritor.Write("+OK\r\n" + string.Concat(numeros.Select(n => $"{n} 100\r\n")) + ".\r\n"); break;
                                // The Subject echoes the message number that was asked for.
                                case "RETR": escritor.Write($"+OK\r\nSubject: mensagem {partes[1]}\r\n\r\ncorpo\r\n.\r\n"); break;
                                default: escritor.WriteLine("+OK"); break;
                            }
                        }
                        escritor.WriteLine("+OK");
                    }
            }) { IsBackground = true }.Start();
            return ((IPEndPoint)escuta.LocalEndpoint).Port;
        }
    }
}
