/*
 * Holds one row of an invoice summary: batch, serial, series, total value, key, partner and entity
 * data, and a status stored as an int.
 */
using TaxOne.Tipos;

namespace InvoiceOne.DI.Processes
{
    public class NotaDoResumoItem
    {
        public long Lote { get; set; }

        public string Serial { get; set; }

        public string Serie { get; set; }

        public decimal ValorTotal { get; set; }

        public int StatusItem { get; set; }

        /// <summary>
        /// Reads and writes through StatusItem, so both properties always show the same status, and
        /// an int with no matching enum member still casts without error.
        /// </summary>
        public ProcessStatusEnum StatusEnumItem
        {
            get { return (ProcessStatusEnum)StatusItem; }
            set { StatusItem = value.To<int>(); }
        }

        public string Chave { get; set; }

        public string CodigoParceiro { get; set; }

        public string NomeParceiro { get; set; }

        public string NomeEntidade { get; set; }

        public string CnpjEntidade { get; set; }
    }
}
