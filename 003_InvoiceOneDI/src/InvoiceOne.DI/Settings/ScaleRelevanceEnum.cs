namespace InvoiceOne.DI.Settings
{
    // Values of the ScaleRelevance table (ScaleRelevance.cs seeds them in this order).
    public enum ScaleRelevanceEnum
    {
        NenhumSelecionado = 0,
        Relevante = 1,
        NaoRelevante = 2
    }
}
