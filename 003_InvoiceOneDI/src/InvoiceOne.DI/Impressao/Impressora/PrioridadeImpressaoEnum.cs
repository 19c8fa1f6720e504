using System.ComponentModel;

namespace InvoiceOne.DI.Impressao.Impressora
{
    // Priority of a print job (ConfiguracaoDeImpressao.Prioridade): the queue prints the highest first.
    public enum PrioridadeImpressaoEnum
    {
        [Description("Baixa")]
        Baixa = 0,

        [Description("Normal")]
        Normal = 1,

        [Description("Alta")]
        Alta = 2
    }
}
