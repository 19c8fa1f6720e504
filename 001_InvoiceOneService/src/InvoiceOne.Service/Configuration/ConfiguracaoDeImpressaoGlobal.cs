using InvoiceOne.DI.Impressao.Impressora;

namespace InvoiceOne.Service.Configuration
{
    /// <summary>Printer settings of the DANFE printing service, kept in the configuration file.</summary>
    public class ConfiguracaoDeImpressaoGlobal
    {
        public PerfilDeRecursosEnum PerfilDeRecursosEnum { get; set; }

        public string Impressora { get; set; }

        public bool Agrupar { get; set; }

        public short Copias { get; set; } = 1;

        public bool ImpressoraPdf { get; set; }

        public string CaminhoImpressoraPdf { get; set; }
    }
}
