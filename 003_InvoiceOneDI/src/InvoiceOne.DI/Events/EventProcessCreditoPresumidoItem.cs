/*
 * Maps one row of the EventProcessCreditoPresumidoItem table to typed properties through the
 * TableAdapter base class from Nampula.DI. Each private TableAdapterField stands for one column
 * and is built from a name in FieldsName, a caption in FieldsDescription and a type. Each public
 * property converts that field's Value on read and stores the raw value on write. The nested
 * structs hold the table and column strings, so the field initializers and the base constructor
 * use the same spellings.
 */
using Nampula.DI;
using System.Data;

namespace InvoiceOne.DI.Events {
    /// <summary>
    /// Every row carries EventId, BatchId and NItem, the same three columns as the other item
    /// classes in this folder, followed by its own credit columns.
    /// </summary>
    public class EventProcessCreditoPresumidoItem : TableAdapter {
        /// <summary>
        /// Id is the only field given the extra arguments 11, 0 and true, and the only one marked
        /// identity: true. Its property reads it with GetInt64 to match DbType.Int64.
        /// </summary>
        private readonly TableAdapterField m_Id = new TableAdapterField(FieldsName.Id, FieldsDescription.Id, DbType.Int64, 11, 0, true, identity: true);
        /// <summary>
        /// EventId is declared Int32 while BatchId is Int64, and the getters call GetInt32 and
        /// GetInt64 to match. If a DbType here is changed, the matching getter has to change with
        /// it.
        /// </summary>
        private readonly TableAdapterField m_EventId = new TableAdapterField(FieldsName.EventId, FieldsDescription.EventId, DbType.Int32);
        private readonly TableAdapterField m_BatchId = new TableAdapterField(FieldsName.BatchId, FieldsDescription.BatchId, DbType.Int64);
        private readonly TableAdapterField m_NItem = new TableAdapterField(FieldsName.NItem, FieldsDescription.NItem, DbType.Int32);
        /// <summary>
        /// The decimal fields pass only a DbType, with no size or scale as Id has.
        /// </summary>
        private readonly TableAdapterField m_VBCCredPres = new TableAdapterField(FieldsName.VBCCredPres, FieldsDescription.VBCCredPres, DbType.Decimal);
        /// <summary>
        /// CCredPres is the one field built with the number 2 in place of a DbType. Its property
        /// reads it with GetString and takes a string.
        /// </summary>
        private readonly TableAdapterField m_CCredPres = new TableAdapterField(FieldsName.CCredPres, FieldsDescription.CCredPres, 2);
        private readonly TableAdapterField m_PCredPresIBS = new TableAdapterField(FieldsName.PCredPresIBS, FieldsDescription.PCredPresIBS, DbType.Decimal);
        private readonly TableAdapterField m_VCredPresIBS = new TableAdapterField(FieldsName.VCredPresIBS, FieldsDescription.VCredPresIBS, DbType.Decimal);
        private readonly TableAdapterField m_VCredPresCondSusIBS = new TableAdapterField(FieldsName.VCredPresCondSusIBS, FieldsDescription.VCredPresCondSusIBS, DbType.Decimal);
        private readonly TableAdapterField m_PCredPresCBS = new TableAdapterField(FieldsName.PCredPresCBS, FieldsDescription.PCredPresCBS, DbType.Decimal);
        private readonly TableAdapterField m_VCredPresCBS = new TableAdapterField(FieldsName.VCredPresCBS, FieldsDescription.VCredPresCBS, DbType.Decimal);
        private readonly TableAdapterField m_VCredPresCondSusCBS = new TableAdapterField(FieldsName.VCredPresCondSusCBS, FieldsDescription.VCredPresCondSusCBS, DbType.Decimal);
        /// <summary>
        /// C# runs instance field initializers before the base constructor call, so every
        /// TableAdapterField above already exists when TableAdapter receives the table name.
        /// </summary>
        public EventProcessCreditoPresumidoItem() : base(Definition.TableName, false) {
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
        /// Setters assign the value straight to Value with no range check. Getters convert it again
        /// on every read.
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
        public decimal VBCCredPres {
            get {
                return m_VBCCredPres.GetDecimal();
            }
            set {
                m_VBCCredPres.Value = value;
            }
        }
        public string CCredPres {
            get {
                return m_CCredPres.GetString();
            }
            set {
                m_CCredPres.Value = value;
            }
        }
        /// <summary>
        /// PCredPresIBS, VCredPresIBS and VCredPresCondSusIBS mirror PCredPresCBS, VCredPresCBS and
        /// VCredPresCondSusCBS one for one, so a change to one group has a counterpart in the
        /// other.
        /// </summary>
        public decimal PCredPresIBS {
            get {
                return m_PCredPresIBS.GetDecimal();
            }
            set {
                m_PCredPresIBS.Value = value;
            }
        }
        public decimal VCredPresIBS {
            get {
                return m_VCredPresIBS.GetDecimal();
            }
            set {
                m_VCredPresIBS.Value = value;
            }
        }
        public decimal VCredPresCondSusIBS {
            get {
                return m_VCredPresCondSusIBS.GetDecimal();
            }
            set {
                m_VCredPresCondSusIBS.Value = value;
            }
        }
        public decimal PCredPresCBS {
            get {
                return m_PCredPresCBS.GetDecimal();
            }
            set {
                m_PCredPresCBS.Value = value;
            }
        }
        public decimal VCredPresCBS {
            get {
                return m_VCredPresCBS.GetDecimal();
            }
            set {
                m_VCredPresCBS.Value = value;
            }
        }
        public decimal VCredPresCondSusCBS {
            get {
                return m_VCredPresCondSusCBS.GetDecimal();
            }
            set {
                m_VCredPresCondSusCBS.Value = value;
            }
        }
        /// <summary>
        /// TableName is the only value passed to the base constructor besides false, and it fixes
        /// which table this adapter works on.
        /// </summary>
        public struct Definition {
            public static readonly string TableName = "EventProcessCreditoPresumidoItem";
        }
        /// <summary>
        /// Each value here is the name handed to the matching TableAdapterField. Editing one
        /// changes that string only; the C# property name stays the same.
        /// </summary>
        public struct FieldsName {
            public static readonly string Id = "Id";
            public static readonly string EventId = "EventId";
            public static readonly string BatchId = "BatchId";
            public static readonly string NItem = "NItem";
            public static readonly string VBCCredPres = "VBCCredPres";
            public static readonly string CCredPres = "CCredPres";
            public static readonly string PCredPresIBS = "PCredPresIBS";
            public static readonly string VCredPresIBS = "VCredPresIBS";
            public static readonly string VCredPresCondSusIBS = "VCredPresCondSusIBS";
            public static readonly string PCredPresCBS = "PCredPresCBS";
            public static readonly string VCredPresCBS = "VCredPresCBS";
            public static readonly string VCredPresCondSusCBS = "VCredPresCondSusCBS";
        }
        /// <summary>
        /// These Portuguese captions are passed as each field's description. BatchId and CCredPres
        /// simply repeat their field names.
        /// </summary>
        public struct FieldsDescription {
            public static readonly string Id = "Código";
            public static readonly string EventId = "Código Evento";
            public static readonly string BatchId = "BatchId";
            public static readonly string NItem = "Item da NF-e";
            public static readonly string VBCCredPres = "Base de cálculo";
            public static readonly string CCredPres = "cCredPres";
            public static readonly string PCredPresIBS = "% crédito IBS";
            public static readonly string VCredPresIBS = "Valor crédito IBS";
            public static readonly string VCredPresCondSusIBS = "Crédito IBS cond. susp.";
            public static readonly string PCredPresCBS = "% crédito CBS";
            public static readonly string VCredPresCBS = "Valor crédito CBS";
            public static readonly string VCredPresCondSusCBS = "Crédito CBS cond. susp.";
        }
    }
}
