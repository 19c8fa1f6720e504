namespace InvoiceOne.DI.Importers
{
    // Valores da tabela MaisDeUmPedidoDeCompraUsar (MaisDeUmPedidoDeCompraUsar.cs os semeia nesta ordem).
    public enum MaisDeUmPedidoDeCompraUsarEnum
    {
        NaoFazerNada = 0,
        UsarOMaisRecente = 1,
        UsarOMaisAntigo = 2
    }
}
