using Ninject.Modules;
using TaxOne.Dominio.Nfe.Impressoes;
using TaxOne.Dominio.Nfe.NotasFiscaisEletronicas.Sefaz;

namespace TaxOne.Nfe.Sefaz.Conversores
{
    // Módulo Ninject dos conversores de XML da NF-e (eventos e inutilização).
    public class ModuloDeConversorDeXml : NinjectModule
    {
        public override void Load()
        {
            Bind<IConversoresDeXmlDosEventos>().To<ConversoresDeXmlDosEventos>();
            Bind<IConversoresDeXml>().To<ConversoresDeXml>();
        }
    }
}
