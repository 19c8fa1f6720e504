/*
 * Plain data for one serial or batch entry of a document item. ItemCode and Linha tie it to the
 * item, and it holds dates and a whole-number quantity.
 */
using System;

namespace InvoiceOne.DI.Models
{
    public class NotaFiscalItemSerie
    {
        public int SysSerial { get; set; }
        public string IntrSerial { get; set; }
        public string NumeroLote { get; set; }
        public DateTime DataFabricacao { get; set; }
        public DateTime DataValidade { get; set; }
        public int Linha { get; set; }
        public string ItemCode { get; set; }
        public int Quantidade { get; set; }
        public string NCano { get; set; }
    }
}
