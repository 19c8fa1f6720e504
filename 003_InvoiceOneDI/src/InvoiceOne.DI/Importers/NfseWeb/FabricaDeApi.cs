using System;
using InvoiceOne.DI.Importers.NfseWeb.ApiInvent.BeloHorizonteMg;
using InvoiceOne.DI.Importers.NfseWeb.ApiInvent.CuritibaPr;
using InvoiceOne.DI.Importers.NfseWeb.Infra;

namespace InvoiceOne.DI.Importers.NfseWeb
{
    // Picks the NFS-e provider of a city: Curitiba answers the services taken by its own web service
    // (synchronous), the other cities through the NFS-e API (ApiRestNfst); Belo Horizonte gives the services rendered.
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
