/*
 * Domain table FilaDeAutorizacaoNfe keyed by FilaDeAutorizacaoNfeEnum. On load it is seeded with
 * eleven queue rows, Fila00 through Fila10, each described as "Fila" followed by the same two
 * digits. The copy constructor rebuilds an instance from another one.
 */
using Nampula.DI;

namespace InvoiceOne.DI.Settings
{
    public class FilaDeAutorizacaoNfe : TableAdapterDomain<FilaDeAutorizacaoNfeEnum>
    {
        public struct Definition
        {
            public readonly static string TableName = "FilaDeAutorizacaoNfe";
        }
        public FilaDeAutorizacaoNfe() : base(FilaDeAutorizacaoNfe.Definition.TableName)
        {
            OnBeforeLoadValues += ProcessEnviroment_OnBeforeLoadValues;
        }
        /// <summary>
        /// Appends to the InicialValues list already held by the base class rather than replacing
        /// it. The eleven rows go in ascending queue order.
        /// </summary>
        private void ProcessEnviroment_OnBeforeLoadValues(object sender, TableAdapterEventArgs e)
        {
            InicialValues.Add(new FilaDeAutorizacaoNfe() { ID = FilaDeAutorizacaoNfeEnum.Fila00, Description = "Fila 00" });
            InicialValues.Add(new FilaDeAutorizacaoNfe() { ID = FilaDeAutorizacaoNfeEnum.Fila01, Description = "Fila 01" });
            InicialValues.Add(new FilaDeAutorizacaoNfe() { ID = FilaDeAutorizacaoNfeEnum.Fila02, Description = "Fila 02" });
            InicialValues.Add(new FilaDeAutorizacaoNfe() { ID = FilaDeAutorizacaoNfeEnum.Fila03, Description = "Fila 03" });
            InicialValues.Add(new FilaDeAutorizacaoNfe() { ID = FilaDeAutorizacaoNfeEnum.Fila04, Description = "Fila 04" });
            InicialValues.Add(new FilaDeAutorizacaoNfe() { ID = FilaDeAutorizacaoNfeEnum.Fila05, Description = "Fila 05" });
            InicialValues.Add(new FilaDeAutorizacaoNfe() { ID = FilaDeAutorizacaoNfeEnum.Fila06, Description = "Fila 06" });
            InicialValues.Add(new FilaDeAutorizacaoNfe() { ID = FilaDeAutorizacaoNfeEnum.Fila07, Description = "Fila 07" });
            InicialValues.Add(new FilaDeAutorizacaoNfe() { ID = FilaDeAutorizacaoNfeEnum.Fila08, Description = "Fila 08" });
            InicialValues.Add(new FilaDeAutorizacaoNfe() { ID = FilaDeAutorizacaoNfeEnum.Fila09, Description = "Fila 09" });
            InicialValues.Add(new FilaDeAutorizacaoNfe() { ID = FilaDeAutorizacaoNfeEnum.Fila10, Description = "Fila 10" });
        }
        /// <summary>
        /// Calling this() first attaches the load handler to the copy, and CopyBy then copies the
        /// source's field values.
        /// </summary>
        public FilaDeAutorizacaoNfe(FilaDeAutorizacaoNfe filaDeAutorizacaoNfe) : this()
        {
            CopyBy(filaDeAutorizacaoNfe);
        }
    }
}
