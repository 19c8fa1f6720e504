/*
 * Holds one invoice query result, with numeric and date fields typed rather than kept as text, and
 * the history entries attached to it.
 */
using System;
using System.Collections.Generic;

namespace InvoiceOne.DI.ApiRestDfe
{
    public class NotaFiscalConsultaRetorno
    {
        /// <summary>
        /// Starts the history list empty, so a new instance can be appended to without a null
        /// check. The public setter can still replace the list with null.
        /// </summary>
        public NotaFiscalConsultaRetorno()
        {
            NotaFiscalConsultaRetornoHistorico = new List<NotaFiscalConsultaRetornoHistorico>();
        }

        public long BatchId { get; set; }
        /// <summary>
        /// DocTotal and NfeValue are kept as separate decimals.
        /// </summary>
        public decimal DocTotal { get; set; }
        public decimal NfeValue { get; set; }
        public int ExigeImpressao { get; set; }
        public int StatusId { get; set; }
        public int CompanyId { get; set; }
        public string NomeFantasia { get; set; }
        public string CNPJ { get; set; }
        public string CPF { get; set; }
        public int DocType { get; set; }
        public string KeyNfe { get; set; }
        public DateTime CreateDate { get; set; }
        public int DocEntry { get; set; }
        public int DocNum { get; set; }
        public int Serial { get; set; }
        public string Serie { get; set; }
        public DateTime DocDate { get; set; }
        public string CardCode { get; set; }
        public string CardName { get; set; }
        public string CANCELED { get; set; }
        public string DocStatus { get; set; }
        public string CnpjParceiro { get; set; }
        public string CpfParceiro { get; set; }
        public string BPLId { get; set; }
        public string BPLName { get; set; }
        public List<NotaFiscalConsultaRetornoHistorico> NotaFiscalConsultaRetornoHistorico { get; set; }
    }
}
