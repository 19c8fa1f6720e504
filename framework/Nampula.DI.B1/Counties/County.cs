/*
 * Maps an OCNT row to typed properties using the same pattern as the other adapters: static column
 * names and labels, one TableAdapterField per column, and properties that forward get and set to
 * those fields. The two constructors differ only in whether a database name is passed to the base.
 */
using System;
using System.Data;

namespace Nampula.DI.B1.Counties
{
    // municípios da localização brasileira do SAP Business One (OCNT)
    public class County : TableAdapter
    {
        public struct Definition
        {
            public static readonly String TableName = "OCNT";
        }

        public struct FieldsName
        {
            public static readonly String AbsId = "AbsId";
            public static readonly String Code = "Code";
            public static readonly String Name = "Name";
            public static readonly String State = "State";
            public static readonly String Country = "Country";
            public static readonly String IbgeCode = "IbgeCode";
        }

        private struct FieldsDescription
        {
            public static readonly String AbsId = "Código";
            public static readonly String Code = "Código do Município";
            public static readonly String Name = "Nome";
            public static readonly String State = "UF";
            public static readonly String Country = "País";
            public static readonly String IbgeCode = "Código IBGE";
        }

        /// <summary>
        /// AbsId is the only field declared as Int32 with the longer constructor and a trailing
        /// true; Code, Name and IbgeCode are text.
        /// </summary>
        private readonly TableAdapterField m_AbsId = new TableAdapterField(FieldsName.AbsId, FieldsDescription.AbsId, DbType.Int32, 11, 0, true);
        private readonly TableAdapterField m_Code = new TableAdapterField(FieldsName.Code, FieldsDescription.Code, 20);
        private readonly TableAdapterField m_Name = new TableAdapterField(FieldsName.Name, FieldsDescription.Name, 100);
        /// <summary>
        /// State and Country are three-character text, the same declared length as the matching
        /// columns in BusinessPartnerAddress.
        /// </summary>
        private readonly TableAdapterField m_State = new TableAdapterField(FieldsName.State, FieldsDescription.State, 3);
        private readonly TableAdapterField m_Country = new TableAdapterField(FieldsName.Country, FieldsDescription.Country, 3);
        /// <summary>
        /// Code and IbgeCode are both read and written as strings of up to 20 characters, and any
        /// numeric comparison is left to the caller.
        /// </summary>
        private readonly TableAdapterField m_IbgeCode = new TableAdapterField(FieldsName.IbgeCode, FieldsDescription.IbgeCode, 20);

        public County() : base(Definition.TableName)
        { }

        public County(string pDBName) : base(pDBName, Definition.TableName)
        { }

        public Int32 AbsId { get => m_AbsId.GetInt32(); set => m_AbsId.Value = value; }
        public String Code { get => m_Code.GetString(); set => m_Code.Value = value; }
        public String Name { get => m_Name.GetString(); set => m_Name.Value = value; }
        public String State { get => m_State.GetString(); set => m_State.Value = value; }
        public String Country { get => m_Country.GetString(); set => m_Country.Value = value; }
        public String IbgeCode { get => m_IbgeCode.GetString(); set => m_IbgeCode.Value = value; }
    }
}
