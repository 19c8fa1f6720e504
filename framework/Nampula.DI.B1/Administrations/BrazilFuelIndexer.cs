/*
 * Maps OBFI, a table of fuel codes, onto a TableAdapter. ID is an Int32 internal number, while
 * Code and Descr are text fields. The properties pass values straight through GetInt32 and
 * GetString.
 */
using System;
using System.Data;

namespace Nampula.DI.B1.Administrations
{
    // códigos de combustível da ANP (OBFI); OITM.FuelCode aponta para ID
    public class BrazilFuelIndexer : TableAdapter
    {
        public struct Definition
        {
            public static readonly String TableName = "OBFI";
        }

        public struct FieldsName
        {
            public static readonly String ID = "ID";
            public static readonly String Code = "Code";
            public static readonly String Descr = "Descr";
        }

        private struct FieldsDescription
        {
            public static readonly String ID = "Código Interno";
            public static readonly String Code = "Código ANP";
            public static readonly String Descr = "Descrição";
        }

        /// <summary>
        /// ID is the only field built with the extended form; Code and Descr use only the name, the
        /// label and a number.
        /// </summary>
        private readonly TableAdapterField m_ID = new TableAdapterField(FieldsName.ID, FieldsDescription.ID, DbType.Int32, 11, 0, true);
        /// <summary>
        /// Code is a second, text identifier beside the integer ID; the two are independent fields,
        /// and neither is derived from the other.
        /// </summary>
        private readonly TableAdapterField m_Code = new TableAdapterField(FieldsName.Code, FieldsDescription.Code, 10);
        private readonly TableAdapterField m_Descr = new TableAdapterField(FieldsName.Descr, FieldsDescription.Descr, 254);

        public BrazilFuelIndexer() : base(Definition.TableName)
        { }

        public BrazilFuelIndexer(string pDBName) : base(pDBName, Definition.TableName)
        { }

        public Int32 ID { get => m_ID.GetInt32(); set => m_ID.Value = value; }
        public String Code { get => m_Code.GetString(); set => m_Code.Value = value; }
        public String Descr { get => m_Descr.GetString(); set => m_Descr.Value = value; }
    }
}
