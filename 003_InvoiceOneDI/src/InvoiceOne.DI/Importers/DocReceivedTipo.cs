using Nampula.DI;
using System.Collections.Generic;

namespace InvoiceOne.DI.Importers
{
    public class DocReceivedTipo : TableAdapterDomain<DocReceivedTipoEnum>
    {
        #region Construtor

        public DocReceivedTipo() : base(Definition.TableName)
        {
            OnBeforeLoadValues += DocReceivedTipo_OnBeforeLoadValues;
        }

        /// <summary>
        /// Rows are built with object initializers, so each one runs the constructor and subscribes
        /// its own handler before ID and Description are set.
        /// </summary>
        void DocReceivedTipo_OnBeforeLoadValues(object sender, TableAdapterEventArgs e)
        {
            InicialValues = new List<TableAdapter>()
                            {
                                new DocReceivedTipo { ID = DocReceivedTipoEnum.Todos, Description = "Todos" },
                                new DocReceivedTipo { ID = DocReceivedTipoEnum.Entrada, Description = "Entrada" },
                                new DocReceivedTipo { ID = DocReceivedTipoEnum.Saida, Description = "Saída" },
                            };
        }
        #endregion

        #region Estruturas

        /// <summary>
        /// Estrutura do Documento Básico
        /// </summary>
        public partial struct Definition
        {
            public static readonly string TableName = "DocReceivedTipo";
        }

        #endregion
    }
}
