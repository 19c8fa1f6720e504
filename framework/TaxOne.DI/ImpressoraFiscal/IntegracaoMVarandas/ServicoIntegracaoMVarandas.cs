/*
 * Runs the movement download for one IntegracaoPdv record in steps that share that record and the
 * zip path. AdcionarInfDownload queues the record as PENDING with no URL. ObterUrlDeDownloadEcf
 * authenticates, asks for the movement URL and saves it, or marks the record COMPLETED_NO_MOVEMENT
 * when none comes back. RealizarDownloadDoEcf writes the zip and returns its path, which
 * ExtrairArquivos and then MoverArquivos must receive unchanged; MoverArquivos marks the record
 * COMPLETED. Both API calls go through Executar, which turns a missing or non-200 response into an
 * exception.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using Newtonsoft.Json.Linq;
using RestSharp;
using TaxOne.DI.Entidades.Helpers;

namespace TaxOne.DI.ImpressoraFiscal.IntegracaoMVarandas
{
    // Download do movimento de PDV de uma empresa (um zip de XMLs de NFC-e/SAT e arquivos CAT 52) pela API da M. Varandas, no
    // appSetting "TaxOne.MVarandas.UrlApi" (sem ele, o endereço do substituto local, stubs/mvarandas). O código/usuário/senha
    // da empresa dão um token, o token e o dia ("yyyy-MM-dd") ou mês ("yyyy-MM") a URL do movimento; o
    // zip vai para a pasta da integração, é extraído lá e seus arquivos vão para as pastas que a importação de ECF lê
    // (linha de ECF da entidade: XML para CaminhoNfceSat, os outros para CaminhoCat52).
    public class ServicoIntegracaoMVarandas
    {
        private const string ChaveDaUrlDaApi = "TaxOne.MVarandas.UrlApi";

        private static RestClient Cliente()
        {
            // The base address is read on each call; without the key the fixed local address is
            // used.
            return new RestClient(ConfigurationManager.AppSettings[ChaveDaUrlDaApi] ?? "http://127.0.0.1:18360/");
        }

        public IntegracaoPdv AdcionarInfDownload(IntegracaoPdv integracaoPdv)
        {
            // Clearing Url and going back to PENDING drops any earlier result, so the record must
            // pass through ObterUrlDeDownloadEcf again before RealizarDownloadDoEcf will accept
            // it.
            integracaoPdv.StatusEnum = IntegracaoPdvStatusEnum.PENDING;
            integracaoPdv.Url = null;
            integracaoPdv.DateAdd = DateTime.Now;
            // An Id of 0 is treated as a record not yet stored, so it is inserted; any other Id
            // rewrites the stored row.
            if (integracaoPdv.Id == 0)
                integracaoPdv.Add();
            else
                integracaoPdv.Update();
            return integracaoPdv;
        }

        public void ObterUrlDeDownloadEcf(IntegracaoPdv integracaoPdv)
        {
            var cliente = Cliente();
            var autenticacao = new RestRequest("api/autenticacao", Method.POST);
            autenticacao.AddJsonBody(new { cdEmpresa = integracaoPdv.CdEmpresa, usuario = integracaoPdv.Usuario, senha = integracaoPdv.Senha });
            // The token comes from the "token" field of the authentication JSON and is sent as a
            // Bearer header on the movement query.
            var token = (string)Executar(cliente, autenticacao)["token"];

            var consulta = new RestRequest("api/movimento", Method.GET);
            consulta.AddHeader("Authorization", "Bearer " + token);
            consulta.AddQueryParameter("data", integracaoPdv.DataFormatada);
            consulta.AddQueryParameter("situacao", integracaoPdv.Situacao.ToString());
            // The flag is sent as lowercase "true" or "false", and situacao is the text of
            // Situacao.
            consulta.AddQueryParameter("dataDeSaida", integracaoPdv.FiltrarDocMvPorDataDeSaida ? "true" : "false");
            var movimento = Executar(cliente, consulta);

            integracaoPdv.Url = (string)movimento["url"];
            // A missing or empty url means the period has no movement, so the record is saved as
            // COMPLETED_NO_MOVEMENT and RealizarDownloadDoEcf would reject it; a URL keeps the
            // record PENDING for the download.
            integracaoPdv.StatusEnum = string.IsNullOrEmpty(integracaoPdv.Url) ? IntegracaoPdvStatusEnum.COMPLETED_NO_MOVEMENT : IntegracaoPdvStatusEnum.PENDING;
            integracaoPdv.Update();
        }

        public string RealizarDownloadDoEcf(IntegracaoPdv integracaoPdv)
        {
            if (string.IsNullOrWhiteSpace(integracaoPdv.Caminho))
                throw new Exception("Caminho de download do ECF não informado na entidade.");
            if (string.IsNullOrEmpty(integracaoPdv.Url))
                throw new Exception("Não há URL de download do movimento.");
            // The URL returned by the API is fetched as is, with a fresh client and without the
            // Bearer token.
            var resposta = new RestClient(integracaoPdv.Url).Execute(new RestRequest(Method.GET));
            // Any status other than 200 throws, quoting the client error message or, when there is
            // none, the response body.
            if (resposta.StatusCode != HttpStatusCode.OK)
                throw new Exception($"Download do movimento [{integracaoPdv.Url}] falhou: {(int)resposta.StatusCode} {resposta.ErrorMessage ?? resposta.Content}");
            Directory.CreateDirectory(integracaoPdv.Caminho);
            // The zip is named after the company and the period, e.g. company 12 gives
            // 12_<DataFormatada>.zip, so downloading the same company and period again overwrites
            // it.
            var caminho = Path.Combine(integracaoPdv.Caminho, $"{integracaoPdv.CdEmpresa}_{integracaoPdv.DataFormatada}.zip");
            File.WriteAllBytes(caminho, resposta.RawBytes);
            return caminho;
        }

        public void ExtrairArquivos(IntegracaoPdv integracaoPdv, string caminho)
        {
            // ZipFile.ExtractToDirectory throws when a file it would write already exists, so a
            // folder left by an earlier run of the same zip is removed first.
            var pasta = PastaDeExtracao(caminho);
            if (Directory.Exists(pasta))
                Directory.Delete(pasta, true);
            ZipFile.ExtractToDirectory(caminho, pasta);
        }

        public void MoverArquivos(IntegracaoPdv integracaoPdv, string caminho)
        {
            // The folder is found from the zip path, so this needs the same path that
            // ExtrairArquivos extracted.
            var pasta = PastaDeExtracao(caminho);
            // Only the first ECF row of the entity is used; with none, ecf is null and every file
            // is skipped below.
            var ecf = DBTaxOne.GetAll<ECF>(new KeyValuePair<string, object>(ECF.FieldsName.Entidade, integracaoPdv.EntidadeId)).FirstOrDefault();
            foreach (var arquivo in Directory.GetFiles(pasta, "*", SearchOption.AllDirectories))
            {
                // The extension test ignores case, so .XML files also go to CaminhoNfceSat; all
                // other extensions go to CaminhoCat52.
                var destino = string.Equals(Path.GetExtension(arquivo), ".xml", StringComparison.OrdinalIgnoreCase) ? ecf?.CaminhoNfceSat : ecf?.CaminhoCat52;
                // A file without a destination stays in the extraction folder, and that then keeps
                // the folder from being deleted.
                if (string.IsNullOrWhiteSpace(destino))
                    continue;
                Directory.CreateDirectory(destino);
                var novo = Path.Combine(destino, Path.GetFileName(arquivo));
                // File.Move throws when the target exists, so an older file of the same name is
                // removed first; files with the same name in different subfolders of the zip end
                // up as one, and the last one moved wins.
                File.Delete(novo);
                File.Move(arquivo, novo);
            }
            // The folder is removed only when no file is left anywhere under it; empty subfolders
            // do not keep it.
            if (!Directory.EnumerateFiles(pasta, "*", SearchOption.AllDirectories).Any())
                Directory.Delete(pasta, true);
            // The record is marked COMPLETED even when some or all files were skipped.
            integracaoPdv.StatusEnum = IntegracaoPdvStatusEnum.COMPLETED;
            integracaoPdv.Update();
        }

        // Os arquivos do zip são extraídos ao lado dele, numa pasta com o seu nome.
        private static string PastaDeExtracao(string caminho)
        {
            // E.g. a zip at pasta\12_x.zip is extracted into pasta\12_x.
            return Path.Combine(Path.GetDirectoryName(caminho), Path.GetFileNameWithoutExtension(caminho));
        }

        private static JObject Executar(RestClient cliente, RestRequest requisicao)
        {
            var resposta = cliente.Execute(requisicao);
            // A status other than Completed means no HTTP response arrived, so there is no body to
            // read.
            if (resposta.ResponseStatus != ResponseStatus.Completed)
                throw new Exception($"API M. Varandas [{cliente.BaseUrl}{requisicao.Resource}] não respondeu: {resposta.ErrorMessage}");
            // Only a body that starts with "{" after leading whitespace is parsed; any other body,
            // such as an HTML error page, yields an empty object, and field lookups on it give
            // null.
            var json = resposta.Content?.TrimStart().StartsWith("{") == true ? JObject.Parse(resposta.Content) : new JObject();
            // On a non-200 status the message is the API "mensagem" field when present, otherwise
            // the raw body.
            if (resposta.StatusCode != HttpStatusCode.OK)
                throw new Exception($"API M. Varandas [{requisicao.Resource}]: {(int)resposta.StatusCode} {(string)json["mensagem"] ?? resposta.Content}");
            return json;
        }
    }
}
