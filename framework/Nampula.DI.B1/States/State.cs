/*
 * Maps OCST through TableAdapter with three typed columns: Code, Country and Name. Each property
 * reads and writes its own TableAdapterField, and the second constructor passes a database name to
 * the base.
 */
using System;
using System.Data;

namespace Nampula.DI.B1.States
{
    // estados de um país (OCST)
    public class State : TableAdapter
    {
        public struct Definition
        {
            public static readonly String TableName = "OCST";
        }

        public struct FieldsName
        {
            public static readonly String Code = "Code";
            public static readonly String Country = "Country";
            public static readonly String Name = "Name";
        }

        private struct FieldsDescription
        {
            public static readonly String Code = "Código";
            public static readonly String Country = "País";
            public static readonly String Name = "Nome";
        }

        private readonly TableAdapterField m_Code = new TableAdapterField(FieldsName.Code, FieldsDescription.Code, DbType.String, 3, 0, true);
        /// <summary>
        /// Country is declared exactly like Code, as a three-character string with the trailing
        /// true, so TableAdapterField gets the same arguments for both. Name below is a plain
        /// 100-character text column.
        /// </summary>
        private readonly TableAdapterField m_Country = new TableAdapterField(FieldsName.Country, FieldsDescription.Country, DbType.String, 3, 0, true);
        private readonly TableAdapterField m_Name = new TableAdapterField(FieldsName.Name, FieldsDescription.Name, 100);

        public State() : base(Definition.TableName)
        { }

        public State(string pDBName) : base(pDBName, Definition.TableName)
        { }

        public String Code { get => m_Code.GetString(); set => m_Code.Value = value; }
        public String Country { get => m_Country.GetString(); set => m_Country.Value = value; }
        public String Name { get => m_Name.GetString(); set => m_Name.Value = value; }
    }
}
