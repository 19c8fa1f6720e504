/*
 * Defines the status domain for transfer documents and helpers that sort statuses into two groups.
 * TransferenciaDocStatus builds its six initial rows, one per TransferenciaDocStatusEnum value
 * with a Portuguese description, just before values are loaded. DocStatusService offers predicates
 * that say whether a status belongs to the transfer phase or the order phase, and arrays holding
 * the numeric ids of each group. Nenhum passes both predicates but appears in neither id array.
 */
using System;
using TaxOne.Tipos;
using Nampula.DI;
using Nampula.DI.B1;
using System.Collections.Generic;

namespace InvoiceOne.DI.Transferencia.Modelo
{
    public class TransferenciaDocStatus : TableAdapterDomain<TransferenciaDocStatusEnum>
    {
        public struct Definition
        {
            public static readonly String TableName = "TransferenciaDocStatus";
        }

        public TransferenciaDocStatus()
            : base(TransferenciaDocStatus.Definition.TableName)
        {
            this.OnBeforeLoadValues += new TableAdapterEventHandler(TransferenciaDocStatus_OnBeforeLoadValues);
        }

        /// <summary>
        /// The seed list is rebuilt on every load event. A status added to the enum needs a row
        /// here, or the table will have no description for it.
        /// </summary>
        private void TransferenciaDocStatus_OnBeforeLoadValues(object sender, TableAdapterEventArgs e)
        {
            this.InicialValues = new List<TableAdapter>
            {
                new TransferenciaDocStatus { ID = TransferenciaDocStatusEnum.Nenhum, Description = "Não informado" },
                new TransferenciaDocStatus { ID = TransferenciaDocStatusEnum.EmDigitacao, Description = "Em Digitação" },
                new TransferenciaDocStatus { ID = TransferenciaDocStatusEnum.EmAnalise, Description = "Em Análise" },
                new TransferenciaDocStatus { ID = TransferenciaDocStatusEnum.PedidoGerado, Description = "Pedido Gerado" },
                new TransferenciaDocStatus { ID = TransferenciaDocStatusEnum.Erro, Description = "Erro Interno" },
                new TransferenciaDocStatus { ID = TransferenciaDocStatusEnum.ErroCancelamento, Description = "Erro Interno (Cancelamento)" }
            };
        }
    }

    public static class DocStatusService
    {
        /// <summary>
        /// True for Nenhum, EmDigitacao, EmAnalise and Erro. It is false for PedidoGerado and
        /// ErroCancelamento.
        /// </summary>
        public static bool StatusDaTransferencia(this TransferenciaDocStatusEnum statusEnum)
        {
            return statusEnum == TransferenciaDocStatusEnum.Nenhum || statusEnum == TransferenciaDocStatusEnum.EmDigitacao
                || statusEnum == TransferenciaDocStatusEnum.EmAnalise || statusEnum == TransferenciaDocStatusEnum.Erro;
        }

        /// <summary>
        /// True for Nenhum, PedidoGerado and ErroCancelamento. Nenhum makes both predicates true,
        /// so the two groups overlap on it.
        /// </summary>
        public static bool StatusDoPedido(this TransferenciaDocStatusEnum statusEnum)
        {
            return statusEnum == TransferenciaDocStatusEnum.Nenhum || statusEnum == TransferenciaDocStatusEnum.PedidoGerado
                || statusEnum == TransferenciaDocStatusEnum.ErroCancelamento;
        }

        /// <summary>
        /// The receiver is ignored, so any enum value returns the same three ids. Nenhum is left
        /// out even though StatusDaTransferencia accepts it.
        /// </summary>
        public static int[] IdStatusDaTransferencia(this TransferenciaDocStatusEnum statusEnum)
        {
            return new int[] {
                TransferenciaDocStatusEnum.EmDigitacao.To<int>(),
                TransferenciaDocStatusEnum.EmAnalise.To<int>(),
                TransferenciaDocStatusEnum.Erro.To<int>()
            };
        }

        /// <summary>
        /// The receiver is ignored here too, and the array holds only PedidoGerado and
        /// ErroCancelamento, without Nenhum.
        /// </summary>
        public static int[] IdStatusDoPedido(this TransferenciaDocStatusEnum statusEnum)
        {
            return new int[] {
                TransferenciaDocStatusEnum.PedidoGerado.To<int>(),
                TransferenciaDocStatusEnum.ErroCancelamento.To<int>()
            };
        }
    }
}
