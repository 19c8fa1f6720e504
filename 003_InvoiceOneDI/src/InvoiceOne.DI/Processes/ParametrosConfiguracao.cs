/*
 * Holds one on/off flag per configuration area; nothing here sets the other flags from Tudo.
 */
namespace InvoiceOne.DI.Processes
{
    public class ParametrosConfiguracao
    {
        public bool Tudo { get; set; }
        public bool Logo { get; set; }
        public bool DadosWebClient { get; set; }
        public bool ConfigEmail { get; set; }
        public bool DanfeCustomizada { get; set; }
        public bool DefinicaoDeProvedor { get; set; }
        public bool VerificarLicenciamento { get; set; }
        public bool NotasTecnicas { get; set; }
    }
}
