/*
 * Domain table keyed by ProvedorSefazEnum and stored under the name TipoDeProvedorSefaz, which
 * differs from the class name. On load it is seeded with five provider rows.
 */
using Nampula.DI;

namespace InvoiceOne.DI.Settings
{
    public class ProvedorSefaz : TableAdapterDomain<ProvedorSefazEnum>
    {
        public struct Definition
        {
            public readonly static string TableName = "TipoDeProvedorSefaz";
        }
        public ProvedorSefaz() : base(ProvedorSefaz.Definition.TableName)
        {
            OnBeforeLoadValues += ApiDeUtilizacaoSefaz_OnBeforeLoadValues;
        }
        /// <summary>
        /// Appends the five rows to the existing InicialValues list without clearing it first.
        /// </summary>
        private void ApiDeUtilizacaoSefaz_OnBeforeLoadValues(object Sender, TableAdapterEventArgs e)
        {
            InicialValues.Add(new ProvedorSefaz() { ID = ProvedorSefazEnum.ApiRest, Description = "API Rest" });
            InicialValues.Add(new ProvedorSefaz() { ID = ProvedorSefazEnum.Sefaz, Description = "SEFAZ" });
            InicialValues.Add(new ProvedorSefaz() { ID = ProvedorSefazEnum.ApiRestPersonalizado, Description = "API Rest Personalizado" });
            InicialValues.Add(new ProvedorSefaz() { ID = ProvedorSefazEnum.CloudFiori, Description = "Cloud Fiori" });
            InicialValues.Add(new ProvedorSefaz() { ID = ProvedorSefazEnum.SefazEmMassaSoap, Description = "SEFAZ em Massa (SOAP)" });
        }
        /// <summary>
        /// This() attaches the load handler, and CopyBy then copies the given instance's values.
        /// </summary>
        public ProvedorSefaz(ProvedorSefaz pApiDeUtilizacaoSefaz) : this()
        {
            CopyBy(pApiDeUtilizacaoSefaz);
        }
    }
}
