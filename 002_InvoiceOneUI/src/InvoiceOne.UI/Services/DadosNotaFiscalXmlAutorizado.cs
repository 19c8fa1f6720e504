/*
 * Carries one record's header fields as settable auto-properties with no behaviour or validation.
 * Reference-typed members other than TPags start as null.
 */
using System;
using System.Collections.Generic;

namespace InvoiceOne.UI.Services
{
    public sealed class DadosNotaFiscalXmlAutorizado
    {
        public string KeyNfe { get; set; }
        public int Serial { get; set; }
        public DateTime DocDate { get; set; }
        public string CardCode { get; set; }
        public string CardName { get; set; }
        public bool Autorizada { get; set; }
        public string CaminhoXml { get; set; }
        public decimal ValorNF { get; set; }
        public string FinalidadeNF { get; set; }
        public string ModalidadeFrete { get; set; }
        public string CondicaoPagamento { get; set; }
        public string FormaPagamento { get; set; }
        /// <summary>
        /// Starts as an empty list, so callers can add entries without creating one first. A setter
        /// can still replace it with null.
        /// </summary>
        public List<string> TPags { get; set; } = new List<string>();
    }
}
