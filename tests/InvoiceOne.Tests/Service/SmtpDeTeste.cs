/*
 * The constructor binds a listener on loopback port 0, read back through Porta. It then starts a
 * background thread that accepts connections one after another and runs each one as a session.
 * Each session logs every line it reads and answers just enough SMTP for a client to send; each
 * DATA body is kept in Mensagens. An event set after each session lets Conversa wait for the first
 * one to end. Dispose stops the listener, which ends the accept loop.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace InvoiceOne.Tests.Service
{
    // A minimal SMTP server on 127.0.0.1: takes any sender, recipient and AUTH PLAIN (or refuses the AUTH) and keeps the
    // commands of every session and the text of every message.
    public sealed class SmtpDeTeste : IDisposable
    {
        /// <summary>
        /// Port 0 lets the system pick a free port.
        /// </summary>
        private readonly TcpListener _escuta = new TcpListener(IPAddress.Loopback, 0);
        /// <summary>
        /// Written by the session thread and read by Conversa, so both sides lock on it.
        /// </summary>
        private readonly StringBuilder _conversa = new StringBuilder();
        private readonly System.Collections.Generic.List<string> _mensagens = new System.Collections.Generic.List<string>();
        /// <summary>
        /// Set after every session, so the first one to end releases Conversa and later ones leave
        /// it set.
        /// </summary>
        private readonly ManualResetEventSlim _recebida = new ManualResetEventSlim();
        /// <summary>
        /// When true, every AUTH gets 535 instead of 235.
        /// </summary>
        private readonly bool _recusar;

        public SmtpDeTeste(bool recusar = false)
        {
            _recusar = recusar;
            _escuta.Start();
            new Thread(Atender) { IsBackground = true }.Start();
        }

        public int Porta => ((IPEndPoint)_escuta.LocalEndpoint).Port;

        /// <summary>
        /// Returns the list that sessions add to, not a copy.
        /// </summary>
        public System.Collections.Generic.List<string> Mensagens => _mensagens;

        // Commands so far, once the first session has ended.
        public string Conversa
        {
            get
            {
                // Waits at most 60 seconds; after a timeout it returns whatever was logged,
                // possibly nothing.
                _recebida.Wait(TimeSpan.FromSeconds(60));
                lock (_conversa)
                    return _conversa.ToString();
            }
        }

        public void Dispose() => _escuta.Stop();

        private void Atender()
        {
            // Stopping the listener makes AcceptTcpClient throw SocketException or
            // ObjectDisposedException, which ends the thread quietly.
            try
            {
                // Clients are served one at a time on this thread; a second connection waits until
                // the current session returns.
                while (true)
                    using (var cliente = _escuta.AcceptTcpClient())
                    {
                        try
                        {
                            Sessao(cliente.GetStream());
                        }
                        catch (IOException)
                        {
                        }
                        // Set even when the session ended on an IOException, so a dropped client
                        // still releases Conversa.
                        _recebida.Set();
                    }
            }
            catch (Exception e) when (e is SocketException || e is ObjectDisposedException)
            {
            }
        }

        private void Sessao(Stream stream)
        {
            var leitor = new StreamReader(stream, Encoding.ASCII);
            // CRLF line endings and AutoFlush, so each reply reaches the client as soon as it is
            // written.
            var escritor = new StreamWriter(stream, Encoding.ASCII) { NewLine = "\r\n", AutoFlush = true };
            escritor.WriteLine("220 teste");
            string linha;
            while ((linha = leitor.ReadLine()) != null)
            {
                lock (_conversa)
                    _conversa.AppendLine(linha);
                // Upper-cased only for matching; the log keeps the line as it was received.
                var comando = linha.ToUpperInvariant();
                // The 250- prefix marks a continued line; the last line advertises AUTH PLAIN.
                if (comando.StartsWith("EHLO"))
                    escritor.Write("250-teste\r\n250 AUTH PLAIN\r\n");
                else if (comando.StartsWith("AUTH"))
                    escritor.WriteLine(_recusar ? "535 autenticacao recusada" : "235 ok");
                else if (comando == "DATA")
                {
                    escritor.WriteLine("354 fim com .");
                    var mensagem = new StringBuilder();
                    // Reads until a line that is a lone dot, and drops the leading dot of a line
                    // starting with "..", so "..x" is stored as ".x".
                    while ((linha = leitor.ReadLine()) != null && linha != ".")
                        mensagem.Append(linha.StartsWith("..") ? linha.Substring(1) : linha).Append("\r\n");
                    // Message lines are not written to the conversation log; only commands are.
                    _mensagens.Add(mensagem.ToString());
                    escritor.WriteLine("250 ok");
                }
                else if (comando == "QUIT")
                {
                    escritor.WriteLine("221 tchau");
                    // QUIT ends this session and returns to the accept loop; any other command
                    // gets "250 ok".
                    return;
                }
                else
                    escritor.WriteLine("250 ok");
            }
        }
    }
}
