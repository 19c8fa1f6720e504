/*
 * Input for one import; ControleDeImportacaoExel reads only Entidade, whose ID filters and stamps
 * settings, and Diretorio, the workbook path.
 */
using InvoiceOne.DI.Settings;

namespace InvoiceOne.UI.Settings.Excel
{
    public class DadosDeImportacao
    {
        public TaxOne.DI.Entidades.Entidade Entidade { get; set; }
        public string Diretorio { get; set; }
        public string[] Diretorios { get; set; }
        public string[] Ufs { get; set; }
    }
}
