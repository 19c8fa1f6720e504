using Nampula.DI;
using System;
using System.Data;
using TaxOne.Tipos;

namespace InvoiceOne.DI.Importers
{
    /// <summary>
    /// Class representing the ReceiptSettingProductFoundBy table
    /// </summary>
    public class ReceiptSettingProductFoundBy : TableAdapter
    {
        /// <summary>
        /// Field definition for ReceiptSettingProductFoundBy table
        /// </summary>
        public struct Definition
        {
            public static readonly string TableName = "ReceiptSettingProductFoundBy";
        }

        /// <summary>
        /// Database fields names for ReceiptSettingProductFoundBy table
        /// </summary>
        public struct FieldsName
        {
            public static readonly string Id = "Id";
            public static readonly string EntityId = "EntityId";
            public static readonly string InOrOut = "InOrOut";
            public static readonly string FoundById = "FoundById";
            public static readonly string OrderId = "OrderId";
            public static readonly string Enabled = "Enabled";
        }

        /// <summary>
        /// Database fields descriptions for ReceiptSettingProductFoundBy table
        /// </summary>
        public struct FieldsDescription
        {
            public static readonly string Id = "Nº";
            public static readonly string EntityId = "Entidade";
            public static readonly string InOrOut = "Entrada/Saída";
            public static readonly string FoundById = "Tipo de Identificação";
            public static readonly string OrderId = "Ordem";
            public static readonly string Enabled = "Habilitado";
        }

        #region Fields definition

        private readonly TableAdapterField m_Id = new TableAdapterField(FieldsName.Id, FieldsDescription.Id, DbType.Int32, 11, 0, true, true);
        private readonly TableAdapterField m_EntityId = new TableAdapterField(FieldsName.EntityId, FieldsDescription.EntityId, DbType.Int32);
        private readonly TableAdapterField m_InOrOut = new TableAdapterField(FieldsName.InOrOut, FieldsDescription.InOrOut, DbType.Int32);
        private readonly TableAdapterField m_FoundById = new TableAdapterField(FieldsName.FoundById, FieldsDescription.FoundById, DbType.Int32);
        private readonly TableAdapterField m_OrderId = new TableAdapterField(FieldsName.OrderId, FieldsDescription.OrderId, DbType.Int32);
        private readonly TableAdapterField m_Enabled = new TableAdapterField(FieldsName.Enabled, FieldsDescription.Enabled, DbType.Boolean);
        #endregion Fields definition

        #region Construction/Destruction

        /// <summary>
        /// Initializes a new instance of the <see cref="ReceiptSettingProductFoundBy"/> class.
        /// </summary>
        public ReceiptSettingProductFoundBy()
            : base(Definition.TableName, false) { }

        /// <summary>
        /// Initializes a new instance of the <see cref="ReceiptSettingProductFoundBy"/> class.
        /// </summary>
        /// <param name="pReceiptSettingProductFoundBy">The by.</param>
        public ReceiptSettingProductFoundBy(ReceiptSettingProductFoundBy pReceiptSettingProductFoundBy)
            : this()
        {
            CopyBy(pReceiptSettingProductFoundBy);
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
        /// Value of database table field FoundById
        /// </summary>
        public int FoundById
        {
            get { return m_FoundById.GetInt32(); }
            set { m_FoundById.Value = value; }
        }
        /// <summary>
        /// Tipo de campo de produto
        /// </summary>
        public FoundByEnum FoundByEnum
        {
            get { return (FoundByEnum)FoundById; }
            set { FoundById = value.To<int>(); }
        }

        /// <summary>
        /// Value of database table field OrderId
        /// </summary>
        public int OrderId
        {
            get { return m_OrderId.GetInt32(); }
            set { m_OrderId.Value = value; }
        }

        /// <summary>
        /// Value of database table field Enabled
        /// </summary>
        public bool Enabled
        {
            get { return m_Enabled.GetBoolean(); }
            set { m_Enabled.Value = value; }
        }

        #endregion Properties
    }
}
