namespace InvoiceOne.DI.Settings
{
    // Importer.PossuiDire: se a importação traz uma DIRE (Declaração de Importação de Remessa Expressa).
    public enum TipoDireEnum
    {
        Nao = 0,
        Sim = 1
    }
}
