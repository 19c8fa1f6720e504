/*
 * Defines the lookup entity for event types stored in the EventType table, keyed by EventTypeEnum
 * and carrying a Portuguese description. The table name goes to the base TableAdapterDomain
 * through the constructor. Each instance also hooks OnBeforeLoadValues, so when the base raises
 * that event the handler fills InicialValues with fixed seed rows that pair each listed enum
 * member with its display text.
 */
using System.Collections.Generic;
using Nampula.DI;
using InvoiceOne.DI.Events;

namespace InvoiceOne.DI.Events
{
    public class EventType : TableAdapterDomain<EventTypeEnum>
    {
        #region Campos

        /// <summary>
        /// Nested holder for table-level constants, so the constructor and any code without an
        /// instance share one table name.
        /// </summary>
        public struct Definition
        {
            #region Tabelas

            /// <summary>
            /// Passed to the base constructor, so changing it points this adapter at a different
            /// table.
            /// </summary>
            public static readonly string TableName = "EventType";

            #endregion
        }

        #endregion

        #region Construtor

        /// <summary>
        /// Every instance subscribes its own handler, including the seed rows built inside that
        /// handler, so any EventType can supply the seed list.
        /// </summary>
        public EventType(): base(Definition.TableName)
        {
            OnBeforeLoadValues +=  EventType_OnBeforeLoadValues;
        }

        /// <summary>
        /// Runs each time the base raises OnBeforeLoadValues and assigns a brand-new list to
        /// InicialValues rather than adding to the previous one.
        /// </summary>
        private void EventType_OnBeforeLoadValues(object sender, TableAdapterEventArgs e)
        {
            // Twenty-seven rows, one per enum member listed here, with ID as the key and
            // Description as the text. An EventTypeEnum member left out of this list gets no seed
            // row, and listing the same ID twice would produce two rows with one key.
            InicialValues = new List<TableAdapter>()
            {
                new EventType(){ID = EventTypeEnum.None, Description = "Não Definido"},
                new EventType(){ID = EventTypeEnum.LetterCorrection, Description = "Carta de Correção"},
                new EventType(){ID = EventTypeEnum.Cancel, Description = "Cancelamento"},
                new EventType(){ID = EventTypeEnum.Autorizacao, Description = "Autorização"},
                new EventType(){ID = EventTypeEnum.Inutilizacao, Description = "Inutilização"},
                new EventType(){ID = EventTypeEnum.Epec, Description = "EPEC"},
                new EventType(){ID = EventTypeEnum.ProcessamentoDeLote, Description = "Processamento de Lote"},
                new EventType(){ID = EventTypeEnum.CanhotoDigital, Description = "Canhoto Digital"},
                new EventType(){ID = EventTypeEnum.CancelamentoDoCanhotoDigital, Description = "Cancelamento do Canhoto Digital"},
                new EventType(){ID = EventTypeEnum.PedidoProrrogacao1Prazo, Description = "Pedido de Prorrogação 1º prazo"},
                new EventType(){ID = EventTypeEnum.PedidoProrrogacao2Prazo, Description = "Pedido de Prorrogação 2º prazo"},
                new EventType(){ID = EventTypeEnum.CancelamentoProrrogacao1Prazo, Description = "Cancelamento de Pedido de Prorrogação de 1º prazo"},
                new EventType(){ID = EventTypeEnum.CancelamentoProrrogacao2Prazo, Description = "Cancelamento de Pedido de Prorrogação de 2º prazo"},
                new EventType(){ID = EventTypeEnum.RespostaProrrogacao1Prazo, Description = "Resposta de Pedido de Prorrogação de 1º prazo"},
                new EventType(){ID = EventTypeEnum.RespostaProrrogacao2Prazo, Description = "Resposta de Pedido de Prorrogação de 2º prazo"},
                new EventType(){ID = EventTypeEnum.RespostaCancelProrrogacao1Prazo, Description = "Reposta ao Cancelamento de Pedido de Prorrogação de 1º prazo"},
                new EventType(){ID = EventTypeEnum.RespostaCancelProrrogacao2Prazo, Description = "Reposta ao Cancelamento de Pedido de Prorrogação de 2º prazo"},
                new EventType(){ID = EventTypeEnum.AtorInteressadoNfe, Description = "Ator Interessado NF-e"},
                new EventType(){ID = EventTypeEnum.FailureDelivery, Description = "Insucesso de Entrega"},
                new EventType(){ID = EventTypeEnum.CancelEventFailureDelivery, Description = "Cancelamento de Insucesso de Entrega"},
                new EventType(){ID = EventTypeEnum.Econf, Description = "Conciliação  de pagamento"},
                new EventType(){ID = EventTypeEnum.CancelEventEconf, Description = "Cancelamento da Conciliação de pagamento"},
                new EventType(){ID = EventTypeEnum.PagamentoIntegralCreditoPresumido, Description = "Informação de efetivo pagamento integral para liberar crédito presumido do adquirente"},
                new EventType(){ID = EventTypeEnum.ImportacaoAlcZfmNaoConvertidaIsencao, Description = "Importação em ALC/ZFM não convertida em isenção"},
                new EventType(){ID = EventTypeEnum.PrevisaoEntrega, Description = "Atualização da data de previsão de entrega"},
                new EventType(){ID = EventTypeEnum.CreditoPresumido, Description = "Solicitação de apropriação de crédito presumido"},
                new EventType(){ID = EventTypeEnum.CancelamentoDeEvento, Description = "Cancelamento de Evento"},
            }; 
        }
        #endregion
    }
}
