/*
 * Declares another public class with no members; its instances carry no data of their own.
 */
namespace InvoiceOne.DI.Importers.NFSP
{
    public class RetornoDaRequisicaoNfsp
    {
    }
}
