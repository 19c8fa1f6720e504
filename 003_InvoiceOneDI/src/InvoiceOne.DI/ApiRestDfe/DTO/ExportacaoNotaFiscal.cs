/*
 * Describes an export declaration tied to a document, identified by docEntry, docNum, objType and
 * a draft flag, with its registration, bill and dates. It also holds a list of per-line items that
 * point back to the declaration through declaracaoExportacaoId.
 */
using System;
using System.Collections.Generic;

namespace InvoiceOne.DI.ApiRestDfe
{
    public class Exportacao
    {
        public bool isDraft { get; set; }
        public int docEntry { get; set; }
        public int docNum { get; set; }
        public int objType { get; set; }
        public int entidadeId { get; set; }
        public string numeroDeclaracao { get; set; }
        public string numeroRegistro { get; set; }
        public string numeroConhecimento { get; set; }
        public string paisDestino { get; set; }
        public string uFDesctino { get; set; }
        /// <summary>
        /// These DateTime fields are not nullable, so an unset date reads as DateTime.MinValue
        /// rather than null.
        /// </summary>
        public DateTime dataDeclaracao { get; set; }
        public DateTime dataRegistro { get; set; }
        public DateTime dataConhecimento { get; set; }
        public DateTime dataAverbacao { get; set; }
        public string local { get; set; }
        public int naturezaId { get; set; }
        public int tipoConhecimentoId { get; set; }
        public int tipoDocumentoId { get; set; }
        /// <summary>
        /// Not initialized here, so it is null until a caller assigns a list.
        /// </summary>
        public List<ExportacaoItem> exportacaoItens { get; set; }
    }

    /// <summary>
    /// Each item identifies a document line by docEntry, docNum and lineNum, and carries its item
    /// code and name, with line total and exported quantity as decimals.
    /// </summary>
    public class ExportacaoItem
    {
        public int declaracaoExportacaoId { get; set; }
        public int docEntry { get; set; }
        public DateTime docDate { get; set; }
        public int docNum { get; set; }
        public int seqCode { get; set; }
        public int serial { get; set; }
        public string seriesStr { get; set; }
        public string subStr { get; set; }
        public int model { get; set; }
        public int objType { get; set; }
        public int lineNum { get; set; }
        public string itemCode { get; set; }
        public string itemName { get; set; }
        public decimal lineTotal { get; set; }
        public decimal qExport { get; set; }
        public string cardCode { get; set; }
        public string cardName { get; set; }
        public string nDraw { get; set; }
        public string nRE { get; set; }
        public string chNFe { get; set; }
    }
}
