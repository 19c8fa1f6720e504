using InvoiceOne.DI.Impressao.Impressora;

namespace InvoiceOne.Service.Configuration
{
    /// <summary>Impressoras do serviço de impressão da DANFE, guardadas no arquivo de configuração.</summary>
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
