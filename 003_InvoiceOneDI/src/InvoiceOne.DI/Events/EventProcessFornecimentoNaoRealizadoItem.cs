/*
 * Maps one EventProcessFornecimentoNaoRealizadoItem row onto typed properties through
 * TableAdapter. Each column is a private TableAdapterField built from a FieldsName entry, a
 * FieldsDescription caption and a type. Each property converts the field's Value on read and
 * stores the raw value on write. The row is tied to EventId, BatchId and NItem and carries two
 * decimal amounts, a quantity and a unit string.
 */
using Nampula.DI;
using System.Data;

namespace InvoiceOne.DI.Events {
    /// <summary>
    /// It has the same column types as EventProcessImportacaoAlcZfmItem. Only the names of the last
    /// two differ: QNaoFornecida and UNaoFornecida against Qtde and Unidade.
    /// </summary>
    public class EventProcessFornecimentoNaoRealizadoItem : TableAdapter {
        /// <summary>
        /// Id alone is marked identity: true and takes the extra arguments 11, 0 and true. Its
        /// getter uses GetInt64 to match DbType.Int64.
        /// </summary>
        private readonly TableAdapterField m_Id = new TableAdapterField(FieldsName.Id, FieldsDescription.Id, DbType.Int64, 11, 0, true, identity: true);
        private readonly TableAdapterField m_EventId = new TableAdapterField(FieldsName.EventId, FieldsDescription.EventId, DbType.Int32);
        private readonly TableAdapterField m_BatchId = new TableAdapterField(FieldsName.BatchId, FieldsDescription.BatchId, DbType.Int64);
        private readonly TableAdapterField m_NItem = new TableAdapterField(FieldsName.NItem, FieldsDescription.NItem, DbType.Int32);
        /// <summary>
        /// VIBS, VCBS and QNaoFornecida are plain Decimal fields with no size or scale given.
        /// </summary>
        private readonly TableAdapterField m_VIBS = new TableAdapterField(FieldsName.VIBS, FieldsDescription.VIBS, DbType.Decimal);
        private readonly TableAdapterField m_VCBS = new TableAdapterField(FieldsName.VCBS, FieldsDescription.VCBS, DbType.Decimal);
        private readonly TableAdapterField m_QNaoFornecida = new TableAdapterField(FieldsName.QNaoFornecida, FieldsDescription.QNaoFornecida, DbType.Decimal);
        /// <summary>
        /// UNaoFornecida is built with the number 6 where the other fields take a DbType. Its
        /// property reads it with GetString.
        /// </summary>
        private readonly TableAdapterField m_UNaoFornecida = new TableAdapterField(FieldsName.UNaoFornecida, FieldsDescription.UNaoFornecida, 6);
        /// <summary>
        /// The TableAdapterField initializers run before this base call, so every field exists once
        /// TableAdapter gets Definition.TableName.
        /// </summary>
        public EventProcessFornecimentoNaoRealizadoItem() : base(Definition.TableName, false) {
        }
        public long Id {
            get {
                return m_Id.GetInt64();
            }
            set {
                m_Id.Value = value;
            }
        }
        /// <summary>
        /// The setters below store the value into Value unchanged, with no check; the getters
        /// convert on each read.
        /// </summary>
        public int EventId {
            get {
                return m_EventId.GetInt32();
            }
            set {
                m_EventId.Value = value;
            }
        }
        public long BatchId {
            get {
                return m_BatchId.GetInt64();
            }
            set {
                m_BatchId.Value = value;
            }
        }
        public int NItem {
            get {
                return m_NItem.GetInt32();
            }
            set {
                m_NItem.Value = value;
            }
        }
        public decimal VIBS {
            get {
                return m_VIBS.GetDecimal();
            }
            set {
                m_VIBS.Value = value;
            }
        }
        public decimal VCBS {
            get {
                return m_VCBS.GetDecimal();
            }
            set {
                m_VCBS.Value = value;
            }
        }
        public decimal QNaoFornecida {
            get {
                return m_QNaoFornecida.GetDecimal();
            }
            set {
                m_QNaoFornecida.Value = value;
            }
        }
        public string UNaoFornecida {
            get {
                return m_UNaoFornecida.GetString();
            }
            set {
                m_UNaoFornecida.Value = value;
            }
        }
        public struct Definition {
            public static readonly string TableName = "EventProcessFornecimentoNaoRealizadoItem";
        }
        /// <summary>
        /// Each string is the name given to the matching TableAdapterField. Editing it renames that
        /// field's name string, not the C# property.
        /// </summary>
        public struct FieldsName {
            public static readonly string Id = "Id";
            public static readonly string EventId = "EventId";
            public static readonly string BatchId = "BatchId";
            public static readonly string NItem = "NItem";
            public static readonly string VIBS = "VIBS";
            public static readonly string VCBS = "VCBS";
            public static readonly string QNaoFornecida = "QNaoFornecida";
            public static readonly string UNaoFornecida = "UNaoFornecida";
        }
        /// <summary>
        /// These are the Portuguese captions passed as field descriptions. BatchId keeps its field
        /// name as its caption.
        /// </summary>
        public struct FieldsDescription {
            public static readonly string Id = "Código";
            public static readonly string EventId = "Código Evento";
            public static readonly string BatchId = "BatchId";
            public static readonly string NItem = "Item da NF-e";
            public static readonly string VIBS = "Valor IBS";
            public static readonly string VCBS = "Valor CBS";
            public static readonly string QNaoFornecida = "Quantidade não fornecida";
            public static readonly string UNaoFornecida = "Unidade";
        }
    }
}
