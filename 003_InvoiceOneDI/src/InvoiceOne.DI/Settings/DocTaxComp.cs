/*
 * Maps rows of the DocTaxComp table onto typed integer properties: a company id, an object type
 * and entry, and a second reference pair. Each property reads or writes a TableAdapterField built
 * from the constants in FieldsName and FieldsDescription. The base TableAdapter is bound to the
 * table name kept in Definition. The copy constructor runs the default constructor first, so the
 * fields and the table binding exist before CopyBy fills them from another instance.
 */
using System.Data;

using Nampula.DI;

namespace InvoiceOne.DI.Settings
{
    public class DocTaxComp : TableAdapter
    {
        #region Fields

        /// <summary>
        /// Id is the only field marked as primary key. It is declared Int32 with size 11 and a
        /// default of 0, and it allows nulls.
        /// </summary>
        readonly TableAdapterField m_Id = new TableAdapterField(FieldsName.Id, FieldsDescription.Id, DbType.Int32, size: 11, pDefaultValue: 0, pIsPrimaryKey: true, pAllowNulls: true);
        /// <summary>
        /// The other fields pass only a name, a description and DbType.Int32. Size, default and key
        /// settings are left to the TableAdapterField defaults.
        /// </summary>
        readonly TableAdapterField m_CompanyId = new TableAdapterField(FieldsName.CompanyId, FieldsDescription.CompanyId, DbType.Int32);
        readonly TableAdapterField m_ObjType = new TableAdapterField(FieldsName.ObjType, FieldsDescription.ObjType, DbType.Int32);
        readonly TableAdapterField m_DocEntry = new TableAdapterField(FieldsName.DocEntry, FieldsDescription.DocEntry, DbType.Int32);
        readonly TableAdapterField m_DocEntryRef = new TableAdapterField(FieldsName.DocEntryRef, FieldsDescription.DocEntryRef, DbType.Int32);
        readonly TableAdapterField m_DocObjRef = new TableAdapterField(FieldsName.DocObjRef, FieldsDescription.DocObjRef, DbType.Int32);

        #endregion

        public DocTaxComp() : base(Definition.TableName, false) { }

        /// <summary>
        /// CopyBy relies on the fields created by this(), so the chained constructor call has to
        /// run before it.
        /// </summary>
        public DocTaxComp(DocTaxComp pDocTaxComp) : this() => CopyBy(pDocTaxComp);

        /// <summary>
        /// Campo Id. Necessário para identificação do registro.
        /// </summary>
        public int Id
        {
            get => m_Id.GetInt32();
            set => m_Id.Value = value;
        }

        public int CompanyId
        {
            get => m_CompanyId.GetInt32();
            set => m_CompanyId.Value = value;
        }

        public int ObjType
        {
            get => m_ObjType.GetInt32();
            set => m_ObjType.Value = value;
        }

        public int DocEntry
        {
            get => m_DocEntry.GetInt32();
            set => m_DocEntry.Value = value;
        }

        public int DocEntryRef
        {
            get => m_DocEntryRef.GetInt32();
            set => m_DocEntryRef.Value = value;
        }

        public int DocObjRef
        {
            get => m_DocObjRef.GetInt32();
            set => m_DocObjRef.Value = value;
        }

        /// <summary>
        /// The field initializers and the constructor read Definition, FieldsName and
        /// FieldsDescription. Renaming a constant here changes the table or column name the adapter
        /// works with.
        /// </summary>
        public struct Definition
        {
            public static readonly string TableName = "DocTaxComp";
        }

        public struct FieldsName
        {
            public static readonly string Id = "Id";
            public static readonly string CompanyId = "CompanyId";
            public static readonly string ObjType = "ObjType";
            public static readonly string DocEntry = "DocEntry";
            public static readonly string DocEntryRef = "DocEntryRef";
            public static readonly string DocObjRef = "DocObjRef";
        }

        public struct FieldsDescription
        {
            /// <summary>
            /// Only Id has a Portuguese display label; the other descriptions repeat the column
            /// names.
            /// </summary>
            public static readonly string Id = "Código";
            public static readonly string CompanyId = "CompanyId";
            public static readonly string ObjType = "ObjType";
            public static readonly string DocEntry = "DocEntry";
            public static readonly string DocEntryRef = "DocEntryRef";
            public static readonly string DocObjRef = "DocObjRef";
        }
    }
}
