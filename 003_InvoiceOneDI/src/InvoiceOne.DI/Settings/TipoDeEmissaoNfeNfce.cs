/*
 * Supplies the fixed list of emission types for the TipoDeEmissaoNfeNfce domain table, pairing
 * each enum value with a Portuguese description.
 */
using Nampula.DI;
using System.Collections.Generic;

namespace InvoiceOne.DI.Settings
{
    public class TipoDeEmissaoNfeNfce : TableAdapterDomain<TipoDeEmissaoNfeNfceEnum>
    {
        public struct Definition
        {
            public static readonly string TableName = "TipoDeEmissaoNfeNfce";
        }



        /// <summary>
        /// The handler is only subscribed here, so the list is built each time the base raises
        /// OnBeforeLoadValues for this instance, not once at construction.
        /// </summary>
        public TipoDeEmissaoNfeNfce()
            : base(Definition.TableName)
        {
            OnBeforeLoadValues += EmissionType_OnBeforeLoadValues;
        }

        private void EmissionType_OnBeforeLoadValues(object sender, TableAdapterEventArgs e)
        {
            // Assigns a new six-item list each time, replacing any earlier one instead of adding
            // to it. The items use the parameterless constructor, which only subscribes their own
            // handler and never raises it, so building them does not recurse.
            InicialValues = new System.Collections.Generic.List<TableAdapter>()
            {
                new TipoDeEmissaoNfeNfce { ID = TipoDeEmissaoNfeNfceEnum.Normal, Description = "Normal"},
                new TipoDeEmissaoNfeNfce { ID = TipoDeEmissaoNfeNfceEnum.ContingenciaFSIA, Description = "Contingência FS-IA, com impressão do DANFE em formulário de segurança"},
                new TipoDeEmissaoNfeNfce { ID = TipoDeEmissaoNfeNfceEnum.ContingenciaDPEC, Description = "Contingência EPEC (Evento Prévio de Emissão em Contingência"},
                new TipoDeEmissaoNfeNfce { ID = TipoDeEmissaoNfeNfceEnum.ContingenciaFSDA, Description = "Contingência FS-DA, com impressão do DANFE em formulário de segurança"},
                new TipoDeEmissaoNfeNfce { ID = TipoDeEmissaoNfeNfceEnum.ContingenciaSVCAN, Description = "Contingência SVC-AN (SEFAZ Virtual de Contingência do AN)"},
                new TipoDeEmissaoNfeNfce { ID = TipoDeEmissaoNfeNfceEnum.ContingenciaSVCRS, Description = "Contingência SVC-RS (SEFAZ Virtual de Contingência do RS)"}
            };
        }
    }
}
