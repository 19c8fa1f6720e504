namespace InvoiceOne.DI.Importers
{
    // Valores da tabela ModeloIntegracaoDfe (ModeloIntegracaoDfe.cs os semeia nesta ordem).
    public enum ModeloIntegracaoDfeEnum
    {
        Nenhum = 0,
        NFe = 1,
        NFCe = 2,
        NFSe = 3,
        CTe = 4,
        CTeOs = 5,
        NFCom = 6
    }
}
