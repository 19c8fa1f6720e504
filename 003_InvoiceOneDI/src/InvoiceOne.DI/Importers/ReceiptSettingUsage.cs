using Nampula.DI;
using System;
using System.Data;
using TaxOne.Tipos;

namespace InvoiceOne.DI.Importers
{
    /// <summary>
    /// Class representing the ReceiptSettingUsage table
    /// </summary>
    public class ReceiptSettingUsage : TableAdapter
    {
        /// <summary>
        /// Field definition for ReceiptSettingUsage table
        /// </summary>
        public struct Definition
        {
            public static readonly string TableName = "ReceiptSettingUsage";
        }

        /// <summary>
        /// Database fields names for ReceiptSettingUsage table
        /// </summary>
        public struct FieldsName
        {
            public static readonly string Id = "Id";
            public static readonly string EntityId = "EntityId";
            public static readonly string InOrOut = "InOrOut";
            public static readonly string Cfop = "Cfop";
            public static readonly string ItemSource = "ItemSource";
            public static readonly string UsageId = "UsageId";
        }

        /// <summary>
        /// Database fields descriptions for ReceiptSettingUsage table
        /// </summary>
        public struct FieldsDescription
        {
            public static readonly string Id = "Nº";
            public static readonly string EntityId = "Entidade";
            public static readonly string InOrOut = "Entrada/Saída";
            public static readonly string Cfop = "CFOP";
            public static readonly string ItemSource = "Origem do Produto";
            public static readonly string UsageId = "Utilização";
        }

        #region Fields definition

        private readonly TableAdapterField m_Id = new TableAdapterField(FieldsName.Id, FieldsDescription.Id, DbType.Int32, 11, 0, true, true);
        private readonly TableAdapterField m_EntityId = new TableAdapterField(FieldsName.EntityId, FieldsDescription.EntityId, DbType.Int32);
        private readonly TableAdapterField m_InOrOut = new TableAdapterField(FieldsName.InOrOut, FieldsDescription.InOrOut, DbType.Int32);
        private readonly TableAdapterField m_Cfop = new TableAdapterField(FieldsName.Cfop, FieldsDescription.Cfop, 4);
        private readonly TableAdapterField m_ItemSource = new TableAdapterField(FieldsName.ItemSource, FieldsDescription.ItemSource, DbType.Int32);
        private readonly TableAdapterField m_UsageId = new TableAdapterField(FieldsName.UsageId, FieldsDescription.UsageId, DbType.Int32);
        #endregion Fields definition

        #region Construction/Destruction

        /// <summary>
        /// Initializes a new instance of the <see cref="ReceiptSettingUsage"/> class.
        /// </summary>
        public ReceiptSettingUsage()
            : base(Definition.TableName, false) { }

        /// <summary>
        /// Initializes a new instance of the <see cref="ReceiptSettingUsage"/> class.
        /// </summary>
        /// <param name="pReceiptSettingUsage">The by.</param>
        public ReceiptSettingUsage(ReceiptSettingUsage pReceiptSettingUsage)
            : this()
        {
            CopyBy(pReceiptSettingUsage);
        }

        #endregion Construction/Destruction

        #region Properties

        /// <summary>
        /// Value of database table field Id
        /// </summary>
        public int Id
        {
            get { return m_Id.GetInt32(); }
            set { m_Id.Value = value; }
        }

        /// <summary>
        /// Value of database table field EntityId
        /// </summary>
        public int EntityId
        {
            get { return m_EntityId.GetInt32(); }
            set { m_EntityId.Value = value; }
        }

        /// <summary>
        /// Value of database table field Cfop
        /// </summary>
        public string Cfop
        {
            get { return m_Cfop.GetString(); }
            set { m_Cfop.Value = value; }
        }

        /// <summary>
        /// Value of database table field InOrOut
        /// </summary>
        public int InOrOut
        {
            get { return m_InOrOut.GetInt32(); }
            set { m_InOrOut.Value = value; }
        }
        /// <summary>
        /// Tipo de entrada ou saida de documento
        /// </summary>
        public InOrOutEnum InOrOutEnum
        {
            get { return (InOrOutEnum)this.InOrOut; }
            set { this.InOrOut = value.To<int>(); }
        }

        /// <summary>
        /// Value of database table field ItemSource
        /// </summary>
        public int ItemSource
        {
            get { return m_ItemSource.GetInt32(); }
            set { m_ItemSource.Value = value; }
        }
        /// <summary>
        /// Enumerador do campo origem do iitem
        /// </summary>
        public ItemSourceEnum ItemSourceEnum
        {
            get { return (ItemSourceEnum)this.ItemSource; }
            set { this.ItemSource = value.To<int>(); }
        }

        /// <summary>
        /// Value of database table field UsageId
        /// </summary>
        public int UsageId
        {
            get { return m_UsageId.GetInt32(); }
            set { m_UsageId.Value = value; }
        }

        #endregion Properties
    }
}
