namespace TaxOne.Dominio.Nfcom.Impressoes
{
    // Readers of the NFCom XML for its printout, by schema version. The printing service reads the XML itself
    // (ServicoDeImpressaoNfcom) and asks nothing of it yet.
    public interface IConversoresDeXmlDaNfcom
    {
    }
}
