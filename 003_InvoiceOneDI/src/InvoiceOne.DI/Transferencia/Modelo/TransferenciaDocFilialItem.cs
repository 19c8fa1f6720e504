/*
 * Maps one row of the TransferenciaDocFilialItem table onto a TableAdapter subclass. Each column
 * is declared once as a private TableAdapterField, built from a FieldsName entry and its
 * FieldsDescription label. A public property reads that field through a typed getter and writes by
 * assigning its Value. The constructors pass the table name to the base class, and the loading
 * constructor then hands a TransferenciaDocFilial to the inherited CopyBy. No member here computes
 * or validates a value; each setter stores its argument as given.
 */
using Nampula.DI;
using System;
using System.Data;

namespace InvoiceOne.DI.Transferencia.Modelo
{
    public class TransferenciaDocFilialItem : TableAdapter
    {
        #region Definitions

        /// <summary>
        /// Holds the table name handed to the base constructor. It is static readonly rather than
        /// const, so it is read at run time and cannot appear where C# demands a compile-time
        /// constant.
        /// </summary>
        public struct Definition
        {
            /// <summary>
            /// Must match the table name the adapter works against, since it is the only name given
            /// to the base constructor.
            /// </summary>
            public static readonly string TableName = "TransferenciaDocFilialItem";
        }

        /// <summary>
        /// Column identifiers, one per private field below. Each is the first argument of its
        /// TableAdapterField, so editing an entry changes the name passed to the adapter.
        /// </summary>
        public struct FieldsName
        {
            public static readonly string Id = "Id";
            public static readonly string ItemCode = "ItemCode";
            public static readonly string Dscription = "Dscription";
            public static readonly string CodeBars = "CodeBars";
            public static readonly string LineNum = "LineNum";
            public static readonly string CostPrice = "CostPrice";
            public static readonly string SalePrice = "SalePrice";
            public static readonly string Quantity = "Quantity";
            public static readonly string Price = "Price";
            public static readonly string LineTotal = "LineTotal";
            /// <summary>
            /// Keep the spelling UsegeId as it stands: the string value, the field, the property
            /// and the description entry all use it, and they must stay in step.
            /// </summary>
            public static readonly string UsegeId = "UsegeId";
            public static readonly string WhsCode = "WhsCode";
            public static readonly string TransferenciaDocId = "TransferenciaDocId";
            public static readonly string TransferenciaDocFilialId = "TransferenciaDocFilialId";
            public static readonly string TransferenciaDocItemId = "TransferenciaDocItemId";
            public static readonly string FilialId = "FilialId";
            public static readonly string NomeFantasia = "NomeFantasia";
            public static readonly string GeradoPedido = "GeradoPedido";
            public static readonly string UomCode = "UomCode";
            public static readonly string NumPerMsr = "NumPerMsr";
            public static readonly string UomEntry = "UomEntry";
        }

        /// <summary>
        /// Labels passed as the second TableAdapterField argument, mostly in Portuguese. The last
        /// three entries repeat their column names unchanged.
        /// </summary>
        public struct FieldsDescription
        {
            public static readonly string Id = "Id";
            public static readonly string ItemCode = "Item";
            public static readonly string Dscription = "Descrição";
            public static readonly string CodeBars = "Código de Barras";
            public static readonly string LineNum = "Linha";
            public static readonly string CostPrice = "Preço de Custo";
            public static readonly string SalePrice = "Preço de Venda";
            public static readonly string Quantity = "Quantidade";
            public static readonly string Price = "Preço";
            public static readonly string LineTotal = "Total";
            public static readonly string UsegeId = "Utilização";
            public static readonly string WhsCode = "Depósito";
            public static readonly string TransferenciaDocId = "ID Transferência";
            public static readonly string TransferenciaDocFilialId = "ID Filial Transferência";
            public static readonly string TransferenciaDocItemId = "ID Transferência Item";
            public static readonly string FilialId = "ID Filial";
            public static readonly string NomeFantasia = "Nome Fantasia";
            public static readonly string GeradoPedido = "Gerado Pedido";
            public static readonly string UomCode = "UomCode";
            public static readonly string NumPerMsr = "NumPerMsr";
            public static readonly string UomEntry = "UomEntry";
        }

        #endregion

        #region Private Fields

        /// <summary>
        /// This is the only field built with the seven-argument overload: a DbType, two integers
        /// and two true flags. Every other field gets either a DbType or a single integer.
        /// </summary>
        private readonly TableAdapterField m_Id = new TableAdapterField(FieldsName.Id, FieldsDescription.Id, DbType.Int64, 11, 0, true, true);
        /// <summary>
        /// Text columns use the overload that takes an integer instead of a DbType, and their
        /// properties read them through GetString.
        /// </summary>
        private readonly TableAdapterField m_ItemCode = new TableAdapterField(FieldsName.ItemCode, FieldsDescription.ItemCode, 60);
        private readonly TableAdapterField m_Dscription = new TableAdapterField(FieldsName.Dscription, FieldsDescription.Dscription, 100);
        private readonly TableAdapterField m_CodeBars = new TableAdapterField(FieldsName.CodeBars, FieldsDescription.CodeBars, 100);
        private readonly TableAdapterField m_LineNum = new TableAdapterField(FieldsName.LineNum, FieldsDescription.LineNum, DbType.Int32);
        /// <summary>
        /// Decimal columns back the price, quantity, total and NumPerMsr properties, all read
        /// through GetDecimal.
        /// </summary>
        private readonly TableAdapterField m_CostPrice = new TableAdapterField(FieldsName.CostPrice, FieldsDescription.CostPrice, DbType.Decimal);
        private readonly TableAdapterField m_SalePrice = new TableAdapterField(FieldsName.SalePrice, FieldsDescription.SalePrice, DbType.Decimal);
        private readonly TableAdapterField m_Quantity = new TableAdapterField(FieldsName.Quantity, FieldsDescription.Quantity, DbType.Decimal);
        private readonly TableAdapterField m_Price = new TableAdapterField(FieldsName.Price, FieldsDescription.Price, DbType.Decimal);
        /// <summary>
        /// LineTotal is stored on its own. Nothing in this class derives it from Quantity and
        /// Price, so it changes only through its setter or through base-class code.
        /// </summary>
        private readonly TableAdapterField m_LineTotal = new TableAdapterField(FieldsName.LineTotal, FieldsDescription.LineTotal, DbType.Decimal);
        private readonly TableAdapterField m_UsegeId = new TableAdapterField(FieldsName.UsegeId, FieldsDescription.UsegeId, DbType.Int32);
        private readonly TableAdapterField m_WhsCode = new TableAdapterField(FieldsName.WhsCode, FieldsDescription.WhsCode, 8);
        /// <summary>
        /// The three Transferencia ids are Int64 like Id, while FilialId is Int32, and the property
        /// types below follow the same split.
        /// </summary>
        private readonly TableAdapterField m_TransferenciaDocId = new TableAdapterField(FieldsName.TransferenciaDocId, FieldsDescription.TransferenciaDocId, DbType.Int64);
        private readonly TableAdapterField m_TransferenciaDocFilialId = new TableAdapterField(FieldsName.TransferenciaDocFilialId, FieldsDescription.TransferenciaDocFilialId, DbType.Int64);
        private readonly TableAdapterField m_TransferenciaDocItemId = new TableAdapterField(FieldsName.TransferenciaDocItemId, FieldsDescription.TransferenciaDocItemId, DbType.Int64);
        private readonly TableAdapterField m_FilialId = new TableAdapterField(FieldsName.FilialId, FieldsDescription.FilialId, DbType.Int32);
        private readonly TableAdapterField m_NomeFantasia = new TableAdapterField(FieldsName.NomeFantasia, FieldsDescription.NomeFantasia, 200);
        /// <summary>
        /// GeradoPedido is the only Boolean column, and it is read back through GetBool.
        /// </summary>
        private readonly TableAdapterField m_GeradoPedido = new TableAdapterField(FieldsName.GeradoPedido, FieldsDescription.GeradoPedido, DbType.Boolean);
        private readonly TableAdapterField m_UomCode = new TableAdapterField(FieldsName.UomCode, FieldsDescription.UomCode, 60);
        private readonly TableAdapterField m_NumPerMsr = new TableAdapterField(FieldsName.NumPerMsr, FieldsDescription.NumPerMsr, DbType.Decimal);
        private readonly TableAdapterField m_UomEntry = new TableAdapterField(FieldsName.UomEntry, FieldsDescription.UomEntry, DbType.Int32);

        #endregion

        #region Constructors

        /// <summary>
        /// Passes the table name and a false flag to TableAdapter. C# runs the field initializers
        /// above before the base constructor, so every TableAdapterField already exists when it
        /// runs.
        /// </summary>
        public TransferenciaDocFilialItem()
            : base(Definition.TableName, false)
        { }

        /// <summary>
        /// Construtor carregando dados.
        /// </summary>
        public TransferenciaDocFilialItem(TransferenciaDocFilial transDocFilialItem) : this()
        {
            // The call is chained through this(), so the table name is set and every field exists
            // before CopyBy receives the TransferenciaDocFilial argument.
            CopyBy(transDocFilialItem);
        }
        #endregion

        #region Properties       

        /// <summary>
        /// Each property pairs one DbType with one getter: Int64 with GetInt64 and long, Int32 with
        /// GetInt32 and int, Decimal with GetDecimal, Boolean with GetBool, and text with
        /// GetString. Changing a column's DbType means changing its getter and property type
        /// together.
        /// </summary>
        public long Id
        {
            get { return m_Id.GetInt64(); }
            // Setters assign straight to Value with no range, length or null check, so any limits
            // rest with the adapter or the caller.
            set { m_Id.Value = value; }
        }

        public string ItemCode
        {
            get { return m_ItemCode.GetString(); }
            set { m_ItemCode.Value = value; }
        }
        public string Dscription
        {
            get { return m_Dscription.GetString(); }
            set { m_Dscription.Value = value; }
        }
        public string CodeBars
        {
            get { return m_CodeBars.GetString(); }
            set { m_CodeBars.Value = value; }
        }
        /// <summary>
        /// LineNum is an Int32 column, and it is stored as given with no numbering applied here.
        /// </summary>
        public int LineNum
        {
            get { return m_LineNum.GetInt32(); }
            set { m_LineNum.Value = value; }
        }
        public decimal CostPrice
        {
            get { return m_CostPrice.GetDecimal(); }
            set { m_CostPrice.Value = value; }
        }
        public decimal SalePrice
        {
            get { return m_SalePrice.GetDecimal(); }
            set { m_SalePrice.Value = value; }
        }
        public decimal Quantity
        {
            get { return m_Quantity.GetDecimal(); }
            set { m_Quantity.Value = value; }
        }
        public decimal Price
        {
            get { return m_Price.GetDecimal(); }
            set { m_Price.Value = value; }
        }
        public decimal LineTotal
        {
            get { return m_LineTotal.GetDecimal(); }
            set { m_LineTotal.Value = value; }
        }
        public int UsegeId
        {
            get { return m_UsegeId.GetInt32(); }
            set { m_UsegeId.Value = value; }
        }
        public string WhsCode
        {
            get { return m_WhsCode.GetString(); }
            set { m_WhsCode.Value = value; }
        }
        public long TransferenciaDocId
        {
            get { return m_TransferenciaDocId.GetInt64(); }
            set { m_TransferenciaDocId.Value = value; }
        }
        public long TransferenciaDocFilialId
        {
            get { return m_TransferenciaDocFilialId.GetInt64(); }
            set { m_TransferenciaDocFilialId.Value = value; }
        }
        public long TransferenciaDocItemId
        {
            get { return m_TransferenciaDocItemId.GetInt64(); }
            set { m_TransferenciaDocItemId.Value = value; }
        }
        public int FilialId
        {
            get { return m_FilialId.GetInt32(); }
            set { m_FilialId.Value = value; }
        }
        public string NomeFantasia
        {
            get { return m_NomeFantasia.GetString(); }
            set { m_NomeFantasia.Value = value; }
        }
        public bool GeradoPedido
        {
            // GetBool matches the Boolean DbType of m_GeradoPedido, and the setter stores the bool
            // unchanged.
            get { return m_GeradoPedido.GetBool(); }
            set { m_GeradoPedido.Value = value; }
        }
        public string UomCode
        {
            get { return m_UomCode.GetString(); }
            set { m_UomCode.Value = value; }
        }
        public decimal NumPerMsr
        {
            get { return m_NumPerMsr.GetDecimal(); }
            set { m_NumPerMsr.Value = value; }
        }
        /// <summary>
        /// UomEntry is Int32 like LineNum and UsegeId, so it uses GetInt32. UomCode is declared
        /// beside it as text and NumPerMsr as decimal.
        /// </summary>
        public int UomEntry
        {
            get { return m_UomEntry.GetInt32(); }
            set { m_UomEntry.Value = value; }
        }

        #endregion

    }
}
