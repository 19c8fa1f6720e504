using InvoiceOne.DI.Importers.Xmls.NFSe;
using InvoiceOne.DI.Importers.Xmls.NFSe.BauruSP;
using InvoiceOne.DI.Importers.Xmls.NFSe.DSFLote;
using InvoiceOne.DI.Importers.Xmls.NFSe.Nacional;

namespace InvoiceOne.DI.Importers
{
    // Leitor de um XML de NFS-e pelo código IBGE do município cujo leiaute ele segue (MunicipioDfeEnum):
    // ABRASF (CompNfse: Bauru, Rio de Janeiro, provedores externos), os eventos nacionais e o leiaute DSF (uma
    // NOTA_FISCAL, ou um lote NOTAS_FISCAIS). null quando não há leitor desse leiaute.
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

        // uma nota que veio num lote é guardada sozinha (uma NOTA_FISCAL)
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
