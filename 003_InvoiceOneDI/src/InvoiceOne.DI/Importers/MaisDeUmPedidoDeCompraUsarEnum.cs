namespace InvoiceOne.DI.Importers
{
    // Values of the MaisDeUmPedidoDeCompraUsar table (MaisDeUmPedidoDeCompraUsar.cs seeds them in this order).
    public enum MaisDeUmPedidoDeCompraUsarEnum
    {
        NaoFazerNada = 0,
        UsarOMaisRecente = 1,
        UsarOMaisAntigo = 2
    }
}
