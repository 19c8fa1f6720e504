using System.Xml;
using Ninject.Modules;
using TaxOne.Sefaz;

namespace TaxOne.Cte.Sefaz
{
    // Ninject module of the CT-e: its callers bind the validator, the communication and the printing services
    // themselves (a second binding of the same interface would clash), so it has nothing of its own to bind.
    public class ModuloDeConversorDeXml : NinjectModule
    {
        public override void Load()
        {
        }
    }

    public interface IValidadorDeXmlDoCte
    {
        void Validar(XmlDocument xml, string arquivoXsd);
    }

    // Validation of the CT-e messages against their schemas.
    public class ValidadorDeXmlDoCte : IValidadorDeXmlDoCte
    {
        private readonly IValidadorDeSchema _validadorDeSchema;

        public ValidadorDeXmlDoCte(IValidadorDeSchema validadorDeSchema)
        {
            _validadorDeSchema = validadorDeSchema;
        }

        public void Validar(XmlDocument xml, string arquivoXsd)
        {
            _validadorDeSchema.Validar(xml, arquivoXsd);
        }
    }
}
