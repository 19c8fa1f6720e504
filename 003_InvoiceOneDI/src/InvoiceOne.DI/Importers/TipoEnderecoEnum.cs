namespace InvoiceOne.DI.Importers
{
    // Qual endereço do parceiro a configuração de recebimento usa (ReceiptSetting.TipoEnd).
    public enum TipoEnderecoEnum
    {
        Entrega = 0,
        Cobranca = 1
    }
}
