/*
 * Supplies the fixed lookup rows for the DocReceivedStatusIntegracao domain table, pairing each
 * DocReceivedStatusIntegracaoEnum value with a Portuguese caption. The constructor hooks
 * OnBeforeLoadValues, and the handler fills InicialValues with four rows each time that event is
 * raised.
 */
using Nampula.DI;
using System.Collections.Generic;

namespace InvoiceOne.DI.Importers
{
    public class DocReceivedStatusIntegracao : TableAdapterDomain<DocReceivedStatusIntegracaoEnum>
    {
        #region Construtor

        public DocReceivedStatusIntegracao() : base(Definition.TableName)
        {
            OnBeforeLoadValues += DocReceivedStatusIntegracao_OnBeforeLoadValues;
        }

        /// <summary>
        /// The list is rebuilt on every raise rather than cached. Each row is a new instance whose
        /// own constructor also subscribes this handler. The order is none, awaiting confirmation,
        /// confirmed, then error.
        /// </summary>
        void DocReceivedStatusIntegracao_OnBeforeLoadValues(object sender, TableAdapterEventArgs e)
        {
            InicialValues = new List<TableAdapter>()
                            {
                                new DocReceivedStatusIntegracao { ID = DocReceivedStatusIntegracaoEnum.Nenhum, Description = "Nenhum" },
                                new DocReceivedStatusIntegracao { ID = DocReceivedStatusIntegracaoEnum.AguardandoConfirmacaoDaIntegracao, Description = "Aguardando Confirmação" },
                                new DocReceivedStatusIntegracao { ID = DocReceivedStatusIntegracaoEnum.ConfirmadaIntegracao, Description = "Confirmada Integração" },
                                new DocReceivedStatusIntegracao { ID = DocReceivedStatusIntegracaoEnum.ErroAoConfirmarOperacao, Description = "Erro ao Confirmar Integração" },
                            };
        }
        #endregion

        #region Estruturas

        /// <summary>
        /// Estrutura do Documento Básico
        /// </summary>
        public partial struct Definition
        {
            public static readonly string TableName = "DocReceivedStatusIntegracao";
        }

        #endregion
    }
}
