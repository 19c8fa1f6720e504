/*
 * Defines the print status values as a table-backed domain keyed by StatusImpressaoEnum, whose
 * five seed rows are supplied just before values load.
 */
using Nampula.DI;
using System.Collections.Generic;

namespace InvoiceOne.DI.Processes
{
    public class ImpressaoStatus : TableAdapterDomain<StatusImpressaoEnum>
    {
        public ImpressaoStatus() : base(Definition.TableName)
        {
            // Subscribing in the constructor gives every instance, including copies, the seed list
            // before its values load.
            OnBeforeLoadValues += ProcessStatus_OnBeforeLoadValues;
        }

        private void ProcessStatus_OnBeforeLoadValues(object sender, TableAdapterEventArgs e)
        {
            // Each load event builds a fresh list, so the seed rows are not shared between loads;
            // None holds the row for a status not yet given.
            InicialValues = new List<TableAdapter>
            {
                new ImpressaoStatus
                {
                    ID = StatusImpressaoEnum.None,
                    Description = "Não informado"
                },
                new ImpressaoStatus
                {
                    ID = StatusImpressaoEnum.AguardandoImpressao,
                    Description = "Aguardando Impressão"
                },
                new ImpressaoStatus
                {
                    ID = StatusImpressaoEnum.NaFilaParaImpressao,
                    Description = "Na fila para impressão"
                },
                new ImpressaoStatus
                {
                    ID = StatusImpressaoEnum.Impresso,
                    Description = "Impressão Realizada"
                },
                new ImpressaoStatus
                {
                    ID = StatusImpressaoEnum.ErroImpressao,
                    Description = "Erro ao imprimir"
                }         
            };

        }

        /// <summary>
        /// Chaining to this() sets the table name and load handler before CopyBy copies the given
        /// instance's values.
        /// </summary>
        public ImpressaoStatus(ImpressaoStatus pProcessStatus) : this()
        {
            CopyBy(pProcessStatus);
        }

        public struct Definition
        {
            public static readonly string TableName = "StatusDeImpressaoDaNfe";
        }
       
    }
}
