/*
 * Supplies the three import-document kinds, each with its description, for the domain table named
 * TipoDocumentoImportacaoEnum.
 */
using Nampula.DI;
using System.Collections.Generic;

namespace InvoiceOne.DI.Settings
{
    public class TipoDocumentoImportacao : TableAdapterDomain<TipoDocumentoImportacaoEnum>
    {
        public struct Definition
        {
            /// <summary>
            /// Unlike the class name, the table name ends in Enum, and this string is what the base
            /// constructor receives.
            /// </summary>
            public static readonly string TableName = "TipoDocumentoImportacaoEnum";
        }

        public TipoDocumentoImportacao()
            : base(Definition.TableName)
        {
            OnBeforeLoadValues += TipoDeclaracao_OnBeforeLoadValues;
        }

        private void TipoDeclaracao_OnBeforeLoadValues(object sender, TableAdapterEventArgs e)
        {
            // Replaces InicialValues with a fresh three-item list each time the event is raised;
            // sender and e are not used.
            InicialValues = new List<TableAdapter>()
            {
                new TipoDocumentoImportacao { ID = TipoDocumentoImportacaoEnum.DeclaracaoImportacao, Description = "Declaração de Importação"},
                new TipoDocumentoImportacao { ID = TipoDocumentoImportacaoEnum.DeclaracaoSimplificadaImportacao, Description = "Declaração Simplificada de Importação"},
                new TipoDocumentoImportacao { ID = TipoDocumentoImportacaoEnum.DeclaracaoDeclaracaoUnicaImportacaoDUIMP, Description = "Declaração Única de Importação (DUIMP)"}
            };
        }
    }
}
