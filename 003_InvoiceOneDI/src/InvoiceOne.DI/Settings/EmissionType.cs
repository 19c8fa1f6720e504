/*
 * Domain table EmissionType keyed by EmissionTypeEnum. When values load, it is seeded with six
 * rows, the normal emission and five contingency modes, each carrying its Portuguese description.
 */
using Nampula.DI;
using System.Collections.Generic;

namespace InvoiceOne.DI.Settings
{
    public class EmissionType : TableAdapterDomain<EmissionTypeEnum>
    {
        public struct Definition
        {
            public readonly static string TableName = "EmissionType";
        }
        public EmissionType() : base(EmissionType.Definition.TableName)
        {
            OnBeforeLoadValues += EmissionType_OnBeforeLoadValues;
        }
        private void EmissionType_OnBeforeLoadValues(object sender, TableAdapterEventArgs e)
        {
            // Assigns a fresh list instead of adding to the existing one, so each load yields
            // exactly these six rows. Each row is itself an EmissionType whose constructor
            // attaches its own handler.
            InicialValues = new List<TableAdapter>()
            {
                new EmissionType() { ID = EmissionTypeEnum.Normal, Description = "Normal" },
                new EmissionType() { ID = EmissionTypeEnum.ContingenciaFSIA, Description = "Contingência FS-IA, com impressão do DANFE em formulário de segurança"},
                new EmissionType() { ID = EmissionTypeEnum.ContingenciaDPEC, Description = "Contingência EPEC (Evento Prévio de Emissão em Contingência"},
                new EmissionType() { ID = EmissionTypeEnum.ContingenciaFSDA, Description = "Contingência FS-DA, com impressão do DANFE em formulário de segurança"},
                new EmissionType() { ID = EmissionTypeEnum.ContingenciaSVCAN, Description = "Contingência SVC-AN (SEFAZ Virtual de Contingência do AN)"},
                new EmissionType() { ID = EmissionTypeEnum.ContingenciaSVCRS, Description = "Contingência SVC-RS (SEFAZ Virtual de Contingência do RS)"}
            };
        }
    }
}
