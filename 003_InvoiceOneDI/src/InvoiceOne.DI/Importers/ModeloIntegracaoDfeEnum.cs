namespace InvoiceOne.DI.Importers
{
    // Values of the ModeloIntegracaoDfe table (ModeloIntegracaoDfe.cs seeds them in this order).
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
