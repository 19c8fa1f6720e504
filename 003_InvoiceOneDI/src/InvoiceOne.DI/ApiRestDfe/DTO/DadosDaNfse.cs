/*
 * Holds one service-invoice row as a flat set of properties. Every value, including dates, amounts
 * and ids, is a string, except ExigeImpressao, a nullable bool that stays null when unset.
 */
namespace InvoiceOne.DI.ApiRestDfe
{
    public class DadosDaNfse
    {
        public string BatchId { get; set; }
        public bool? ExigeImpressao { get; set; }
        /// <summary>
        /// The value is text, so any numeric parsing or formatting is left to the code that reads
        /// it.
        /// </summary>
        public string ValorNfse { get; set; }
        public string StatusId { get; set; }
        public string CompanyId { get; set; }
        public string NomeFantasia { get; set; }
        public string CNPJ { get; set; }
        public string DocType { get; set; }
        public string KeyNfse { get; set; }
        public string CreateDate { get; set; }
        public string NumeroRps { get; set; }
        public string Serie { get; set; }
        public string DocNum { get; set; }
        public string DocEntry { get; set; }
        public string Serial { get; set; }
        public string DocDate { get; set; }
        public string CardCode { get; set; }
        public string CardName { get; set; }
        public string CardFName { get; set; }
        public string CANCELED { get; set; }
        public string DocStatus { get; set; }
    }
}
