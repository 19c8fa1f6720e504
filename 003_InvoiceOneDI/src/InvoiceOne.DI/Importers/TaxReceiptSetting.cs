/*
 * Maps one row of the "TaxReceiptSetting" table. For an entity and a direction, the row holds the
 * tax code to use, its rate, whether the tax is withheld and the withholding type. Each property
 * reads and writes the TableAdapterField declared just above it, and the nested structs supply the
 * column names and Portuguese captions those fields are built from. WtTypeEnum is a typed view
 * over the integer WtType column, not a column of its own.
 */
using Nampula.DI;
using Nampula.DI.B1.WithholdingTaxes;
using TaxOne.Tipos;

namespace InvoiceOne.DI.Importers
{
    public class TaxReceiptSetting : TableAdapter
    {
        public TaxReceiptSetting() : base(Definition.TableName) { }
        /// <summary>
        /// Copy constructor. It calls the default constructor to bind the table name, then copies
        /// the values of the given setting.
        /// </summary>
        public TaxReceiptSetting(TaxReceiptSetting pTaxReceiptSetting) : this()
        {
            base.CopyBy(pTaxReceiptSetting);
        }

        private TableAdapterField m_Id = new TableAdapterField(FieldsName.Id, FieldsDescription.Id, System.Data.DbType.Int32, 11, 0, true, true);
        public int Id
        {
            set { m_Id.Value = value; }
            get { return m_Id.GetInt32(); }
        }

        private TableAdapterField m_EntityId = new TableAdapterField(FieldsName.EntityId, FieldsDescription.EntityId, System.Data.DbType.Int32);
        public int EntityId
        {
            set { m_EntityId.Value = value; }
            get { return m_EntityId.GetInt32(); }
        }

        /// <summary>
        /// InOrOut is stored as a plain integer. Its entry/exit meaning comes only from the caption
        /// "Entrada/Saída"; the class puts no limit on the values.
        /// </summary>
        private TableAdapterField m_InOrOut = new TableAdapterField(FieldsName.InOrOut, FieldsDescription.InOrOut, System.Data.DbType.Int32);
        public int InOrOut
        {
            set { m_InOrOut.Value = value; }
            get { return m_InOrOut.GetInt32(); }
        }

        private TableAdapterField m_TaxCode = new TableAdapterField(FieldsName.TaxCode, FieldsDescription.TaxCode, 50);
        public string TaxCode
        {
            set { m_TaxCode.Value = value; }
            get { return m_TaxCode.GetString(); }
        }

        /// <summary>
        /// TaxRate takes its precision and scale from the constants at the end of the class, so a
        /// rate such as 2.5 is held with up to six decimal places.
        /// </summary>
        private TableAdapterField m_TaxRate = new TableAdapterField(FieldsName.TaxRate, FieldsDescription.TaxRate, System.Data.DbType.Decimal, DecimalPrecion, DecimalScale);
        public decimal TaxRate
        {
            set { m_TaxRate.Value = value; }
            get { return m_TaxRate.GetDecimal(); }
        }

        private TableAdapterField m_IsWithholdingTax = new TableAdapterField(FieldsName.IsWithholdingTax, FieldsDescription.IsWithholdingTax, System.Data.DbType.Boolean);
        public bool IsWithholdingTax
        {
            set { m_IsWithholdingTax.Value = value; }
            get { return m_IsWithholdingTax.GetBool(); }
        }

        private TableAdapterField m_WtType = new TableAdapterField(FieldsName.WtType, FieldsDescription.WtType, System.Data.DbType.Int32);
        public int WtType
        {
            set { m_WtType.Value = value; }
            get { return m_WtType.GetInt32(); }
        }

        /// <summary>
        /// Converts in both directions through WtType. Setting the enum stores its integer value,
        /// and reading casts the stored int back. An int with no matching member still yields an
        /// enum value and raises no error.
        /// </summary>
        public WtTypeEnum WtTypeEnum
        {
            set { WtType = value.To<int>(); }
            get { return (WtTypeEnum)WtType; }
        }


        public struct Definition
        {
            public static readonly string TableName = "TaxReceiptSetting";
        }

        public struct FieldsName
        {
            public static readonly string Id = "Id";
            public static readonly string EntityId = "EntityId";
            public static readonly string InOrOut = "InOrOut";
            public static readonly string TaxCode = "TaxCode";
            public static readonly string TaxRate = "TaxRate";
            public static readonly string IsWithholdingTax = "IsWithholdingTax";
            public static readonly string WtType = "WtType";          
        }

        public struct FieldsDescription
        {
            public static readonly string Id = "Id";
            public static readonly string EntityId = "Entidade";
            public static readonly string InOrOut = "Entrada/Saída";
            public static readonly string TaxCode = "Código do Imposto";
            public static readonly string TaxRate = "Alíquota";
            public static readonly string IsWithholdingTax = "Imposto Retido";
            public static readonly string WtType = "Tipo de Imposto";          
        }

        /// <summary>
        /// Precision 19 and scale 6 for TaxRate leave at most 13 digits before the decimal point.
        /// </summary>
        private const int DecimalPrecion = 19;
        private const int DecimalScale = 6;
    }

}
