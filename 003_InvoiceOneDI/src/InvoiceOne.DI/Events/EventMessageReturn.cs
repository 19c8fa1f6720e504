/*
 * Describes the EventMessageReturn table as a TableAdapter with three columns (a numeric code, a
 * text message and a status) and supplies a fixed list of event return codes as its initial rows.
 * The default constructor points the base at the table name, turns on InicialValue and hooks
 * MessageReturn_OnBeforeLoadValues, which rebuilds InicialValues each time the base raises
 * OnBeforeLoadValues. Each property reads and writes its backing TableAdapterField, and StatusId
 * is kept in its column as the integer value of ProcessStatusEnum. The second constructor builds a
 * default instance and then copies values from a MessageReturn.
 */
using System.Collections.Generic;
using System.Data;
using InvoiceOne.DI.Processes;
using Nampula.DI;
using TaxOne.Tipos;

namespace InvoiceOne.DI.Events
{
    public class EventMessageReturn : TableAdapter
    {
        #region  Internal Classes

        /// <summary>
        /// Table name passed to the base constructor; changing it points the adapter at a different
        /// table.
        /// </summary>
        public struct Definition
        {
            public static readonly string TableName = "EventMessageReturn";
        }

        /// <summary>
        /// Column names used by the TableAdapterField definitions below; they have to match the
        /// columns of the table.
        /// </summary>
        public struct FieldsName
        {
            public static readonly string Id = "Id";
            public static readonly string Message = "Message";
            public static readonly string StatusId = "StatusId";
        }

        /// <summary>
        /// Captions paired with each column; StatusId reuses its column name as caption.
        /// </summary>
        public struct FieldsDescription
        {
            public static readonly string Id = "Código";
            public static readonly string Message = "Mensagem";
            public static readonly string StatusId = "StatusId";
        }

        #endregion

        /// <summary>
        /// Integer column holding the return code; the seed rows use the codes themselves as Id
        /// values, so a row's Id is its return code.
        /// </summary>
        private readonly TableAdapterField m_Id = new TableAdapterField(FieldsName.Id, FieldsDescription.Id, DbType.Int32, 11, 0, true);
        /// <summary>
        /// Text column of length 300; every seed message has to fit within it.
        /// </summary>
        private readonly TableAdapterField m_Message = new TableAdapterField(FieldsName.Message, FieldsDescription.Message, 300);
        /// <summary>
        /// Integer column that stores ProcessStatusEnum as its numeric value through the StatusId
        /// property.
        /// </summary>
        private readonly TableAdapterField m_StatusId = new TableAdapterField(FieldsName.StatusId, FieldsDescription.StatusId, DbType.Int32);

        #region Construtores

        /// <summary>
        /// Runs the base with the table name, sets InicialValue and subscribes the seed handler;
        /// the seed rows built in that handler call this same constructor, which only subscribes
        /// and does not raise the event, so building them does not recurse.
        /// </summary>
        public EventMessageReturn()
            : base(Definition.TableName, false)
        {
            InicialValue = true;
            OnBeforeLoadValues += MessageReturn_OnBeforeLoadValues;
        }

        /// <summary>
        /// Replaces InicialValues with a new list on every call, so the seed set is exactly the
        /// rows listed below and nothing from an earlier call survives.
        /// </summary>
        private void MessageReturn_OnBeforeLoadValues(object sender, TableAdapterEventArgs e)
        {
            // Codes map to statuses as follows: 128 to Process, 135 and 136 to Authorized, 155 to
            // Canceled, and every other listed code to Rejected; for example, the row with Id 573
            // carries StatusId Rejected. Codes 588 and 594 carry identical message text, so only
            // Id tells them apart. A new code needs one more initializer with Id, Message and
            // StatusId.
            InicialValues = new List<TableAdapter>
            {
                new EventMessageReturn{Id = 128 , Message = "Lote de Evento Processado"                                                                                                      , StatusId = ProcessStatusEnum.Process     },
                new EventMessageReturn{Id = 135, Message = "Evento registrado e vinculado a NF-e"                                                                                            , StatusId = ProcessStatusEnum.Authorized  },
                new EventMessageReturn{Id = 136, Message = "Evento registrado, mas não vinculado a NF-e"                                                                                    , StatusId = ProcessStatusEnum.Authorized  },
                new EventMessageReturn{Id = 155, Message = "Evento homologado fora do prazo"                                                                                                 , StatusId = ProcessStatusEnum.Canceled    },
                new EventMessageReturn{Id = 489, Message = "Rejeição: CNPJ informado inválido (DV ou zeros)"                                                                                , StatusId = ProcessStatusEnum.Rejected    },
                new EventMessageReturn{Id = 490, Message = "Rejeição: CPF informado inválido (DV ou zeros)"                                                                                  , StatusId = ProcessStatusEnum.Rejected    },
                new EventMessageReturn{Id = 491, Message = "Rejeição: O tpEvento informado inválido"                                                                                        , StatusId = ProcessStatusEnum.Rejected    },
                new EventMessageReturn{Id = 492, Message = "Rejeição: O verEvento informado inválido"                                                                                        , StatusId = ProcessStatusEnum.Rejected    },
                new EventMessageReturn{Id = 493, Message = "Rejeição: Evento não atende o Schema XML específico"                                                                             , StatusId = ProcessStatusEnum.Rejected    },
                new EventMessageReturn{Id = 494, Message = "Rejeição: Chave de Acesso inexistente"                                                                                           , StatusId = ProcessStatusEnum.Rejected    },
                new EventMessageReturn{Id = 501, Message = "Rejeição: NF-e autorizada há mais de 30 dias (720 horas)"                                                                        , StatusId = ProcessStatusEnum.Rejected    },
                new EventMessageReturn{Id = 572, Message = "Rejeição: Erro Atributo ID do evento não corresponde a concatenação dos campos (“ID”+ tpEvento + chNFe + nSeqEvento)"               , StatusId = ProcessStatusEnum.Rejected    },
                new EventMessageReturn{Id = 573, Message = "Rejeição: Duplicidade de Evento"                                                                                                , StatusId = ProcessStatusEnum.Rejected    },
                new EventMessageReturn{Id = 574, Message = "Rejeição: O autor do evento diverge do emissor da NF-e"                                                                          , StatusId = ProcessStatusEnum.Rejected    },
                new EventMessageReturn{Id = 575, Message = "Rejeição: O autor do evento diverge do destinatário da NF-e"                                                                     , StatusId = ProcessStatusEnum.Rejected    },
                new EventMessageReturn{Id = 576, Message = "Rejeição: O autor do evento não é um órgão autorizado a gerar o evento"                                                          , StatusId = ProcessStatusEnum.Rejected    },
                new EventMessageReturn{Id = 577, Message = "Rejeição: A data do evento não pode ser menor que a data de emissão da NF-e"                                                     , StatusId = ProcessStatusEnum.Rejected    },
                new EventMessageReturn{Id = 578, Message = "Rejeição: A data do evento não pode ser maior que a data do processamento"                                                       , StatusId = ProcessStatusEnum.Rejected    },
                new EventMessageReturn{Id = 579, Message = "Rejeição: A data do evento não pode ser menor que a data de autorização para NF-e não emitida em contingência"                     , StatusId = ProcessStatusEnum.Rejected    },
                new EventMessageReturn{Id = 580, Message = "Rejeição: O evento exige uma NF-e autorizada"                                                                                    , StatusId = ProcessStatusEnum.Rejected    },
                new EventMessageReturn{Id = 587, Message = "Rejeição: Usar somente o namespace padrão da NF-e"                                                                               , StatusId = ProcessStatusEnum.Rejected    },
                new EventMessageReturn{Id = 588, Message = "Rejeição: Não é permitida a presença de caracteres de edição no início/fim da mensagem ou entre as tags da mensagem"             , StatusId = ProcessStatusEnum.Rejected    },
                new EventMessageReturn{Id = 594, Message = "Rejeição: Não é permitida a presença de caracteres de edição no início/fim da mensagem ou entre as tags da mensagem"             , StatusId = ProcessStatusEnum.Rejected    }
            };
        }

        /// <summary>
        /// Calls the default constructor first so the seed handler is attached, then fills the
        /// columns from pMessageReturn through the base CopyBy.
        /// </summary>
        public EventMessageReturn(MessageReturn pMessageReturn)
            : this()
        {
            CopyBy(pMessageReturn);
        }
        #endregion

        #region Propriedades

        /// <summary>
        /// Return code stored in the Id column, read back through GetInt32.
        /// </summary>
        public int Id
        {
            get => m_Id.GetInt32();
            set => m_Id.Value = value;
        }
        public string Message
        {
            get => m_Message.GetString();
            set => m_Message.Value = value;
        }
        /// <summary>
        /// The setter writes the enum's integer via To&lt;int&gt; and the getter casts the stored
        /// integer back, so an integer with no matching enum member still comes back as an
        /// undefined ProcessStatusEnum value instead of failing.
        /// </summary>
        public ProcessStatusEnum StatusId
        {
            get => (ProcessStatusEnum)m_StatusId.GetInt32();
            set => m_StatusId.Value = value.To<int>();
        }
        #endregion
    }
}
