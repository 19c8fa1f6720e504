/*
 * Drives the tomada NFS-e flow against an external API, from registering a query to importing the
 * notes it returns. RegistrarConsulta sends a full registration request built from the
 * integration, the entity and its receipt settings, while PedidoDeConsulta polls with the latest
 * protocol stored in the integration history. Both stop early for processed integrations, store
 * the API status, then hand any returned notes to ConverterJsonNfse, which converts each one and
 * passes it to the import service. Errors are written to the integration history as ErroInterno
 * and to the log instead of being thrown, except in CadastrarCertificado, which rethrows.
 */
using InvoiceOne.DI.Importers.Modelo;
using InvoiceOne.DI.Importers.NfseWeb.Infra;
using InvoiceOne.DI.Importers.NfseWeb.InfraApi;
using Nampula.DI.B1.Helpers;
using System;
using System.Collections.Generic;
using System.Linq;
using TaxOne.DI.Entidades;
using TaxOne.DI.Nfse.NFST;
using TaxOne.Tipos;
using TaxOne.Tipos.Log;

namespace InvoiceOne.DI.Importers.NfseWeb
{
    public class ServicoDaApiNotaTomada
    {
        /// <summary>
        /// Fixed software-house document sent in every request; most call sites strip symbols from
        /// it before use.
        /// </summary>
        private const string CNPJ_SOFTWARE_HOUSE = "11222333000181";

        /// <summary>
        /// Collaborators are created per instance, so every ServicoDaApiNotaTomada has its own
        /// infrastructure, converter, import and API-factory objects.
        /// </summary>
        private readonly ServicoDeInfraNotaTomada _servicoDeInfraNotaTomada = new ServicoDeInfraNotaTomada();

        private readonly ServicoDeConversorDeXml _servicoDeConversorDeXml = new ServicoDeConversorDeXml();

        private readonly ImportService _importService = new ImportService();

        private readonly FabricaDeApi _fabricaDeApi = new FabricaDeApi();

        private static readonly ILog Log = LogFactory.GetLog<ServicoDaApiNotaTomada>();

        public ParametosDeConsultaNfst NovaIntegracao(ParametosDeConsultaNfst parametros)
        {
            return _servicoDeInfraNotaTomada.NovaIntegracao(parametros);
        }

        /// <summary>
        /// The integration, entity and settings lookups run before the try block, so a failure
        /// there reaches the caller instead of being written to the history.
        /// </summary>
        public void RegistrarConsulta(long integracaoId)
        {
            var integracao = _servicoDeInfraNotaTomada.ObterIntegracao(integracaoId);
            var entidade = _servicoDeInfraNotaTomada.ObterEntidade(integracao.EntidadeId);
            var configuracoes = _servicoDeInfraNotaTomada.ObterConfiguracoes(integracao.EntidadeId);
            try
            {
                if (StatusProcessado(integracao))
                {
                    return;
                }

                var requisicao = ObterRequisicaoRegistro(integracao, entidade, configuracoes);

                var api = _fabricaDeApi.ObterApi(integracao);
                var retorno = api.RegistrarConsulta(requisicao);

                // The status is stored before any conversion, so it is kept even if importing the
                // notes later fails.
                _servicoDeInfraNotaTomada.AtualizarStatus(integracao.Id, retorno);

                // A null reply, a null note list or an empty list all skip conversion.
                if (retorno?.notas != null && retorno.notas.Any())
                {
                    ConverterJsonNfse(integracao, retorno, configuracoes, entidade);
                }
            }
            catch (Exception e)
            {
                var mensagem = "Erro ao registrar consulta. :: Erro: " + e.Message;
                _servicoDeInfraNotaTomada.AddHist(integracao, mensagem, IntegracaoNfstStatusEnum.ErroInterno, 0);
                Log.Error(mensagem);
            }
        }

        /// <summary>
        /// Besides answering the check, it records a history entry with the unchanged status and
        /// zero, so repeated calls on a processed integration leave a trace.
        /// </summary>
        private bool StatusProcessado(IntegracaoNfst integracao)
        {
            if (integracao.StatusIdEnum == IntegracaoNfstStatusEnum.Processado)
            {
                const string retornoSolicitacao = "Consulta já foi processada.";
                _servicoDeInfraNotaTomada.AddHist(integracao, retornoSolicitacao, integracao.StatusIdEnum, 0);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Builds the registration payload: the tomador is identified by CNPJ when present,
        /// otherwise by CPF, and the municipal registration comes from the integration first,
        /// falling back to the entity's. Period bounds are sent as four-digit year, month and day
        /// separated by hyphens, and the digital certificate is attached.
        /// </summary>
        private OpcoesRegistrarConsulta ObterRequisicaoRegistro(IntegracaoNfst integracao, Entidade entidade, ReceiptSetting configuracoes)
        {
            var certificadoDigital = _servicoDeInfraNotaTomada.ObterDadosDoCertificado(entidade.ID);

            return new OpcoesRegistrarConsulta
            {
                codigoIbge = integracao.CodigoIbge.To<string>().NoSimbols(),
                cpfCnpjSoftwareHouse = CNPJ_SOFTWARE_HOUSE.NoSimbols(),
                cpfCnpjTomador = string.IsNullOrEmpty(entidade.CNPJ) ? entidade.CPF.NoSimbols() : entidade.CNPJ.NoSimbols(),
                imTomador = ObterImTomador((!string.IsNullOrEmpty(integracao.ImTomador.NoSimbols()) ? integracao.ImTomador.NoSimbols() : entidade.IM.NoSimbols()), integracao.CodigoIbge.To<string>().NoSimbols()),
                cpfCnpjPrestador = integracao.CnpjPrestador.NoSimbols(),
                imPrestador = integracao.ImPrestador.NoSimbols(),
                login = integracao.Login,
                senha = integracao.Senha,
                usuario = integracao.Usuario,
                token = configuracoes.TokenNfts,
                periodoInicio = integracao.PeriodoInicio.ToString("yyyy-MM-dd"),
                periodoFim = integracao.PeriodoFim.ToString("yyyy-MM-dd"),
                tipoValidacao = ObterTipoValidacao(integracao),
                Certificado = certificadoDigital.Certificado,
            };
        }

        /// <summary>
        /// Only for the single IBGE code checked here, a registration shorter than eight characters
        /// is left-padded with zeros, e.g. "12345" becomes "00012345"; longer values and other
        /// municipalities pass through unchanged.
        /// </summary>
        private string ObterImTomador(string imTomador, string codigoIbge)
        {
            if (codigoIbge == "3550308" && imTomador.Length < 8)
            {
                return imTomador.PadLeft(8, '0');
            }
            return imTomador;
        }

        /// <summary>
        /// Maps the provider fiscal-id kind: CNPJ yields CnpjPrestador, IM yields CnpjImPrestador,
        /// and any other value yields Nenhum.
        /// </summary>
        private TipoDeValidacao ObterTipoValidacao(IntegracaoNfst integracao)
        {
            if (integracao.IdFiscalEnum == IdFiscalPrestadorEnum.CNPJ)
            {
                return TipoDeValidacao.CnpjPrestador;
            }
            if (integracao.IdFiscalEnum == IdFiscalPrestadorEnum.IM)
            {
                return TipoDeValidacao.CnpjImPrestador;
            }

            return TipoDeValidacao.Nenhum;
        }

        /// <summary>
        /// Follows the same order as RegistrarConsulta, but the request carries the protocol from
        /// the last history entry instead of the query period and credentials.
        /// </summary>
        public void PedidoDeConsulta(long integracaoId)
        {
            var integracao = _servicoDeInfraNotaTomada.ObterIntegracao(integracaoId);
            var entidade = _servicoDeInfraNotaTomada.ObterEntidade(integracao.EntidadeId);
            var configuracoes = _servicoDeInfraNotaTomada.ObterConfiguracoes(integracao.EntidadeId);
            try
            {
                if (StatusProcessado(integracao))
                {
                    return;
                }

                var requisicao = ObterRequisicaoDeConsulta(integracao, entidade, configuracoes);

                var api = _fabricaDeApi.ObterApi(integracao);
                var retorno = api.PedirConsulta(requisicao);

                _servicoDeInfraNotaTomada.AtualizarStatus(integracao.Id, retorno);

                if (retorno?.notas != null && retorno.notas.Any())
                {
                    ConverterJsonNfse(integracao, retorno, configuracoes, entidade);
                }
            }
            catch (System.Exception e)
            {
                var mensagem = "Erro ao pedir consulta. :: Erro: " + e.Message;
                _servicoDeInfraNotaTomada.AddHist(integracao, mensagem, IntegracaoNfstStatusEnum.ErroInterno, 0);
                Log.Error(mensagem);
            }
        }

        /// <summary>
        /// Handles each note independently: a conversion failure is caught by the outer catch and
        /// an insertion failure by the inner one, so one bad note is logged and the loop moves on
        /// to the next.
        /// </summary>
        private void ConverterJsonNfse(IntegracaoNfst integracao, RetornoDaSolicitacao retorno, ReceiptSetting configuracoes, Entidade entidade)
        {
            foreach (var retjson in retorno.notas)
            {
                try
                {
                    var xmlConvertido = _servicoDeConversorDeXml.ConverterJson(retjson, configuracoes);

                    // The authorized XML returned with the note takes priority; only when it is
                    // empty is ObterXmlNfse called, which may make a further API request.
                    var zipImportacao = new DadadosImportacao
                    {
                        XmlNfe = xmlConvertido.Xml,
                        XmlNfse = !string.IsNullOrEmpty(retjson.XmlAutorizado) ? retjson.XmlAutorizado : ObterXmlNfse(xmlConvertido, retorno, entidade, configuracoes, integracao),
                        NotaCancelada = xmlConvertido.NotaCancelada,
                        Protocolo = retorno.Protocolo,
                        Identificador = xmlConvertido.Identificador,
                    };

                    try
                    {
                        // Each note is imported as an inbound document linked to the integration
                        // and the entity.
                        _importService.AddNfseByApi(zipImportacao, InOrOutEnum.Entrada, integracao.Id, entidade.ID);
                    }
                    catch (Exception e)
                    {
                        var mensagemInsercao = "Erro ao inserir documento. :: Erro: " + e.Message;
                        _servicoDeInfraNotaTomada.AddHist(integracao, mensagemInsercao, IntegracaoNfstStatusEnum.ErroInterno, 0);
                        Log.Error(mensagemInsercao);
                    }
                }
                catch (Exception e)
                {
                    var mensagem = "Erro ao pedir consulta. :: Erro: " + e.Message;
                    _servicoDeInfraNotaTomada.AddHist(integracao, mensagem, IntegracaoNfstStatusEnum.ErroInterno, 0);
                    Log.Error(mensagem);
                }
            }
        }

        /// <summary>
        /// Returns an empty string when the receipt settings disable XML download; otherwise it
        /// asks the API for the XML using the reply's protocol and the converted note's identifier.
        /// </summary>
        private string ObterXmlNfse(XmlNfse retjson, RetornoDaSolicitacao retorno, Entidade entidade, ReceiptSetting configuracoes, IntegracaoNfst integracao)
        {
            if (!configuracoes.ObterXmlNfseApi)
            {
                return string.Empty;
            }

            var requisicao = new OpcoesDownloadXml
            {
                Protocolo = retorno.Protocolo,
                Identificador = retjson.Identificador,
                cpfCnpjSoftwareHouse = CNPJ_SOFTWARE_HOUSE.NoSimbols(),
                cpfCnpjTomador = string.IsNullOrEmpty(entidade.CNPJ) ? entidade.CPF.NoSimbols() : entidade.CNPJ.NoSimbols(),
                token = configuracoes.TokenNfts
            };

            var api = _fabricaDeApi.ObterApi(integracao);
            return api.DownloadXml(requisicao).xml;
        }

        /// <summary>
        /// Carries the current integration status along with the protocol; with no usable history
        /// the protocol is an empty string.
        /// </summary>
        private OpcoesRealizarConsulta ObterRequisicaoDeConsulta(IntegracaoNfst integracao, Entidade entidade, ReceiptSetting configuracoes)
        {
            return new OpcoesRealizarConsulta
            {
                protocolo = ObterUltimoProtocolo(integracao.Id),
                cpfCnpjSoftwareHouse = CNPJ_SOFTWARE_HOUSE.NoSimbols(),
                cpfCnpjTomador = string.IsNullOrEmpty(entidade.CNPJ) ? entidade.CPF.NoSimbols() : entidade.CNPJ.NoSimbols(),
                token = configuracoes.TokenNfts,
                Status = integracao.StatusIdEnum
            };
        }

        /// <summary>
        /// Reads every history row of the integration, sorts them by DateAdd ascending and takes
        /// the last one with a non-blank protocol. Example: rows at 10:00 "A", 11:00 blank, 12:00
        /// "B" give "B"; if the 12:00 row were blank, "A" would be returned.
        /// </summary>
        public string ObterUltimoProtocolo(long integracaoId)
        {
            var histIntegracoes = DBInvOne.GetAll<IntegracaoNfstHist>(new KeyValuePair<string, object>(IntegracaoNfstHist.FieldsName.IntegracaoId, integracaoId));
            if (histIntegracoes.IsEmpty())
            {
                return string.Empty;
            }

            var protocoloMaisRecente = histIntegracoes
                .OrderBy(c => c.DateAdd)
                .LastOrDefault(c => !string.IsNullOrWhiteSpace(c.Protocolo)) ?? new IntegracaoNfstHist();
            return protocoloMaisRecente.Protocolo ?? string.Empty;
        }

        /// <summary>
        /// The settings, entity and county lookups run outside the try block, so their failures
        /// propagate unwrapped.
        /// </summary>
        public RetornoCadastroCertificado CadastrarCertificado(int receiptId)
        {
            var receitp = _servicoDeInfraNotaTomada.ObterConfiguracoes(receiptId);
            var resultado = new RetornoCadastroCertificado();

            var entidade = _servicoDeInfraNotaTomada.ObterEntidade(receitp.EntityId);

            var county = B1Helper.GetCounty(entidade.Municipio, entidade.CompanyDb);
            var integracao = new IntegracaoNfst
            {
                CodigoIbge = county.IbgeCode.To<int>()
            };
            try
            {
                var requisicao = ObterRequisicao(receitp, entidade);
                var endpoint = new ApiRestNfst();
                var response = endpoint.CadastrarCertificado(requisicao);
                // A rejection is returned, not thrown: Erro is set and the message is prefixed
                // with the entity ID and trade name in brackets.
                if (response.Rejeitado)
                {
                    resultado.Erro = true;
                    resultado.Menssagem = string.Format("[{0}] - [{1}]\n{2}", entidade.ID, entidade.NomeFantasia, response.mensagem);
                    Log.Error("Falha ao cadastrar certificado: " + response.mensagem);

                    return resultado;
                }
                // On success the API message is passed back unchanged, without the entity prefix.
                return new RetornoCadastroCertificado { Erro = false, Menssagem = response.mensagem };
            }
            catch (Exception e)
            {
                // Unexpected errors are logged and rethrown wrapped, with the entity prefix as the
                // message and the original exception kept as inner exception.
                var mensagem = string.Format("[{0}] - [{1}]\n{2}", entidade.ID, entidade.NomeFantasia, e.Message);
                Log.Error("Falha ao cadastrar certificado.\n " + mensagem, e);
                throw new Exception(mensagem, e);
            }
        }

        /// <summary>
        /// The certificate is sent as its file path, its password and its raw bytes, together with
        /// the settings token and the tomador's CNPJ or, when that is empty, CPF.
        /// </summary>
        private CadastrarCertificado ObterRequisicao(ReceiptSetting receiptSetting, Entidade entidade)
        {
            var certificadoDigital = _servicoDeInfraNotaTomada.ObterDadosDoCertificado(entidade.ID);

            return new CadastrarCertificado
            {
                token = receiptSetting.TokenNfts,
                cpfCnpjSoftwareHouse = CNPJ_SOFTWARE_HOUSE,
                cpfCnpjTomador = string.IsNullOrEmpty(entidade.CNPJ) ? entidade.CPF.NoSimbols() : entidade.CNPJ.NoSimbols(),
                arquivo = certificadoDigital.Caminho,
                senha = certificadoDigital.Senha,
                certificado = certificadoDigital.Certificado.RawData
            };
        }

    }
}
