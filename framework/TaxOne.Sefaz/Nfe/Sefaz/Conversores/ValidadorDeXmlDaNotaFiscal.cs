/*
 * Validates an NF-e batch by passing it, with the fixed enviNFe 4.00 schema file name, to the
 * injected schema validator.
 */
using System.Xml;
using TaxOne.Sefaz;

namespace TaxOne.Nfe.Sefaz.Conversores
{
    public interface IValidadorDeXmlDaNotaFiscal
    {
        void Validar(XmlDocument enviNFe);
    }

    // Validação do lote de NF-e (enviNFe 4.00) pelo seu schema.
    public class ValidadorDeXmlDaNotaFiscal : IValidadorDeXmlDaNotaFiscal
    {
        private readonly IValidadorDeSchema _validadorDeSchema;

        public ValidadorDeXmlDaNotaFiscal(IValidadorDeSchema validadorDeSchema)
        {
            _validadorDeSchema = validadorDeSchema;
        }

        public void Validar(XmlDocument enviNFe)
        {
            // What happens on invalid input is up to IValidadorDeSchema, because nothing is caught
            // here.
            _validadorDeSchema.Validar(enviNFe, "enviNFe_v4.00.xsd");
        }
    }
}
