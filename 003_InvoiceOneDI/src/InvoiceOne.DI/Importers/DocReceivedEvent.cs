/*
 * Defines the lookup table of events that can be recorded against a received document, keyed by
 * DocReceivedEventEnum and stored under Definition.TableName. The constructor subscribes to
 * OnBeforeLoadValues, and the handler answers by replacing InicialValues with fifteen seed rows,
 * each pairing an enum member with its Portuguese label. The entries cover the recipient's
 * responses to the operation, two Sefaz download modes, CT-e disagreement and its cancellation,
 * and several credit, loss and asset events.
 */
using Nampula.DI;
using System.Collections.Generic;

namespace InvoiceOne.DI.Importers
{
    public class DocReceivedEvent : TableAdapterDomain<DocReceivedEventEnum>
    {
        #region Construtor

        public DocReceivedEvent() : base(Definition.TableName)
        {
            // Each instance subscribes, including the seed rows the handler creates, since each
            // new DocReceivedEvent runs this constructor.
            OnBeforeLoadValues += DocReceivedEvent_OnBeforeLoadValues;
        }

        void DocReceivedEvent_OnBeforeLoadValues(object sender, TableAdapterEventArgs e)
        {
            // A new list is built each time the event fires, so the seed set is exactly this list;
            // adding a member to DocReceivedEventEnum gives it no row until an entry is added
            // here. The two download entries differ only in lookup key: the NSU code or the
            // document key.
            InicialValues = new List<TableAdapter>()
                            {
                                new DocReceivedEvent { ID = DocReceivedEventEnum.CienciaDaOperacao, Description = "Ciência da Operação" },
                                new DocReceivedEvent { ID = DocReceivedEventEnum.ConfirmacaoDaOperacao, Description = "Confirmação da Operação" },
                                new DocReceivedEvent { ID = DocReceivedEventEnum.DesconhecimentoDaOperacao, Description = "Desconhecimento da Operação" },
                                new DocReceivedEvent { ID = DocReceivedEventEnum.OperacaoNaoRealizada, Description = "Operação não Realizada" },
                                new DocReceivedEvent { ID = DocReceivedEventEnum.DowloadNsu, Description = "Download Sefaz (Pelo Código NSU)" },
                                new DocReceivedEvent { ID = DocReceivedEventEnum.DowloadChNfe, Description = "Download Sefaz (Pela Chave do Documento)" },
                                new DocReceivedEvent { ID = DocReceivedEventEnum.DesacordoDoCte, Description = "Desacordo do CT-e" },
                                new DocReceivedEvent { ID = DocReceivedEventEnum.RejeicaoTomador, Description = "Rejeição do Tomador" },
                                new DocReceivedEvent { ID = DocReceivedEventEnum.ApropriacaoCreditoPresumido, Description = "Solicitação de Apropriação de Crédito Presumido" },
                                new DocReceivedEvent { ID = DocReceivedEventEnum.ApropriacaoCreditoBensServicos, Description = "Solicitação de Apropriação de Crédito para Bens e Serviços" },
                                new DocReceivedEvent { ID = DocReceivedEventEnum.PerecimentoPerdaTransporteAdquirente, Description = "Perecimento, Perda, Roubo ou Furto no Transporte (Adquirente)" },
                                new DocReceivedEvent { ID = DocReceivedEventEnum.CancelamentoDoDesacordoDoCte, Description = "Cancelamento do Desacordo do CT-e" },
                                new DocReceivedEvent { ID = DocReceivedEventEnum.AceiteDebitoNotaCredito, Description = "Aceite de Débito na Apuração por Emissão de Nota de Crédito" },
                                new DocReceivedEvent { ID = DocReceivedEventEnum.ImobilizacaoDeItem, Description = "Imobilização de Item" },
                                new DocReceivedEvent { ID = DocReceivedEventEnum.ApropriacaoCreditoCombustivel, Description = "Solicitação de Apropriação de Crédito de Combustível" },

                            };
        }
        #endregion

        #region Estruturas

        /// <summary>
        /// Estrutura do Documento Básico
        /// </summary>
        public partial struct Definition
        {
            /// <summary>
            /// TableName is passed to the base constructor, which ties each instance to this table
            /// name.
            /// </summary>
            public static readonly string TableName = "DocReceivedEvent";
        }

        #endregion
    }
}
