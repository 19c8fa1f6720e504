/*
 * Thin facade over one NfseApi instance created with the object: each method passes its request
 * straight to the matching NfseApi call and returns the result unchanged.
 */
namespace InvoiceOne.DI.Importers.DFe.NFSe
{
    using InvoiceOne.DI.Importers.DFe.NFSe.Modelo;
    using TaxOne.Dominio.Nfe.NotasFiscaisEletronicas.Sefaz;

    public class ServicoComunicacaoAdn
    {
        private readonly NfseApi _nfseApi = new NfseApi();

        public RetornoDaRequsicaoDfe ConsultaDFe(RequisicaoDfe requisicao)
        {
            return _nfseApi.ConsultaDFe(requisicao);
        }


        public RetornoDoEnvio ManifestoRecusaNfse(RequisicaoDoManifesto requisicao)
        {
            return _nfseApi.ManifestoRecusaNfse(requisicao);
        }


    }
}
