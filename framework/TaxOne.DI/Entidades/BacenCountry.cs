/*
 * Maps the BacenCountry table of countries: a text Id, a Name, and two codes kept as text.
 * BacenCode is up to 4 characters and SisComexCode up to 10. Every value is read through GetString
 * and written through the field's Value.
 */
using System;
using System.Data;
using Nampula.DI;

namespace TaxOne.DI.Entidades
{
    public class BacenCountry : TableAdapter
    {
        public struct Definition
        {
            public static readonly String TableName = "BacenCountry";
        }

        public struct FieldsName
        {
            public static readonly String Id = "Id";
            public static readonly String Name = "Name";
            public static readonly String BacenCode = "BacenCode";
            public static readonly String SisComexCode = "SisComexCode";
        }

        /// <summary>
        /// Unlike the Int32 keys of the other tables in these files, this Id is a 3-character
        /// String, and its final flag is false rather than true. Entidade keeps its own Pais as a
        /// separate 10-character text column.
        /// </summary>
        private TableAdapterField m_Id = new TableAdapterField(FieldsName.Id, "Código", DbType.String, 3, 0, true, false);
        private TableAdapterField m_Name = new TableAdapterField(FieldsName.Name, "Nome", 100);
        private TableAdapterField m_BacenCode = new TableAdapterField(FieldsName.BacenCode, "Código BACEN", 4);
        private TableAdapterField m_SisComexCode = new TableAdapterField(FieldsName.SisComexCode, "Código Siscomex", 10);

        public BacenCountry() : base(Definition.TableName, false)
        {
        }

        public String Id { get => m_Id.GetString(); set => m_Id.Value = value; }
        public String Name { get => m_Name.GetString(); set => m_Name.Value = value; }
        public String BacenCode { get => m_BacenCode.GetString(); set => m_BacenCode.Value = value; }
        public String SisComexCode { get => m_SisComexCode.GetString(); set => m_SisComexCode.Value = value; }
    }
}
