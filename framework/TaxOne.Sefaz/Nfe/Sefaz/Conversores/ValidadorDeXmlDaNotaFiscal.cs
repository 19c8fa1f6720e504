using System.Xml;
using TaxOne.Sefaz;

namespace TaxOne.Nfe.Sefaz.Conversores
{
    public interface IValidadorDeXmlDaNotaFiscal
    {
        void Validar(XmlDocument enviNFe);
    }

    // Validation of the lot of NF-e (enviNFe 4.00) against its schema.
    public class ValidadorDeXmlDaNotaFiscal : IValidadorDeXmlDaNotaFiscal
    {
        private readonly IValidadorDeSchema _validadorDeSchema;

        public ValidadorDeXmlDaNotaFiscal(IValidadorDeSchema validadorDeSchema)
        {
            _validadorDeSchema = validadorDeSchema;
        }

        public void Validar(XmlDocument enviNFe)
        {
            _validadorDeSchema.Validar(enviNFe, "enviNFe_v4.00.xsd");
        }
    }
}
