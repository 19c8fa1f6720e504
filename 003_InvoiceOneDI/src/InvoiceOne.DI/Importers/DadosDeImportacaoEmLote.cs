/*
 * Holds the settings for a batch import as plain mutable properties, with no checks and no storage
 * of its own; apart from the list, each value keeps its type default (null, 0, false,
 * DateTime.MinValue) until a caller sets it.
 */
using SAPbobsCOM;
using System;
using System.Collections.Generic;

namespace InvoiceOne.DI.Importers
{
    public class DadosDeImportacaoEmLote
    {
        public DadosDeImportacaoEmLote()
        {
            // Starts as an empty list so callers can add user fields without a null check, though
            // the setter can still replace it.
            CamposDeUsuario = new List<ReceiptSettingUserField>();
        }
        public int? UsageId { get; set; }
        public string WhsCode { get; set; }
        public string OcrCode { get; set; }
        public string OcrCode2 { get; set; }
        public string OcrCode3 { get; set; }
        public string OcrCode4 { get; set; }
        public string OcrCode5 { get; set; }
        public string Observacoes { get; set; }
        public bool InformarDataLancamento { get; set; }
        public int CondicaoDePagamento { get; set; }
        public int SlpCode { get; set; }
        public DateTime DataLancamento { get; set; }
        public DateTime DataVencimento { get; set; }
        public List<ReceiptSettingUserField> CamposDeUsuario { get; set; }

    }
}
