using InvoiceOne.DI.Importers.Xmls.NFSe;
using InvoiceOne.DI.Importers.Xmls.NFSe.BauruSP;
using InvoiceOne.DI.Importers.Xmls.NFSe.DSFLote;
using InvoiceOne.DI.Importers.Xmls.NFSe.Nacional;

namespace InvoiceOne.DI.Importers
{
    // Reader of an NFS-e XML by the IBGE code of the municipality whose layout it follows (MunicipioDfeEnum):
    // ABRASF (CompNfse: Bauru, Rio de Janeiro, external providers), the national events and the DSF layout (one
    // NOTA_FISCAL, or a NOTAS_FISCAIS batch). null when no reader of that layout is at hand.
    public static class XmlNfseFactory
    {
        public static IXmlNfse CreateBy(int ibgeCode)
        {
            switch ((MunicipioDfeEnum)ibgeCode)
            {
                case MunicipioDfeEnum.NfseAbrasf:
                case MunicipioDfeEnum.MunicipioBauruSp:
                case MunicipioDfeEnum.MunicipioRioDeJaneiroRj:
                    return new XmlRioDeBauruSP();
                case MunicipioDfeEnum.EventoNacional:
                    return new EventoNacional();
                case MunicipioDfeEnum.NotaNacional:
                    return new NacionalMapper();
                default:
                    return EhLayoutDsf(ibgeCode) ? new DsfLoteMapper() : null;
            }
        }

        public static IXmlNfseLote CriarPorLote(int ibgeCode)
        {
            return EhLayoutDsf(ibgeCode) ? new DsfLoteNfse() : null;
        }

        // a note that came in a batch is kept by itself (one NOTA_FISCAL)
        public static IXmlNfse ObterNfseEmitidaEmLote(int ibgeCode)
        {
            return EhLayoutDsf(ibgeCode) ? new DsfLoteMapper() : CreateBy(ibgeCode);
        }

        private static bool EhLayoutDsf(int ibgeCode)
        {
            switch ((MunicipioDfeEnum)ibgeCode)
            {
                case MunicipioDfeEnum.MunicipioCampinasSp:
                case MunicipioDfeEnum.MunicipioCampoGrandeMs:
                case MunicipioDfeEnum.MunicipioSaoLuisMa:
                case MunicipioDfeEnum.MunicipioTeresina:
                    return true;
                default:
                    return false;
            }
        }
    }
}
