/*
 * Holds seven decimal settings as public read-write properties, with no logic, defaults or
 * validation of its own.
 */
namespace InvoiceOne.DI.Processes.RegrasDeTributo
{

    public class ConfiguracaoDeAliquota
    {
        /// <summary>
        /// No range is enforced on any property; an unset value stays at decimal zero.
        /// </summary>
        public decimal AliquotaPadraoIS { get; set; }
        public decimal AliquotaPadraoIbs { get; set; }
        public decimal AliquotaPadraoCbs { get; set; }
        public decimal AliquotaIBSUF { get; set; }
        public decimal AliquotaIBSMun { get; set; }
        public decimal PercentualDiferimento { get; set; }
        public decimal PercentualCredPresumido { get; set; }

    }
}
