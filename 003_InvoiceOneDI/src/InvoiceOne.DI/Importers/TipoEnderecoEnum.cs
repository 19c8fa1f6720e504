namespace InvoiceOne.DI.Importers
{
    // Which address of the partner the receipt setting uses (ReceiptSetting.TipoEnd).
    public enum TipoEnderecoEnum
    {
        Entrega = 0,
        Cobranca = 1
    }
}
