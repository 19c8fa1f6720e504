namespace InvoiceOne.DI.Settings
{
    // Valores da tabela ScaleRelevance (ScaleRelevance.cs os semeia nesta ordem).
    public enum ScaleRelevanceEnum
    {
        NenhumSelecionado = 0,
        Relevante = 1,
        NaoRelevante = 2
    }
}
