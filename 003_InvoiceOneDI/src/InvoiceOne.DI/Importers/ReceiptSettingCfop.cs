using Nampula.DI;
using FI = Nampula.DI.B1;
using System;
using System.Data;
using TaxOne.Tipos;

namespace InvoiceOne.DI.Importers
{
    /// <summary>
    /// Class representing the ReceiptSettingCfop table
    /// </summary>
    public class ReceiptSettingCfop : TableAdapter
    {
        /// <summary>
        /// Field definition for ReceiptSettingCfop table
        /// </summary>
        public struct Definition
        {
            public static readonly string TableName = "ReceiptSettingCfop";
        }

        /// <summary>
        /// Database fields names for ReceiptSettingCfop table
        /// </summary>
        public struct FieldsName
        {
            public static readonly string Id = "Id";
            public static readonly string EntityId = "EntityId";
            public static readonly string InOrOut = "InOrOut";
            public static readonly string Cfop = "Cfop";
            public static readonly string Description = "Description";
            public static readonly string DocTypeId = "DocTypeId";
            public static readonly string DocTypeDesc = "DocTypeDesc";
            public static readonly string Draft = "Draft";
            public static readonly string UsageId = "UsageId";
            public static readonly string WhsCode = "WhsCode";
            public static readonly string IsDocDate = "IsDocDate";
            public static readonly string GrupoPN = "GrupoPN";
        }

        /// <summary>
        /// Database fields descriptions for ReceiptSettingCfop table
        /// </summary>
        public struct FieldsDescription
        {
            public static readonly string Id = "Nº";
            public static readonly string EntityId = "Entidade";
            public static readonly string InOrOut = "Entrada/Saída";
            public static readonly string Cfop = "CFOP";
            public static readonly string Description = "Descrição";
            public static readonly string DocTypeId = "Documento de Marketing";
            public static readonly string DocTypeDesc = "Descrição";
            public static readonly string Draft = "Rascunho";
            public static readonly string UsageId = "Utilização Padrão";
            public static readonly string WhsCode = "Depósito";
            public static readonly string IsDocDate = "Data de Emissão";
            public static readonly string GrupoPN = "Grupo do PN";
        }

        #region Fields definition

        private readonly TableAdapterField m_Id = new TableAdapterField(FieldsName.Id, FieldsDescription.Id, DbType.Int32, 11, 0, true, true);
        private readonly TableAdapterField m_EntityId = new TableAdapterField(FieldsName.EntityId, FieldsDescription.EntityId, DbType.Int32);
        private readonly TableAdapterField m_InOrOut = new TableAdapterField(FieldsName.InOrOut, FieldsDescription.InOrOut, DbType.Int32);
        private readonly TableAdapterField m_Cfop = new TableAdapterField(FieldsName.Cfop, FieldsDescription.Cfop, 4);
        private readonly TableAdapterField m_Description = new TableAdapterField(FieldsName.Description, FieldsDescription.Description, 200);
        private readonly TableAdapterField m_DocTypeId = new TableAdapterField(FieldsName.DocTypeId, FieldsDescription.DocTypeId, DbType.Int32);
        private readonly TableAdapterField m_DocTypeDesc = new TableAdapterField(FieldsName.DocTypeDesc, FieldsDescription.DocTypeDesc, 200);
        private readonly TableAdapterField m_Draft = new TableAdapterField(FieldsName.Draft, FieldsDescription.Draft, DbType.Boolean);
        private readonly TableAdapterField m_UsageId = new TableAdapterField(FieldsName.UsageId, FieldsDescription.UsageId, DbType.Int32);
        private readonly TableAdapterField m_WhsCode = new TableAdapterField(FieldsName.WhsCode, FieldsDescription.WhsCode, 40);
        private readonly TableAdapterField m_IsDocDate = new TableAdapterField(FieldsName.IsDocDate, FieldsDescription.IsDocDate, DbType.Boolean);
        private readonly TableAdapterField m_GrupoPN = new TableAdapterField(FieldsName.GrupoPN, FieldsDescription.GrupoPN, 40);
        #endregion Fields definition

        #region Construction/Destruction

        /// <summary>
        /// Initializes a new instance of the <see cref="ReceiptSettingCfop"/> class.
        /// </summary>
        public ReceiptSettingCfop()
            : base(Definition.TableName, false) { }

        /// <summary>
        /// Initializes a new instance of the <see cref="ReceiptSettingCfop"/> class.
        /// </summary>
        /// <param name="pReceiptSettingCfop">The by.</param>
        public ReceiptSettingCfop(ReceiptSettingCfop pReceiptSettingCfop)
            : this()
        {
            CopyBy(pReceiptSettingCfop);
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
        /// Value of database table field Cfop
        /// </summary>
        public string Cfop
        {
            get { return m_Cfop.GetString(); }
            set { m_Cfop.Value = value; }
        }

        /// <summary>
        /// Value of database table field Description
        /// </summary>
        public string Description
        {
            get { return m_Description.GetString(); }
            set { m_Description.Value = value; }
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
        /// Value of database table field DocTypeId
        /// </summary>
        public int DocTypeId
        {
            get { return m_DocTypeId.GetInt32(); }
            set { m_DocTypeId.Value = value; }
        }
        /// <summary>
        /// Tipo de doc para geração do documento de saída
        /// </summary>
        public FI.Documents.eDocumentObjectType DocType
        {
            get { return (FI.Documents.eDocumentObjectType)this.DocTypeId; }
            set { this.DocTypeId = FI.Documents.DocumentObjectType.ToInt32(value); }
        }

        /// <summary>
        /// Value of database table field DocTypeDesc
        /// </summary>
        public string DocTypeDesc
        {
            get { return m_DocTypeDesc.GetString(); }
            set { m_DocTypeDesc.Value = value; }
        }

        /// <summary>
        /// Value of database table field Draft
        /// </summary>
        public bool Draft
        {
            get { return m_Draft.GetBoolean(); }
            set { m_Draft.Value = value; }
        }

        /// <summary>
        /// Value of database table field UsageId
        /// </summary>
        public int UsageId
        {
            get { return m_UsageId.GetInt32(); }
            set { m_UsageId.Value = value; }
        }

        /// <summary>
        /// Value of database table field WhsCode
        /// </summary>
        public string WhsCode
        {
            get { return m_WhsCode.GetString(); }
            set { m_WhsCode.Value = value; }
        }

        /// <summary>
        /// Value of database table field IsDocDate
        /// </summary>
        public bool IsDocDate
        {
            get { return m_IsDocDate.GetBoolean(); }
            set { m_IsDocDate.Value = value; }
        }

        /// <summary>
        /// Value of database table field GrupoPN
        /// </summary>
        public string GrupoPN
        {
            get { return m_GrupoPN.GetString(); }
            set { m_GrupoPN.Value = value; }
        }

        #endregion Properties
    }
}
