namespace InvoiceOne.DI.ApiRest
{
    // Ambiente e leiaute XML de uma chamada ao provedor REST; seus nomes em minúsculas vão na URL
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
