/*
 * Builds Nancy JSON responses for the API and, for errors, logs them and may request a service
 * restart. Error messages are filtered: one containing neither "Dfe" nor "Erro:" counts as
 * unexpected and writes a restart file for the receiving service, while messages with either
 * marker are only logged. Both error overloads return a 500 JSON body whose single key is "error".
 */
using System;
using System.Collections.Generic;
using System.IO;
using InvoiceOne.Service.Servicos.Autorizacao;
using Nancy;
using Nancy.Responses;
using Nancy.Responses.Negotiation;
using log4net;

namespace InvoiceOne.Service.Servicos.ApiDfe
{
    public static class ApiExtensions
    {
        #region Constants

        private const string MsgDfe = "Dfe";
        private const string MsgErro = "Erro:";

        #endregion

        #region Routes Mgmt

        /// <summary>
        /// The body is a one-entry dictionary whose key is "error" only for status 500 and "msg"
        /// for any other status, e.g. ("ok", OK) yields {"msg":"ok"} with status 200.
        /// </summary>
        public static JsonResponse ObterJsonResponse(this NancyContext context, string erroOuMensagem, HttpStatusCode httpStatusCode)
        {
            var msgStatusCode = httpStatusCode == HttpStatusCode.InternalServerError ? "error" : "msg";

            var response =
                new JsonResponse(new Dictionary<string, string> { { msgStatusCode, erroOuMensagem } }, new DefaultJsonSerializer(context.Environment), context.Environment)
                {
                    StatusCode = httpStatusCode,
                };

            return response;
        }

        public static Response ObterResponseDeErro(this NancyContext context, string mensagemDeErro, string url)
        {
            // Validar parar reiniciar serviço ...
            if (!mensagemDeErro.Contains(MsgDfe) && !mensagemDeErro.Contains(MsgErro))
            {
                // The marker check is case-sensitive, so "Erro: nota rejeitada" is only logged,
                // while "Timeout na conexão" also writes the restart file.
                CriarArquivoDeReinicio(
                    ServicoDeRecebimentoApi.DefinicaoDeServico.NomeDoServico,
                    new Exception("Erro [" + mensagemDeErro + "] Execução do Metodo [" + url + "]")
                );
            }

            Log.Error("Erro [" + mensagemDeErro + "] Execução do Metodo [" + url + "]");
            return context.ObterJsonResponse(mensagemDeErro, HttpStatusCode.InternalServerError);
        }

        public static Response ObterResponseDeErro(this NancyContext context, Exception ex, string url)
        {
            // Validar parar reiniciar serviço ...
            if (!ex.Message.Contains(MsgDfe) && !ex.Message.Contains(MsgErro))
            {
                // Same filter as the string overload, applied to the exception's message; only
                // ex.Message reaches the restart file, the log and the response body.
                CriarArquivoDeReinicio(
                    ServicoDeRecebimentoApi.DefinicaoDeServico.NomeDoServico,
                    new Exception("Erro [" + ex.Message + "] Execução do Metodo [" + url + "]")
                );
            }

            Log.Error("Erro [" + ex.Message + "] Execução do Metodo [" + url + "]");
            return context.ObterJsonResponse(ex.Message, HttpStatusCode.InternalServerError);
        }

        #endregion

        #region Files

        private static readonly ILog Log = LogManager.GetLogger("ApiExtensions");

        private static readonly object StaticObject = new object();

        /// <summary>
        /// The path comes from Program.ObterNomeDoArquivoDeReinicio; an existing file is deleted
        /// before writing, so it holds only the text of the latest unexpected failure.
        /// </summary>
        private static void CriarArquivoDeReinicio(string nomeDoServico, Exception exception)
        {
            var arquivo = Program.ObterNomeDoArquivoDeReinicio(nomeDoServico);

            lock (StaticObject)
            {
                Log?.Debug($"Criando o arquivo de Reinicio do Serviço em [{arquivo}]");
            }

            // Cria o arquivo de restart...
            if (File.Exists(arquivo))
            {
                File.Delete(arquivo);
            }

            File.WriteAllText(arquivo, exception.ToString());
        }

        #endregion

    }
}
