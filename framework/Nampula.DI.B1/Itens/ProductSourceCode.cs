/*
 * Exposes one product source code row as two string properties over TableAdapter, each read and
 * written through its own TableAdapterField.
 */
using System;
using System.Data;

namespace Nampula.DI.B1.Itens
{
    // Códigos de origem do produto (OPSC), a origem da mercadoria do item
    public class ProductSourceCode : TableAdapter
    {
        public struct Definition
        {
            public static readonly String TableName = "OPSC";
        }

        public struct FieldsName
        {
            public static readonly String Code = "Code";
            /// <summary>
            /// The column string is "Descr", while the constant and the property are named Desc.
            /// Only this string is passed to TableAdapterField; the property name is not.
            /// </summary>
            public static readonly String Desc = "Descr";
        }

        /// <summary>
        /// Unlike the Int32 codes of the other tables, this code is a DbType.String with 20, 0 and
        /// a final true.
        /// </summary>
        private readonly TableAdapterField m_Code = new TableAdapterField(FieldsName.Code, "Código", DbType.String, 20, 0, true);
        private readonly TableAdapterField m_Desc = new TableAdapterField(FieldsName.Desc, "Descrição", 254);

        public ProductSourceCode() : base(Definition.TableName)
        { }

        public ProductSourceCode(string pDBName) : base(pDBName, Definition.TableName)
        { }

        public String Code { get => m_Code.GetString(); set => m_Code.Value = value; }
        public String Desc { get => m_Desc.GetString(); set => m_Desc.Value = value; }
    }
}
