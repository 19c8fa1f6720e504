namespace TaxOne.Dominio.Nfcom.Impressoes
{
    // Leitores do XML da NFCom para a sua impressão, por versão de schema. O serviço de impressão lê o próprio XML
    // (ServicoDeImpressaoNfcom) e ainda não pede nada a ele.
    public interface IConversoresDeXmlDaNfcom
    {
    }
}
