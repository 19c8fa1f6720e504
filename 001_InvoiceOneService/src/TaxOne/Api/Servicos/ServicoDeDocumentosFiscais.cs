/*
 * Serves fiscal document requests for the REST API by first resolving the request to stored
 * processes: by batchId when it is positive, otherwise by chaveAcesso. It then acts on the found
 * process, using the company settings looked up from its CompanyId. Operations that act on one
 * process take the first match and log any exception, including a missing document, returning it
 * as a RetornoDaRequisicao with Sucesso false and the message. ObterDocumentos and
 * ObterEntidadesEmissoras do not catch, so their exceptions reach the caller.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using InvoiceOne.DI.ApiRestDfe;
using InvoiceOne.DI.Processes;
using InvoiceOne.DI.Settings;
using TaxOne.Api.Dominio;
using TaxOne.Tipos.Log;

namespace TaxOne.Api.Servicos
{
    /// <summary>
    /// Documentos fiscais da API REST v3 (ModuloApiV3): procura o documento por batchId ou chaveAcesso no
    /// banco ao qual o módulo se conectou (requisicao.companyDb) e responde seus dados, XML, DANFE, ou pede que seja
    /// enviado de novo ou cancelado de novo.
    /// </summary>
    public class ServicoDeDocumentosFiscais
    {
        private static readonly ILog Log = LogFactory.GetLog("ServicoDeDocumentosFiscais");
        private readonly ServicoApiDfe _servicoApiDfe = new ServicoApiDfe();
        private readonly ProcessService _processService = new ProcessService();
        private readonly SettingService _settingService = new SettingService();

        /// <summary>
        /// Returns one result per matching process: the SAP document when its BatchId matches the
        /// process, otherwise a record built from the process fields.
        /// </summary>
        public List<NotaFiscalConsultaRetorno> ObterDocumentos(Requisicao requisicao)
        {
            // total, número, cliente e empresa vêm da consulta do documento no SAP (ServicoApiDfe.ObterDocumento); o que ela não
            // acha (outros tipos de documento) responde com os dados do processo
            return ObterProcessos(requisicao).Select(p => ObterDocumentoDoSap(p, requisicao) ?? new NotaFiscalConsultaRetorno
            {
                BatchId = p.BatchId,
                StatusId = p.StatusId,
                CompanyId = p.CompanyId,
                DocType = p.DocType,
                KeyNfe = p.KeyNfe,
                CreateDate = p.CreateDate,
                DocEntry = p.DocEntry
            }).ToList();
        }

        private NotaFiscalConsultaRetorno ObterDocumentoDoSap(Process processo, Requisicao requisicao)
        {
            var documento = _servicoApiDfe.ObterDocumento(new Parametros { entidadeId = processo.CompanyId, batchId = processo.BatchId, ambiente = requisicao.companyDb });
            // A document whose BatchId differs from the process is treated as not found, so the
            // caller falls back to the process data.
            return documento.BatchId == processo.BatchId ? documento : null;
        }

        public RetornoDaRequisicao Retransmitir(Requisicao requisicao)
        {
            // Errors come back as the fixed text plus the exception message, e.g. "Erro ao
            // retransmitir a nota fiscal. Erro: Documento não encontrado.".
            return Executar("Pedido de retransmissão efetuado com sucesso!", "Erro ao retransmitir a nota fiscal", requisicao, processo =>
            {
                _processService.PedidoDeRetransmissaoViaApi(processo, ObterConfiguracao(processo));
            });
        }

        /// <summary>Pede de novo o cancelamento de um documento cujo pedido de cancelamento não foi aceito.</summary>
        public RetornoDaRequisicao RetransmitirCancelamento(Requisicao requisicao)
        {
            return Executar("Pedido de retransmissão do cancelamento efetuado com sucesso!", "Erro ao retransmitir o cancelamento da nota fiscal", requisicao, processo =>
            {
                // The check runs before ReSend, so a process without a cancellation request is not
                // resent here and the caller gets the error text instead.
                if (!processo.IsCanceledProcess())
                {
                    throw new Exception($"O documento [{processo.BatchId}] não possui pedido de cancelamento.");
                }

                _processService.ReSend(processo);
            });
        }

        public RetornoDaRequisicao ObterPdf(Requisicao requisicao)
        {
            return ObterArquivo(requisicao, false);
        }

        public RetornoDaRequisicao ObterPdfByChaveAcesso(Requisicao requisicao)
        {
            if (string.IsNullOrWhiteSpace(requisicao.chaveAcesso))
            {
                return new RetornoDaRequisicao { Sucesso = false, Menssagem = "Chave de acesso não informada." };
            }

            // A fresh request carrying only companyDb and chaveAcesso leaves batchId unset, so
            // ObterProcessos searches by the key even if the caller also sent a batchId.
            return ObterArquivo(new Requisicao { companyDb = requisicao.companyDb, chaveAcesso = requisicao.chaveAcesso }, false);
        }

        public RetornoDaRequisicao ObterPdfSimplificado(Requisicao requisicao)
        {
            return ObterArquivo(requisicao, true);
        }

        /// <summary>O XML autorizado (procNFe), como texto.</summary>
        public RetornoDaRequisicao ObterXml(Requisicao requisicao)
        {
            try
            {
                var processo = ObterProcesso(requisicao);
                var xml = _servicoApiDfe.ObterXml(processo, ObterConfiguracao(processo));
                // The XML arrives Base64-encoded and its bytes are decoded as UTF-8. Invalid
                // Base64 ends in the catch below.
                return new RetornoDaRequisicao { Sucesso = true, Menssagem = "Sucesso!", xml = Encoding.UTF8.GetString(Convert.FromBase64String(xml)) };
            }
            catch (Exception ex)
            {
                Log.Error("Erro ao obter o XML", ex);
                return new RetornoDaRequisicao { Sucesso = false, Menssagem = ex.Message };
            }
        }

        public RetornoDeConsultaDeEmpresas ObterEntidadesEmissoras(Requisicao requisicao)
        {
            // Only the environment is passed; no batchId or entity takes part in this lookup.
            return _servicoApiDfe.ObterEntidadesPorUsuario(new Parametros { ambiente = requisicao.companyDb });
        }

        private RetornoDaRequisicao ObterArquivo(Requisicao requisicao, bool simplificado)
        {
            try
            {
                var processo = ObterProcesso(requisicao);
                var configuracao = ObterConfiguracao(processo);
                // simplificado selects the simplified DANFE; otherwise the regular NF-e PDF is
                // requested.
                var pdf = simplificado ? _servicoApiDfe.ObterDanfeSimplicado(processo, configuracao) : _servicoApiDfe.ObterPdfNfe(processo, configuracao);
                return new RetornoDaRequisicao { Sucesso = true, Menssagem = "Sucesso!", pdf = pdf };
            }
            catch (Exception ex)
            {
                Log.Error("Erro ao obter o PDF", ex);
                return new RetornoDaRequisicao { Sucesso = false, Menssagem = ex.Message };
            }
        }

        private RetornoDaRequisicao Executar(string sucesso, string erro, Requisicao requisicao, Action<Process> acao)
        {
            try
            {
                // The lookup runs inside the try, so a missing document or missing identifiers
                // produce the failure result rather than an exception.
                acao(ObterProcesso(requisicao));
                return new RetornoDaRequisicao { Sucesso = true, Menssagem = sucesso };
            }
            catch (Exception ex)
            {
                Log.Error(erro, ex);
                return new RetornoDaRequisicao { Sucesso = false, Menssagem = erro + ". Erro: " + ex.Message };
            }
        }

        private Process ObterProcesso(Requisicao requisicao)
        {
            // When a batchId matches several processes, only the first one is used.
            var processo = ObterProcessos(requisicao).FirstOrDefault();
            if (processo == null)
            {
                throw new Exception("Documento não encontrado.");
            }

            return processo;
        }

        private List<Process> ObterProcessos(Requisicao requisicao)
        {
            // A null or non-positive batchId falls through to the key search. When both
            // identifiers are given, batchId wins.
            if (requisicao.batchId.GetValueOrDefault() > 0)
            {
                return _servicoApiDfe.ObterProcess(requisicao.batchId.Value);
            }

            if (!string.IsNullOrWhiteSpace(requisicao.chaveAcesso))
            {
                var processo = _servicoApiDfe.ObterProcessByChave(requisicao.chaveAcesso);
                // No process for the key yields an empty list, which ObterProcesso turns into
                // "Documento não encontrado.".
                return processo == null ? new List<Process>() : new List<Process> { processo };
            }

            // When neither identifier is given, this exception reaches the caller of
            // ObterDocumentos directly, while the other operations catch it.
            throw new Exception("Informe o batchId ou a chaveAcesso do documento.");
        }

        private SettingCompany ObterConfiguracao(Process processo)
        {
            return _settingService.GetSettingByCompanyId(processo.CompanyId);
        }
    }
}
