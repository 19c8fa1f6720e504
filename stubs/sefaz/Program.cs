// Stand-in for the SEFAZ web services of the NF-e 4.00 (the state authorisers and the Ambiente Nacional), which can't be
// reached from here: a small SOAP 1.2 server on loopback (HttpListener) that does the work from what it receives.
// It checks the envelope, the XML signature (with the certificate in KeyInfo) and the access key, authorises with a
// protocol or rejects with the matching cStat, answers the consultations from what it authorised (kept in memory while
// it runs), registers events (cancel, CC-e, manifest, EPEC) and disablings, answers the status service and the DF-e
// distribution of what it authorised (to the recipient the NF-e's summary, resNFe, until it gives its ciência or
// confirmação, the full procNFe after), the CT-e DF-e distribution of the CT-e it was given (the cteProc/cteOSProc/procEventoCTe
// files of FOLDER, NSU = their order by name, to each CNPJ/CPF they name; an event also to those its CT-e names) and the
// CT-e taker's events (desacordo).
// Start: mono SefazLocal.exe --port 18350 [--dir FOLDER] (the addresses the code calls are in framework/TaxOne.Sefaz/ServicosDaSefaz.xml).
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Xml;

namespace SefazLocal
{
    public static class Program
    {
        private const string Soap12 = "http://www.w3.org/2003/05/soap-envelope";

        public static int Main(string[] args)
        {
            var porta = 18350;
            string pastaDeCte = null;
            for (var i = 0; i < args.Length - 1; i++)
            {
                if (args[i] == "--port")
                    porta = int.Parse(args[i + 1]);
                if (args[i] == "--dir")
                    pastaDeCte = Path.GetFullPath(args[i + 1]);
            }

            var servicos = new ServicosDaSefaz(pastaDeCte);
            var listener = new HttpListener();
            listener.Prefixes.Add($"http://127.0.0.1:{porta}/");
            listener.Start();
            Console.WriteLine($"SEFAZ local em http://127.0.0.1:{porta}/ (Ctrl+C para encerrar)");

            while (listener.IsListening)
            {
                var contexto = listener.GetContext();
                try
                {
                    Atender(contexto, servicos);
                }
                catch (Exception ex)
                {
                    Console.Error.WriteLine(ex);
                    try
                    {
                        Responder(contexto, 500, Falha("soap12:Receiver", ex.Message));
                    }
                    catch (Exception)
                    {
                        // the client has gone
                    }
                }
            }

            return 0;
        }

        private static void Atender(HttpListenerContext contexto, ServicosDaSefaz servicos)
        {
            if (contexto.Request.HttpMethod != "POST")
            {
                Responder(contexto, 405, Falha("soap12:Sender", "Use POST com um envelope SOAP 1.2."));
                return;
            }

            string corpo;
            using (var leitor = new StreamReader(contexto.Request.InputStream, Encoding.UTF8))
            {
                corpo = leitor.ReadToEnd();
            }

            var envelope = new XmlDocument { PreserveWhitespace = true };
            try
            {
                envelope.LoadXml(corpo);
            }
            catch (XmlException ex)
            {
                Responder(contexto, 400, Falha("soap12:Sender", "XML mal formado: " + ex.Message));
                return;
            }

            var raiz = envelope.DocumentElement;
            if (raiz.LocalName != "Envelope" || raiz.NamespaceURI != Soap12)
            {
                Responder(contexto, 400, Falha("soap12:VersionMismatch", "Esperado um envelope SOAP 1.2 (" + Soap12 + ")."));
                return;
            }

            var body = raiz.ChildNodes.OfType<XmlElement>().FirstOrDefault(c => c.LocalName == "Body" && c.NamespaceURI == Soap12);
            var operacao = body?.ChildNodes.OfType<XmlElement>().FirstOrDefault();
            if (operacao == null)
            {
                Responder(contexto, 400, Falha("soap12:Sender", "Envelope sem Body ou sem mensagem."));
                return;
            }

            // the data message: nfeDadosMsg directly in the Body, or inside the operation element (DF-e distribution)
            var dadosMsg = operacao.LocalName.EndsWith("DadosMsg") ? operacao : operacao.ChildNodes.OfType<XmlElement>().FirstOrDefault(c => c.LocalName.EndsWith("DadosMsg"));
            var mensagem = dadosMsg?.ChildNodes.OfType<XmlElement>().FirstOrDefault();
            if (mensagem == null)
            {
                Responder(contexto, 400, Falha("soap12:Sender", "Mensagem de dados (nfeDadosMsg) ausente."));
                return;
            }

            var servico = operacao.NamespaceURI.Split('/').Last();
            Console.WriteLine($"{DateTime.Now:HH:mm:ss} {servico} <- {mensagem.LocalName}");
            var retorno = servicos.Processar(servico, mensagem);
            if (retorno == null)
            {
                Responder(contexto, 500, Falha("soap12:Sender", $"Serviço [{operacao.NamespaceURI}] / mensagem [{mensagem.LocalName}] não atendidos."));
                return;
            }

            string resultado;
            if (operacao == dadosMsg)
                resultado = $"<{ResultMsg(dadosMsg.LocalName)} xmlns=\"{operacao.NamespaceURI}\">{retorno}</{ResultMsg(dadosMsg.LocalName)}>";
            else
                resultado = $"<{operacao.LocalName}Response xmlns=\"{operacao.NamespaceURI}\"><{operacao.LocalName}Result>{retorno}</{operacao.LocalName}Result></{operacao.LocalName}Response>";

            Responder(contexto, 200, Envelope(resultado));
        }

        private static string ResultMsg(string dadosMsg)
        {
            return dadosMsg.Replace("DadosMsg", "ResultMsg");
        }

        private static string Envelope(string conteudo)
        {
            return "<?xml version=\"1.0\" encoding=\"utf-8\"?>" +
                   $"<soap12:Envelope xmlns:soap12=\"{Soap12}\"><soap12:Body>{conteudo}</soap12:Body></soap12:Envelope>";
        }

        private static string Falha(string codigo, string motivo)
        {
            return Envelope($"<soap12:Fault><soap12:Code><soap12:Value>{codigo}</soap12:Value></soap12:Code>" +
                            $"<soap12:Reason><soap12:Text xml:lang=\"pt-BR\">{System.Security.SecurityElement.Escape(motivo)}</soap12:Text></soap12:Reason></soap12:Fault>");
        }

        private static void Responder(HttpListenerContext contexto, int status, string xml)
        {
            var bytes = Encoding.UTF8.GetBytes(xml);
            contexto.Response.StatusCode = status;
            contexto.Response.ContentType = "application/soap+xml; charset=utf-8";
            contexto.Response.ContentLength64 = bytes.Length;
            contexto.Response.OutputStream.Write(bytes, 0, bytes.Length);
            contexto.Response.OutputStream.Close();
        }
    }
}
