/*
 * Maps OSTC through TableAdapter with a Code column and a Name column, and each property reads and
 * writes its own TableAdapterField. The two constructors differ only in whether they pass a
 * database name to the base.
 */
using System;
using System.Data;

namespace Nampula.DI.B1.SalesTaxCode
{
    // tax codes (OSTC)
    public class TaxCode : TableAdapter
    {
        public struct Definition
        {
            public static readonly String TableName = "OSTC";
        }

        public struct FieldsName
        {
            public static readonly String Code = "Code";
            public static readonly String Name = "Name";
        }

        private struct FieldsDescription
        {
            public static readonly String Code = "Código";
            public static readonly String Name = "Nome";
        }

        /// <summary>
        /// Code is a string of length 8. Like the code columns of the sibling adapters, it is the
        /// only field here given the trailing true.
        /// </summary>
        private readonly TableAdapterField m_Code = new TableAdapterField(FieldsName.Code, FieldsDescription.Code, DbType.String, 8, 0, true);
        private readonly TableAdapterField m_Name = new TableAdapterField(FieldsName.Name, FieldsDescription.Name, 100);

        public TaxCode() : base(Definition.TableName)
        { }

        public TaxCode(string pDBName) : base(pDBName, Definition.TableName)
        { }

        public String Code { get => m_Code.GetString(); set => m_Code.Value = value; }
        public String Name { get => m_Name.GetString(); set => m_Name.Value = value; }
    }
}
