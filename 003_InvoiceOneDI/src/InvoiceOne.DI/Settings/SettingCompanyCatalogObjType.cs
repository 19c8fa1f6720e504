/*
 * Maps a row pairing a company Id with an object-type Id in the SettingCompanyCatalogObjType
 * table, exposing each column as an integer property.
 */
using Nampula.DI;
using System.Data;

namespace InvoiceOne.DI.Settings
{
    public class SettingCompanyCatalogObjType: TableAdapter
    {
        public struct Definition
        {
            public static readonly string TableName = "SettingCompanyCatalogObjType";
        }

        public struct FieldsName
        {
            public static readonly string Id = "Id";
            public static readonly string CompanyId = "CompanyId";
            public static readonly string ObjTypeId = "ObjTypeId";
        }

        public struct FieldsDescription
        {
            /// <summary>
            /// Caption for the key column; the other two captions repeat their column names.
            /// </summary>
            public static readonly string Id = "Nº";
            public static readonly string CompanyId = "CompanyId";
            public static readonly string ObjTypeId = "ObjTypeId";
        }

        /// <summary>
        /// Key field, built with the same extra arguments as the Id fields of the Importer tables.
        /// </summary>
        private TableAdapterField m_Id = new TableAdapterField(FieldsName.Id, FieldsDescription.Id, DbType.Int32, 11, 0, true, true);
        private TableAdapterField m_CompanyId = new TableAdapterField(FieldsName.CompanyId, FieldsDescription.CompanyId, DbType.Int32);
        private TableAdapterField m_ObjTypeId = new TableAdapterField(FieldsName.ObjTypeId, FieldsDescription.ObjTypeId, DbType.Int32);

        public SettingCompanyCatalogObjType() : base(Definition.TableName, false)
        {

        }

        /// <summary>
        /// Copies another instance's field values with CopyBy.
        /// </summary>
        public SettingCompanyCatalogObjType(SettingCompanyCatalogObjType pSettingCompanyCatalogObjType) : this()
        {
            CopyBy(pSettingCompanyCatalogObjType);
        }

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
        /// <summary>
        /// Object-type Id stored as a plain integer, with no enum view such as Importer has for
        /// ObjType.
        /// </summary>
        public int ObjTypeId
        {
            get => m_ObjTypeId.GetInt32();
            set => m_ObjTypeId.Value = value;
        }

    }
}
