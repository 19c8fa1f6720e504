/*
 * Defines the StatusUploadDfeCloud domain table of upload sync statuses, keyed by
 * StatusUploadDfeCloudEnum. The constructor hooks OnBeforeLoadValues, and the handler replaces
 * InicialValues with four fixed rows: pending, synced, error and an entry covering all statuses.
 */
using Nampula.DI;
using Nampula.DI.B1.Documents;
using System.Collections.Generic;

namespace InvoiceOne.DI.Importers
{
    public class StatusUploadDfeCloud : TableAdapterDomain<StatusUploadDfeCloudEnum>
    {
        public struct Definition
        {
            public static readonly string TableName = "StatusUploadDfeCloud";
        }

        /// <summary>
        /// Labels for the four statuses; the handler types the same text inline, so both places
        /// must change together.
        /// </summary>
        public struct Descriptions
        {
            public const string PendenteDeSincronismo = "Pendente de sincronismo";
            public const string Sincronizado = "Sincronizado com o Invent Apps DF-e";
            public const string Erro = "Erro no sincronismo";
            public const string Todos = "Todos";
        }

        public StatusUploadDfeCloud()
            : base(Definition.TableName)
        {
            OnBeforeLoadValues += StatusUploadDfeCloud_OnBeforeLoadValues;
        }

        void StatusUploadDfeCloud_OnBeforeLoadValues(object sender, TableAdapterEventArgs e)
        {
            // A new list is assigned each time the event is raised, replacing any rows already in
            // InicialValues.
            InicialValues = new List<TableAdapter>() {
                new StatusUploadDfeCloud { ID = StatusUploadDfeCloudEnum.Pendente, Description = "Pendente de sincronismo" },
                new StatusUploadDfeCloud { ID = StatusUploadDfeCloudEnum.Enviado, Description = "Sincronizado com o Invent Apps DF-e" },
                new StatusUploadDfeCloud { ID = StatusUploadDfeCloudEnum.Erro, Description = "Erro no sincronismo" },
                new StatusUploadDfeCloud { ID = StatusUploadDfeCloudEnum.Todos, Description = "Todos" },
            };
        }
    }
}
