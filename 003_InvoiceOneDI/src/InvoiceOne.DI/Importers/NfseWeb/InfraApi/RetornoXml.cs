/*
 * Reply wrapper whose only member is an Erro object.
 */
namespace InvoiceOne.DI.Importers.NfseWeb.InfraApi
{
    public class RetornoXml
    {
        public Erro erro { get; set; }
     
    }
}
