using InvoiceOne.DI.Importers.Xmls;
using System;

namespace InvoiceOne.DI.Importers.CloudDfe
{
    /// <summary>
    /// Validador padrão de elegibilidade de documento para Cloud Sync.
    ///
    /// ACEITA:
    ///   - NF-e (modelo 55) e NFC-e (modelo 65): NFe completa + eventos
    ///   - CT-e (modelo 57) e CT-e OS (modelo 67): CTe completo + eventos
    ///   - NFS-e (modelo 99): NFSe completa, apenas autorizada
    ///
    /// REJEITA:
    ///   - modelos não suportados;
    ///   - tipos de XML fora da lista do modelo;
    ///   - estado fiscal indeterminado, cStat desconhecido ou não aceito no modelo.
    /// </summary>
    public sealed class ValidadorDeElegibilidadeParaCloudPadrao : IValidadorDeElegibilidadeParaCloud
    {
        private const string MODELO_NFE = "55";
        private const string MODELO_NFCE = "65";
        private const string MODELO_CTE = "57";
        private const string MODELO_CTE_OS = "67";
        private const string MODELO_NFSE = "99";

        public ResultadoElegibilidade Avaliar(DocReceived doc)
        {
            var tipo = ObterTipoDocumento(doc);

            switch (tipo)
            {
                case TipoDocumentoFiscal.NFe:
                    return ValidarRegraDeNfe(doc);

                case TipoDocumentoFiscal.NFSe:
                    return ValidarRegraDeNfse(doc);

                case TipoDocumentoFiscal.CTe:
                    return ValidarRegraDeCte(doc);

                case TipoDocumentoFiscal.Desconhecido:
                default:
                    return ResultadoElegibilidade.Rejeitar(
                        MotivoRejeicaoEnum.ModeloDocumentoNaoSuportado,
                        $"Modelo '{doc.Modelo}' não suportado para sincronização.");
            }
        }

        // ─── NF-e / NFC-e ─────────────────────────────────────────────────────

        /// <summary>
        /// NF-e (Entrada): deve ser completa (Nfe200, Nfe310, Nfe400, NfeDI400) ou evento.
        /// </summary>
        private ResultadoElegibilidade ValidarRegraDeNfe(DocReceived doc)
        {
            if (!XmlTypePermitidoParaNfe(doc.XmlTypeEnum))
            {
                return ResultadoElegibilidade.Rejeitar(
                    MotivoRejeicaoEnum.XmlTypeNaoSuportadoParaModelo,
                    $"Tipo de XML '{doc.XmlTypeEnum}' não permitido para NF-e. Aceitos: NFe (todas versões) ou evento. XML resumido não é aceito.");
            }

            return AvaliarEstadoFiscal(doc, "NF-e", EstadoFiscalAceitoParaNfe);
        }

        // ─── NFS-e ────────────────────────────────────────────────────────────

        /// <summary>
        /// NFS-e (Serviço): deve ser XML completo.
        /// Estado fiscal: aceita apenas Autorizado.
        /// </summary>
        private ResultadoElegibilidade ValidarRegraDeNfse(DocReceived doc)
        {
            if (!XmlTypePermitidoParaNfse(doc.XmlTypeEnum))
            {
                return ResultadoElegibilidade.Rejeitar(
                    MotivoRejeicaoEnum.XmlTypeNaoSuportadoParaModelo,
                    $"Tipo de XML '{doc.XmlTypeEnum}' não permitido para NFS-e. Aceito apenas XML completo.");
            }

            return AvaliarEstadoFiscal(doc, "NFS-e", EstadoFiscalAceitoParaNfse);
        }

        // ─── CT-e ─────────────────────────────────────────────────────────────

        /// <summary>
        /// CT-e (Conhecimento de Transporte): deve ser CTe completo ou evento.
        /// </summary>
        private ResultadoElegibilidade ValidarRegraDeCte(DocReceived doc)
        {
            if (!XmlTypePermitidoParaCte(doc.XmlTypeEnum))
            {
                return ResultadoElegibilidade.Rejeitar(
                    MotivoRejeicaoEnum.XmlTypeNaoSuportadoParaModelo,
                    $"Tipo de XML '{doc.XmlTypeEnum}' não permitido para CT-e. Aceito apenas XML completo ou evento.");
            }

            return AvaliarEstadoFiscal(doc, "CT-e", EstadoFiscalAceitoParaCte);
        }

        // ─── Estado fiscal compartilhado ──────────────────────────────────────

        /// <summary>
        /// Aplica a regra fiscal compartilhada por todas as modalidades:
        /// - cStat fora da tabela do modelo -> CStatDesconhecido;
        /// - SefazId vazio E XML sem TAG fiscal reconhecível -> SemFonteFiscalValida;
        /// - estado não aceito para o modelo -> EstadoFiscalNaoElegivel/Indeterminado.
        /// Deve ser chamado depois da validação do XmlType.
        /// </summary>
        private static ResultadoElegibilidade AvaliarEstadoFiscal(
            DocReceived doc,
            string modeloDescricao,
            Func<EstadoFiscalParaCloud, bool> aceitoNoModelo)
        {
            var resolvido = EstadoFiscalParaCloudMapper.Resolver(doc);

            if (resolvido.Estado == EstadoFiscalParaCloud.CStatDesconhecido)
            {
                var cStat = !string.IsNullOrWhiteSpace(doc.SefazId) ? doc.SefazId : "[via XML]";
                return ResultadoElegibilidade.RejeitarComCStat(
                    MotivoRejeicaoEnum.CStatDesconhecido,
                    $"cStat '{cStat}' não mapeado para {modeloDescricao}. Possível drift de protocolo SEFAZ.",
                    cStat);
            }

            if (resolvido.Estado == EstadoFiscalParaCloud.Indeterminado)
            {
                if (resolvido.SemEvidencia)
                    return ResultadoElegibilidade.Rejeitar(
                        MotivoRejeicaoEnum.SemFonteFiscalValida,
                        $"Documento {modeloDescricao} sem fonte fiscal válida (SefazId ausente e XML " +
                        $"sem TAG fiscal reconhecível). Detalhe: {resolvido.Motivo}");

                return ResultadoElegibilidade.Rejeitar(
                    MotivoRejeicaoEnum.EstadoFiscalIndeterminado,
                    $"Estado fiscal indeterminado para {modeloDescricao}: {resolvido.Motivo}");
            }

            if (!aceitoNoModelo(resolvido.Estado))
            {
                return ResultadoElegibilidade.Rejeitar(
                    MotivoRejeicaoEnum.EstadoFiscalNaoElegivel,
                    $"Estado fiscal '{resolvido.Estado}' não permitido para {modeloDescricao} (fonte={resolvido.Fonte}).");
            }

            // Estado válido sem fonte rastreável é bloqueado por defesa.
            if (resolvido.Fonte == null)
            {
                return ResultadoElegibilidade.Rejeitar(
                    MotivoRejeicaoEnum.SemFonteFiscalValida,
                    $"Decisão fiscal sem origem rastreável para {modeloDescricao} — bloqueio defensivo.");
            }

            return ResultadoElegibilidade.AprovarVia(resolvido.Fonte.Value);
        }

        // ─── Helpers compartilhados ───────────────────────────────────────────

        private static TipoDocumentoFiscal ObterTipoDocumento(DocReceived doc)
        {
            var modelo = (doc.Modelo ?? string.Empty).Trim();

            switch (modelo)
            {
                case MODELO_NFE:
                case MODELO_NFCE:
                    return TipoDocumentoFiscal.NFe;

                case MODELO_CTE:
                case MODELO_CTE_OS:
                    return TipoDocumentoFiscal.CTe;

                case MODELO_NFSE:
                    return TipoDocumentoFiscal.NFSe;

                default:
                    return TipoDocumentoFiscal.Desconhecido;
            }
        }

        private static bool EstadoFiscalAceitoParaNfe(EstadoFiscalParaCloud estado)
        {
            // NF-e aceita: Autorizado, Cancelado e Evento.
            return estado == EstadoFiscalParaCloud.Autorizado
                || estado == EstadoFiscalParaCloud.Cancelado
                || estado == EstadoFiscalParaCloud.Evento;
        }

        private static bool EstadoFiscalAceitoParaNfse(EstadoFiscalParaCloud estado)
        {
            // NFS-e aceita APENAS Autorizado
            return estado == EstadoFiscalParaCloud.Autorizado;
        }

        private static bool EstadoFiscalAceitoParaCte(EstadoFiscalParaCloud estado)
        {
            // CT-e aceita: Autorizado, Cancelado ou Evento.
            return estado == EstadoFiscalParaCloud.Autorizado
                || estado == EstadoFiscalParaCloud.Cancelado
                || estado == EstadoFiscalParaCloud.Evento;
        }

        private static bool XmlTypePermitidoParaNfe(XmlTypeEnum xmlType)
        {
            // Permite: XML completo ou evento.
            return xmlType == XmlTypeEnum.Nfe200
                || xmlType == XmlTypeEnum.Nfe310
                || xmlType == XmlTypeEnum.Nfe400
                || xmlType == XmlTypeEnum.EventNfe
                || xmlType == XmlTypeEnum.NfeDI400;
        }

        private static bool XmlTypePermitidoParaNfse(XmlTypeEnum xmlType)
        {
            // Permite: apenas XML completo.
            return xmlType == XmlTypeEnum.NfSe;
        }

        private static bool XmlTypePermitidoParaCte(XmlTypeEnum xmlType)
        {
            // Permite: XML completo (Cte104, Cte300, Cte400, CT-e OS, simplificado) ou evento.
            return xmlType == XmlTypeEnum.Cte104
                || xmlType == XmlTypeEnum.Cte300
                || xmlType == XmlTypeEnum.CteOs300
                || xmlType == XmlTypeEnum.EventCte
                || xmlType == XmlTypeEnum.Cte400
                || xmlType == XmlTypeEnum.EventCte400
                || xmlType == XmlTypeEnum.CteOs400
                || xmlType == XmlTypeEnum.CteSimp;
        }
    }
}
