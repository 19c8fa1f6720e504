using System.ComponentModel;

namespace InvoiceOne.DI.Impressao.Impressora
{
    // Prioridade de um trabalho de impressão (ConfiguracaoDeImpressao.Prioridade): a fila imprime primeiro a mais alta.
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
