#region Usings

#endregion

namespace InvoiceOne.DI.Models
{
    public class NotaFiscalLinhaExportacaoItem
    {

        public string nDraw { get; set; }
        public string nRE { get; set; }
        public string ChaveNfe { get; set; }
        public decimal QuantidadeExportada { get; set; }

        /// <summary>
        /// Indica se o filho das exportações deve ser gerado ou não
        /// </summary>
        public bool DeveInformarExportInd { get; set; }

        /// <summary>
        /// Indica se o filho de exportação deve ser gerado ou não
        /// </summary>
        public bool DeveInformarnDraw { get; set; }
    }
}
