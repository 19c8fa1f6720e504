using System.Xml;
using Ninject.Modules;
using TaxOne.Sefaz;

namespace TaxOne.Cte.Sefaz
{
    // Módulo Ninject do CT-e: quem o chama liga o validador, a comunicação e os serviços de impressão
    // por conta própria (uma segunda ligação da mesma interface daria conflito), então ele não tem nada seu a ligar.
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

    // Validação das mensagens do CT-e pelos seus schemas.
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
