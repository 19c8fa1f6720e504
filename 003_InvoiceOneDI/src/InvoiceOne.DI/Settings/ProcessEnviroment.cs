/*
 * Defines a lookup table of process environments keyed by ProcessEnviromentEnum, which the handler
 * below gives three starting rows before the base type loads its values.
 */
using System.Collections.Generic;
using Nampula.DI;

namespace InvoiceOne.DI.Settings
{
    public class ProcessEnviroment : TableAdapterDomain<ProcessEnviromentEnum>
    {
        public struct Definition
        {
            public static readonly string TableName = "ProcessEnviroment";
        }

        public ProcessEnviroment() : base(Definition.TableName)
        {
            OnBeforeLoadValues += ProcessEnviroment_OnBeforeLoadValues;
        }

        /// <summary>
        /// Fills InicialValues just before values are loaded, with one row each for None,
        /// Production and Ratification and a Portuguese description for each; these are new
        /// instances, not this one.
        /// </summary>
        private void ProcessEnviroment_OnBeforeLoadValues(object Sender, TableAdapterEventArgs e)
        {
            InicialValues = new List<TableAdapter>
            {
                new ProcessEnviroment
                {
                    ID = ProcessEnviromentEnum.None,
                    Description = "Não definido"
                },
                new ProcessEnviroment
                {
                    ID = ProcessEnviromentEnum.Production,
                    Description = "Produção"
                },
                new ProcessEnviroment
                {
                    ID = ProcessEnviromentEnum.Ratification,
                    Description = "Homologação"
                }
            };
        }

        /// <summary>
        /// Copies another instance's values through CopyBy after this() has attached the handler.
        /// </summary>
        public ProcessEnviroment(ProcessEnviroment pProcessEnviroment) : this()
        {
            CopyBy(pProcessEnviroment);
        }
    }
}
