/*
 * Queries Belo Horizonte's NFS-e web service for the notes a provider issued within a number
 * range, one page per call, and turns the reply into a result holding either the notes or error
 * text. ConsultarServicosPrestados prepares the shared web-service client with the caller's
 * certificate, builds the request body and header XML with the two private builders, sends them,
 * and maps the typed reply. ObterNumeroNfse separately strips a four-character prefix and leading
 * zeros from an external note number. Certificate registration is answered locally, without a
 * service call.
 */
using InvoiceOne.DI.Importers.NfseWeb.Infra;
using InvoiceOne.DI.Importers.NfseWeb.InfraApi;
using System;
using System.Text.RegularExpressions;
using TaxOne.Tipos;
using TaxOne.Tipos.Log;

namespace InvoiceOne.DI.Importers.NfseWeb.ApiInvent.BeloHorizonteMg
{
    public class ApiBeloHorizonteMg : IApiRestNfse
    {
        private readonly ILog _log = LogFactory.GetLog<ApiBeloHorizonteMg>();

        /// <summary>
        /// One client per instance, so its certificate list and settings persist across calls.
        /// </summary>
        private readonly NfseWSService _serviceWs = new NfseWSService();

        public RetornoDaRequisicaoDeConsultaNfsp ConsultarServicosPrestados(ParametosDeConsultaNfsp parametros, int pagina)
        {
            var retorno = new RetornoDaRequisicaoDeConsultaNfsp();

            _serviceWs.UserAgent = string.Empty;
            // The certificate is appended, not replaced, so each call on the same instance adds
            // one more entry to the client's collection.
            _serviceWs.ClientCertificates.Add(parametros.Certificado);
            _serviceWs.Timeout = 300000;

            try
            {
                //xml de envio
                var xml = ObterXmlDeConsultaPorFaixa(parametros, pagina);

                //Web-Services
                var retornoWs = _serviceWs.ConsultarNfsePorFaixa(ObterCabecalho(), xml).GetObject<ConsultarNfseFaixaResposta>();

                var menssagemRetorno = string.Empty;
                // The reply carries either an error list or a note list; any other type, or null,
                // matches no case and returns a result with no error and no notes.
                switch (retornoWs.Item)
                {
                    case ListaMensagemRetorno mensagemRetornoLN:
                        foreach (var item in mensagemRetornoLN.MensagemRetorno)
                        {
                            // Entries are joined with no separator between them.
                            menssagemRetorno += "Código: " + item.Codigo + " Menssagem: " + item.Mensagem + " Correção: " + item.Correcao;
                        }

                        retorno.Erro = true;
                        retorno.Erros = menssagemRetorno;
                        break;
                    case ConsultarNfseFaixaRespostaListaNfse listaNotas:
                        foreach (var nota in listaNotas.CompNfse)
                        {
                            // The verification code serves as both the key and the file name, e.g.
                            // code ABC123 gives NFSe ABC123.xml written without the space.
                            retorno.NotasFiscais.Add(new ServicosPrestados
                            {
                                Nome = $"NFSe{nota.Nfse.InfNfse.CodigoVerificacao}.xml",
                                Numero = nota.Nfse.InfNfse.Numero,
                                Chave = nota.Nfse.InfNfse.CodigoVerificacao,
                                Xml = nota.GetXmlByObject()
                            });
                        }
                        break;
                }
            }
            catch (Exception e)
            {
                var erro = $"Erro ao consultar na prefeitura: {e.Message}";
                _log.Error(erro, e);
                retorno.Erro = true;
                // The interpolated {0} is a literal zero, so the code part always reads 0.
                retorno.Erros = $"Código: {0} Menssagem: {erro}";
            }

            return retorno;
        }

        /// <summary>
        /// Both CNPJ and municipal registration are reduced to digits; the page number is sent as
        /// text.
        /// </summary>
        private string ObterXmlDeConsultaPorFaixa(ParametosDeConsultaNfsp parametros, int pagina)
        {
            var xml = new ConsultarNfseFaixaEnvio
            {
                Prestador = new tcIdentificacaoPrestador
                {
                    Cnpj = parametros.Entidade.CNPJ.SomenteNumeros(),
                    InscricaoMunicipal = parametros.Entidade.IM.SomenteNumeros()
                },
                Faixa = new ConsultarNfseFaixaEnvioFaixa
                {
                    NumeroNfseInicial = parametros.NumeroInicial,
                    NumeroNfseFinal = parametros.NumeroFinal
                },
                Pagina = $"{pagina}"
            };
            return xml.GetXmlByObject();
        }

        /// <summary>
        /// Header XML sent alongside the body, with data and layout versions both 1.00.
        /// </summary>
        private string ObterCabecalho()
        {
            var cabeçalho = new cabecalho
            {
                versaoDados = "1.00",
                versao = "1.00"
            };

            return cabeçalho.GetXmlByObject();
        }

        #region Notas Externas

        public string ObterNumeroNfse(string numeroNota)
        {
            if (string.IsNullOrEmpty(numeroNota))
            {
                return string.Empty;
            }

            // Remove(4) keeps the first four characters; the rest, from index 4, is the number
            // proper.
            var inicioNota = numeroNota.Remove(4);
            var numero = numeroNota.Substring(inicioNota.Length);
            // Leading zeros are stripped but at least one digit is kept: "000123" becomes "123"
            // and "000" becomes "0", while a non-digit remainder is returned unchanged.
            var numeroFormatado = new Regex("^0+(\\d+)$");

            numero = numeroFormatado.Replace(numero, "$1");

            return numero ?? "";
        }

        #endregion Notas Externas

        #region Aberta

        /// <summary>
        /// Always reports success; the certificate is actually used per query through the client's
        /// certificate list.
        /// </summary>
        public CadastrarCertificadoRetorno CadastrarCertificado(CadastrarCertificado opcoes)
        {
            return new CadastrarCertificadoRetorno
            {
                Rejeitado = false,
                erro = string.Empty,
                mensagem = "Certificado cadastrado."
            };
        }

        public RetornoDownloadXml DownloadXml(OpcoesDownloadXml opcoes)
        {
            throw new NotImplementedException();
        }

        public RetornoDaSolicitacao PedirConsulta(OpcoesRealizarConsulta opcoes)
        {
            throw new NotImplementedException();
        }

        public RetornoDaSolicitacao RegistrarConsulta(OpcoesRegistrarConsulta opcoes)
        {
            throw new NotImplementedException();
        }

        #endregion Aberta
    }
}
