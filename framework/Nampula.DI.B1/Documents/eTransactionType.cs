namespace Nampula.DI.B1.Documents
{
    // sentido de um documento de marketing: venda (sai da empresa) ou compra (entra)
    public enum eTransactionType
    {
        Sales = 1,
        Purchase = 2,
        Exportation = 3,
        // Outros nomes de venda e compra
        et_Purchase = Purchase,
        et_IncomingInvoice = Purchase,
        Payment = Purchase,
        et_Sales = Sales,
        Receipt = Sales,
    }
}
