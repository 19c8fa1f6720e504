/*
 * Domain table keyed by EmissionTypeNfceEnum that lists the NFC-e emission modes: normal plus four
 * contingency modes (EPEC, FS-DA, SVC-AN and off-line NFC-e). Its rows are built by a handler on
 * OnBeforeLoadValues.
 */
using Nampula.DI;
using System.Collections.Generic;

namespace InvoiceOne.DI.Settings
{
    public class EmissionTypeNfce : TableAdapterDomain<EmissionTypeNfceEnum>
    {
        public struct Definition
        {
            public readonly static string TableName = "EmissionTypeNfce";
        }
        public EmissionTypeNfce() : base(EmissionTypeNfce.Definition.TableName)
        {
            OnBeforeLoadValues += EmissionType_OnBeforeLoadValues;
        }
        /// <summary>
        /// Replaces InicialValues with a fresh list, so these five entries are the complete seed
        /// set, in the order listed here.
        /// </summary>
        private void EmissionType_OnBeforeLoadValues(object sender, TableAdapterEventArgs e)
        {
            InicialValues = new List<TableAdapter>()
            {
                new EmissionTypeNfce() { ID = EmissionTypeNfceEnum.Normal, Description = "Normal" },
                new EmissionTypeNfce() { ID = EmissionTypeNfceEnum.ContigenciaEpec, Description = " Contingência EPEC (Evento Prévio da Emissão em Contingência)"},
                new EmissionTypeNfce() { ID = EmissionTypeNfceEnum.ContingenciaFSDA, Description = "Contingência FS-DA, com impressão do DANFE em formulário de segurança"},
                new EmissionTypeNfce() { ID = EmissionTypeNfceEnum.ContingenciaSVCAN, Description = "Contingência SVC-AN (SEFAZ Virtual de Contingência do AN)"},
                new EmissionTypeNfce() { ID = EmissionTypeNfceEnum.ContingenciaOfflineNFCe, Description = "Contingência off-line da NFC-e (as demais opções de contingência são válidas também para a NFC-e)"}

            };
        }
    }
}
