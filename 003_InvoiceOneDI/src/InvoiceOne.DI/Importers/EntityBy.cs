/*
 * Defines the lookup table that records which side owns an entity (none, receiver or emitter),
 * keyed by EntityByEnum. The constructor binds the table name and subscribes to the before-load
 * event, and that handler supplies the three seed rows with their Portuguese descriptions.
 */
using System.Collections.Generic;
using Nampula.DI;
using TaxOne.DI.Nfse;

namespace InvoiceOne.DI.Importers
{
    /// <summary>
    /// Tabela para informar a quem pertence a entidade, se o destinatário ou o emitente.
    /// </summary>
    public class EntityBy : TableAdapterDomain<EntityByEnum>
    {
        public struct Definition
        {
            public static readonly string TableName = "EntityBy";
        }

        public EntityBy()
            : base(Definition.TableName)
        {
            OnBeforeLoadValues += EntityBy_OnBeforeLoadValues;
        }

        /// <summary>
        /// Runs before the table's values are loaded. It assigns a new list to InicialValues, so
        /// anything placed in that list earlier is replaced by these three rows.
        /// </summary>
        void EntityBy_OnBeforeLoadValues(object Sender, TableAdapterEventArgs e)
        {
            InicialValues = new List<TableAdapter>
                                    {
                                        new EntityBy {ID=EntityByEnum.none, Description = "Nenhum"},
                                        new EntityBy {ID=EntityByEnum.receiver, Description = "Destinatário"},
                                        new EntityBy {ID=EntityByEnum.emitter, Description = "Emitente"}
                                    };
        }

    }

}
