using System;
using System.Collections.Generic;
using InvoiceOne.DI.Importers.CloudDfe.Modelo;
using TaxOne.Tipos.Log;

namespace InvoiceOne.DI.Importers.CloudDfe
{
    /// <summary>
    /// Serviço principal de orquestração do upload de DF-e para o TaxplusDocsEletronicos.
    ///
    ///   1. Seleciona os documentos candidatos da empresa.
    ///   2. Para cada documento, determina o XML disponível (NFe ou NFSe).
    ///   3. Extrai a chave (KeyNfe) ou o identificador da NFSe como chave técnica.
    ///   4. Envia o XML ao TaxplusDocsEletronicos via IDocumentPublisher.
    ///   5. Grava histórico e atualiza o status.
    /// </summary>
    public class ServicoDeUploadDfeParaCloud
    {
        private static readonly ILog _log = LogFactory.GetLog<ServicoDeUploadDfeParaCloud>();

        private readonly IDocumentPublisher _publisher;
        private readonly IValidadorDeElegibilidadeParaCloud _validador;
        private readonly IDocReceivedRepository _repository;

        public ServicoDeUploadDfeParaCloud(
            IDocumentPublisher publisher,
            IValidadorDeElegibilidadeParaCloud validador,
            IDocReceivedRepository repository)
        {
            _publisher = publisher ?? throw new ArgumentNullException(nameof(publisher));
            _validador = validador ?? throw new ArgumentNullException(nameof(validador));
            _repository = repository ?? throw new ArgumentNullException(nameof(repository));
        }

        /// <summary>
        /// Processa todos os documentos candidatos de uma <see cref="ReceiptSetting"/> de empresa.
        /// </summary>
        public ResultadoUploadDfe ProcessarEmpresa(ReceiptSetting empresa)
        {
            var candidatos = _repository.ObterCandidatosParaSincronizacao(empresa);
            return Processar(candidatos);
        }

        /// <summary>
        /// Processa uma coleção de <see cref="DocReceived"/> e envia os elegíveis ao Cloud.
        /// </summary>
        public ResultadoUploadDfe Processar(IEnumerable<DocReceived> documentosPendentes)
        {
            var resultado = new ResultadoUploadDfe();

            foreach (var doc in documentosPendentes)
            {
                ProcessarDocumento(doc, resultado);
            }

            return resultado;
        }

        private void ProcessarDocumento(DocReceived doc, ResultadoUploadDfe resultado)
        {
            try
            {
                var resultadoElegibilidade = _validador.Avaliar(doc);
                EmitirTelemetriaFiscal(doc, resultadoElegibilidade);

                if (!resultadoElegibilidade.Elegivel)
                {
                    RegistrarFalha(doc, MotivoFalhaOperacionalEnum.RejeicaoFiscal,
                        $"[{resultadoElegibilidade.Motivo}] {resultadoElegibilidade.Descricao}");
                    resultado.Ignorados++;
                    return;
                }

                var xmlContent = ObterXmlParaUpload(doc);
                if (string.IsNullOrWhiteSpace(xmlContent))
                {
                    RegistrarFalha(doc, MotivoFalhaOperacionalEnum.XmlAusente, "XML não disponível.");
                    resultado.Ignorados++;
                    return;
                }

                var chaveAcesso = ObterChaveDeAcesso(doc);

                _publisher.EnviarDocumento(xmlContent, chaveAcesso);

                _repository.AtualizarStatusUpload(doc, StatusUploadDfeCloudEnum.Enviado);
                resultado.Enviados++;

                _log.Info($"Documento Id={doc.Id} Chave={chaveAcesso} enviado com sucesso.");

                _repository.GravarHistorico(doc,
                    $"Documento sincronizado com sucesso.\nChave={chaveAcesso}\nModelo={doc.Modelo}");
            }
            catch (FalhaTransitoriaCloudDfeException ex)
            {
                RegistrarFalha(doc, MotivoFalhaOperacionalEnum.FalhaTransitoriaDeEnvio, ex.Message);
                resultado.Erros++;
                _log.Warn($"[CloudDfe.FalhaTransitoria] docId={doc.Id} — {ex.Message}", ex);
            }
            catch (Exception ex)
            {
                RegistrarFalha(doc, MotivoFalhaOperacionalEnum.FalhaDefinitivaDeEnvio, ex.Message);
                resultado.Erros++;
                _log.Error($"Erro ao enviar documento Id={doc.Id}: {ex.Message}", ex);
            }
        }

        /// <summary>
        /// Extrai o conteúdo XML descomprimido do documento.
        /// Prioridade: NFSe (XmlFileNfse) antes de NFe/Documentos (XmlFile).
        /// </summary>
        internal string ObterXmlParaUpload(DocReceived doc)
        {
            if (doc.XmlFileNfse != null && doc.XmlFileNfse.Length > 0)
                return TaxOne.Tipos.StringExtentions.UnZipStr(doc.XmlFileNfse);

            if (doc.XmlFile != null && doc.XmlFile.Length > 0)
                return TaxOne.Tipos.StringExtentions.UnZipStr(doc.XmlFile);

            return string.Empty;
        }

        /// <summary>
        /// Determina a chave técnica de acesso do documento para envio ao Cloud.
        ///
        /// Usa KeyNfe quando preenchida; senão IdentificadorNfse;
        /// por fim, o Id do documento local.
        /// </summary>
        internal string ObterChaveDeAcesso(DocReceived doc)
        {
            if (!string.IsNullOrWhiteSpace(doc.KeyNfe))
                return doc.KeyNfe;

            if (!string.IsNullOrWhiteSpace(doc.IdentificadorNfse))
                return doc.IdentificadorNfse;

            // Fallback: usa Id do documento local como identificador técnico.
            return $"doc_{doc.Id}";
        }

        private void RegistrarFalha(DocReceived doc, MotivoFalhaOperacionalEnum motivo, string detalhe)
        {
            _log.Warn($"[CloudDfe.{motivo}] docId={doc.Id} chave={MontarChaveParaLog(doc)} — {detalhe}");
            _repository.AtualizarStatusUpload(doc, StatusUploadDfeCloudEnum.Erro);
            _repository.GravarHistorico(doc, $"Documento não sincronizado [{motivo}]: {detalhe}");
        }

        /// <summary>
        /// Emite telemetria fiscal para cada bifurcação extraordinária:
        ///   - XmlEvidencia: aprovação derivada do XML.
        ///   - SemFonteFiscalValida: rejeição fiscal sem fonte técnica válida.
        ///   - CStatDesconhecido: cStat não mapeado pela política.
        ///
        /// A telemetria nunca altera o resultado da validação.
        /// </summary>
        private void EmitirTelemetriaFiscal(DocReceived doc, ResultadoElegibilidade resultado)
        {
            if (resultado.ElegivelViaXmlEvidencia)
            {
                _log.Warn(
                    $"[CloudDfe.XmlEvidencia] empresa={doc.CompanyId} docId={doc.Id} " +
                    $"chave={MontarChaveParaLog(doc)} xmlType={doc.XmlTypeEnum} modelo={doc.Modelo} — " +
                    $"decisão fiscal extraída diretamente do XML (SefazId ausente).");
            }

            if (resultado.Motivo == MotivoRejeicaoEnum.SemFonteFiscalValida)
            {
                _log.Warn(
                    $"[CloudDfe.SemFonteFiscalValida] empresa={doc.CompanyId} docId={doc.Id} " +
                    $"chave={MontarChaveParaLog(doc)} xmlType={doc.XmlTypeEnum} modelo={doc.Modelo} — " +
                    $"{resultado.Descricao}");
            }

            if (resultado.Motivo == MotivoRejeicaoEnum.CStatDesconhecido)
            {
                _log.Warn(
                    $"[CloudDfe.CStatDesconhecido] empresa={doc.CompanyId} docId={doc.Id} " +
                    $"chave={MontarChaveParaLog(doc)} cStat='{resultado.CStatAvaliado}' " +
                    $"xmlType={doc.XmlTypeEnum} modelo={doc.Modelo} — " +
                    $"cStat não mapeado, possível drift do protocolo SEFAZ.");
            }
        }

        private static string MontarChaveParaLog(DocReceived doc)
        {
            if (!string.IsNullOrWhiteSpace(doc.KeyNfe))
                return doc.KeyNfe;

            if (!string.IsNullOrWhiteSpace(doc.IdentificadorNfse))
                return doc.IdentificadorNfse;

            return $"doc_{doc.Id}";
        }
    }
}
