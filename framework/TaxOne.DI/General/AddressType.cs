using System;
using System.Data;
using Nampula.DI;

namespace TaxOne.DI.General
{
    public class AddressType : TableAdapter
    {
        public struct Definition
        {
            public static readonly String TableName = "AddressType";
        }

        public struct FieldsName
        {
            public static readonly String Id = "Id";
            public static readonly String Name = "Name";
        }

        private TableAdapterField m_Id = new TableAdapterField(FieldsName.Id, "Código", DbType.Int32, 11, 0, true, true);
        private TableAdapterField m_Name = new TableAdapterField(FieldsName.Name, "Tipo de Logradouro", 50);

        public AddressType() : base(Definition.TableName, false)
        {
        }

        public Int32 Id { get => m_Id.GetInt32(); set => m_Id.Value = value; }
        public String Name { get => m_Name.GetString(); set => m_Name.Value = value; }
    }
}
