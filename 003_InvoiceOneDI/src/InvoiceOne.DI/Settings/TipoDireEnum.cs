namespace InvoiceOne.DI.Settings
{
    // Importer.PossuiDire: whether the import carries a DIRE (Declaração de Importação de Remessa Expressa).
    public enum TipoDireEnum
    {
        Nao = 0,
        Sim = 1
    }
}
