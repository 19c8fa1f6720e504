namespace InvoiceOne.DI.ApiRest
{
    // Environment and XML layout of a REST provider call; their lower-case names go in the URL
    // ("/{ambiente}/...", "?layout=sefaz|oobj").
    public enum EmitirDfeOptionsAmbiente
    {
        Producao = 1,
        Homologacao = 2
    }

    public enum EmitirDfeOptionsLayout
    {
        Sefaz = 0,
        Oobj = 1
    }
}
