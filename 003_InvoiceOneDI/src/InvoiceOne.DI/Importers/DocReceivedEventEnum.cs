/*
 * Values 0 to 14 are the ids of the seeded rows and are stored on records. A new member belongs at
 * the end with the next number, because moving one would change what saved rows mean.
 */
namespace InvoiceOne.DI.Importers
{
    // Valores da tabela DocReceivedEvent (DocReceivedEvent.cs os semeia nesta ordem).
    public enum DocReceivedEventEnum
    {
        CienciaDaOperacao = 0,
        ConfirmacaoDaOperacao = 1,
        DesconhecimentoDaOperacao = 2,
        OperacaoNaoRealizada = 3,
        DowloadNsu = 4,
        DowloadChNfe = 5,
        DesacordoDoCte = 6,
        RejeicaoTomador = 7,
        ApropriacaoCreditoPresumido = 8,
        ApropriacaoCreditoBensServicos = 9,
        PerecimentoPerdaTransporteAdquirente = 10,
        CancelamentoDoDesacordoDoCte = 11,
        AceiteDebitoNotaCredito = 12,
        ImobilizacaoDeItem = 13,
        ApropriacaoCreditoCombustivel = 14
    }
}
