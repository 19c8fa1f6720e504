/*
 * These numbers are stored in UtilizacaoProcesso.StatusId and read back through its unchecked
 * cast, so each member's value must stay fixed once rows use it.
 */
namespace TaxOne.DI.Entidades
{
    // Qual processo uma utilização do SAP representa nos documentos fiscais da empresa.
    public enum UtilizacaoProcessoStatusEnum
    {
        Usage_Complementar = 1,
        Usage_Transferencia = 2,
        Usage_RessarcimentoIcmsSt = 3,
        Usage_DiferencialIcms = 4,
        /// <summary>
        /// From here on the names drop the underscore after Usage, but the numbering still runs on
        /// without gaps up to 15.
        /// </summary>
        UsageNfeAjuste = 5,
        UsageNfeAjusteSinief = 6,
        UsageNfeAjusteSinief_CIAP = 7,
        UsageNFeAjusteSinief_DIFAL = 8,
        UsageNfeComplementar_Valor = 9,
        UsageNFeComplementar_Quantidade = 10,
        UsageNfeComplemtOutraEscrituracao = 11,
        UsageNFeRemessaTransferenciaMercadoria = 12,
        UsageNFeTransferenciaCreditoAcumulado = 13,
        UsageRegimeEspecial = 14,
        UsageNFeEstornoAvulso = 15
    }
}
