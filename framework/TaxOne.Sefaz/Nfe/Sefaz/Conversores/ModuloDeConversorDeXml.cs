using Ninject.Modules;
using TaxOne.Dominio.Nfe.Impressoes;
using TaxOne.Dominio.Nfe.NotasFiscaisEletronicas.Sefaz;

namespace TaxOne.Nfe.Sefaz.Conversores
{
    // Ninject module of the XML converters of the NF-e (events and disabling).
    public class ModuloDeConversorDeXml : NinjectModule
    {
        public override void Load()
        {
            Bind<IConversoresDeXmlDosEventos>().To<ConversoresDeXmlDosEventos>();
            Bind<IConversoresDeXml>().To<ConversoresDeXml>();
        }
    }
}
