using System;
using InvoiceOne.DI.Importers.NfseWeb.ApiInvent.BeloHorizonteMg;
using InvoiceOne.DI.Importers.NfseWeb.ApiInvent.CuritibaPr;
using InvoiceOne.DI.Importers.NfseWeb.Infra;

namespace InvoiceOne.DI.Importers.NfseWeb
{
    // Escolhe o provedor de NFS-e de uma cidade: Curitiba responde os serviços tomados pelo seu próprio web service
    // (síncrono), as outras cidades pela API de NFS-e (ApiRestNfst); Belo Horizonte dá os serviços prestados.
    public class FabricaDeApi
    {
        public IApiRestNfse ObterApi(IntegracaoNfst integracao)
        {
            if (integracao.CodigoIbge == (int)MunicipioDfeEnum.MunicipioCuritibaPr)
            {
                return new ApiCuritibaPr();
            }

            return new ApiRestNfst();
        }

        public ApiBeloHorizonteMg ObterApiNfsp(int codigoIbge)
        {
            if (codigoIbge == (int)MunicipioDfeEnum.MunicipioBeloHorizonteMg)
            {
                return new ApiBeloHorizonteMg();
            }

            throw new NotSupportedException($"Consulta de notas fiscais de serviço prestadas não disponível para o município [{codigoIbge}].");
        }
    }
}
