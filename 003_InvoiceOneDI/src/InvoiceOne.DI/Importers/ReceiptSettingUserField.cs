/*
 * Maps one row of the ReceiptSettingUserField table through the TableAdapter base: six
 * TableAdapterField members hold the columns, and each public property reads or writes one of
 * them. The enum-typed properties are casts over the integer columns. Each row ties an entity and
 * an XML type to an SAP user field and to the XPath whose value fills it. The value read is kept
 * only in memory, in UserFieldValue.
 */
using System.Data;
using InvoiceOne.DI.Importers.Xmls;
using Nampula.DI;

namespace InvoiceOne.DI.Importers
{
    // Campo de usuário da configuração de recebimento: o campo de usuário do SAP (UserFieldName) do documento ou das suas linhas
    // (UserFieldTableId) que recebe o valor encontrado no XPath do XML recebido do tipo informado.
    public class ReceiptSettingUserField : TableAdapter
    {
        /// <summary>
        /// Table name handed to the base constructor.
        /// </summary>
        public struct Definition
        {
            public static readonly string TableName = "ReceiptSettingUserField";
        }

        /// <summary>
        /// Column names, one per TableAdapterField below; FieldsDescription holds the Portuguese
        /// label for the same column under the same member name.
        /// </summary>
        public struct FieldsName
        {
            public static readonly string Id = "Id";
            public static readonly string EntityId = "EntityId";
            public static readonly string XmlTypeId = "XmlTypeId";
            public static readonly string UserFieldTableId = "UserFieldTableId";
            public static readonly string UserFieldName = "UserFieldName";
            public static readonly string XPath = "XPath";
        }

        public struct FieldsDescription
        {
            public static readonly string Id = "Nº";
            public static readonly string EntityId = "Entidade";
            public static readonly string XmlTypeId = "Tipo do XML";
            public static readonly string UserFieldTableId = "Tabela";
            public static readonly string UserFieldName = "Campo de Usuário";
            public static readonly string XPath = "Caminho no XML";
        }

        /// <summary>
        /// Each field pairs a FieldsName column with its FieldsDescription label; the properties
        /// below are the only access to them.
        /// </summary>
        private readonly TableAdapterField m_Id = new TableAdapterField(FieldsName.Id, FieldsDescription.Id, DbType.Int32, 11, 0, true, true);
        private readonly TableAdapterField m_EntityId = new TableAdapterField(FieldsName.EntityId, FieldsDescription.EntityId, DbType.Int32);
        private readonly TableAdapterField m_XmlTypeId = new TableAdapterField(FieldsName.XmlTypeId, FieldsDescription.XmlTypeId, DbType.Int32);
        private readonly TableAdapterField m_UserFieldTableId = new TableAdapterField(FieldsName.UserFieldTableId, FieldsDescription.UserFieldTableId, DbType.Int32);
        private readonly TableAdapterField m_UserFieldName = new TableAdapterField(FieldsName.UserFieldName, FieldsDescription.UserFieldName, 100);
        private readonly TableAdapterField m_XPath = new TableAdapterField(FieldsName.XPath, FieldsDescription.XPath, 1000);

        public ReceiptSettingUserField()
            : base(Definition.TableName, false) { }

        /// <summary>
        /// Copy constructor: CopyBy runs after this() has set up the empty row, and UserFieldValue
        /// has no TableAdapterField behind it, so it is assigned by hand.
        /// </summary>
        public ReceiptSettingUserField(ReceiptSettingUserField pReceiptSettingUserField)
            : this()
        {
            CopyBy(pReceiptSettingUserField);
            UserFieldValue = pReceiptSettingUserField.UserFieldValue;
        }

        public int Id
        {
            get { return m_Id.GetInt32(); }
            set { m_Id.Value = value; }
        }

        public int EntityId
        {
            get { return m_EntityId.GetInt32(); }
            set { m_EntityId.Value = value; }
        }

        public int XmlTypeId
        {
            get { return m_XmlTypeId.GetInt32(); }
            set { m_XmlTypeId.Value = value; }
        }

        /// <summary>
        /// Plain casts with no range check: an XmlTypeId outside XmlTypeEnum gives an undefined
        /// enum value rather than an error.
        /// </summary>
        public XmlTypeEnum XmlTypeIdEnum
        {
            get { return (XmlTypeEnum)XmlTypeId; }
            set { XmlTypeId = (int)value; }
        }

        public int UserFieldTableId
        {
            get { return m_UserFieldTableId.GetInt32(); }
            set { m_UserFieldTableId.Value = value; }
        }

        /// <summary>
        /// Same cast over UserFieldTableId: 0 gives Document and 1 gives LineOfDocument, so the
        /// user field is filled on the document or on its lines.
        /// </summary>
        public UserTableTypeEnum UserFieldTableEnum
        {
            get { return (UserTableTypeEnum)UserFieldTableId; }
            set { UserFieldTableId = (int)value; }
        }

        public string UserFieldName
        {
            get { return m_UserFieldName.GetString(); }
            set { m_UserFieldName.Value = value; }
        }

        public string XPath
        {
            get { return m_XPath.GetString(); }
            set { m_XPath.Value = value; }
        }

        // Valor lido do XML para este campo; não é gravado.
        public string UserFieldValue { get; set; }
    }
}
