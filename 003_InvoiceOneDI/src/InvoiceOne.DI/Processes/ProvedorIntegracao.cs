/*
 * Defines the ProvedorIntegracao domain table, whose rows map ProvedorIntegracaoEnum values to
 * descriptions. The constructor hooks a handler that sets InicialValues to two seed rows before
 * values load. The copy constructor chains to the default one, so the handler is attached before
 * CopyBy runs.
 */
using Nampula.DI;
using System.Collections.Generic;

namespace InvoiceOne.DI.Processes
{
    public class ProvedorIntegracao : TableAdapterDomain<ProvedorIntegracaoEnum>
    {
        public ProvedorIntegracao() : base(Definition.TableName)
        {
            this.OnBeforeLoadValues += ProvedorIntegracao_OnBeforeLoadValues;
        }

        private void ProvedorIntegracao_OnBeforeLoadValues(object Sender, TableAdapterEventArgs e)
        {
            // Each seed row is built with the parameterless constructor, so each one subscribes
            // its own handler as well.
            this.InicialValues = new List<TableAdapter>
            {
                new ProvedorIntegracao()
                {
                    ID = ProvedorIntegracaoEnum.Nenhum,
                    Description = "Nenhum"
                },

                new ProvedorIntegracao()
                {
                    ID = ProvedorIntegracaoEnum.ForUnity,
                    Description = "pribeDex"
                }
            };
        }

        public ProvedorIntegracao(ProvedorIntegracao provedorExterno) : this()
        {
            this.CopyBy(provedorExterno);
        }

        public struct Definition
        {
            public static readonly string TableName = "ProvedorIntegracao";
        }
    }
}
