/*
 * Maps rows of the holiday-date table to typed properties; each row gives a start and an end date
 * under a holiday table code. Values are read through TableAdapterField getters and written by
 * assigning Value. Unlike the other adapters, none of its fields uses the longer constructor
 * ending in true.
 */
using System;
using System.Data;

namespace Nampula.DI.B1.Holidays
{
    // feriados de uma tabela de feriados (HLD1)
    public class HolidayDate : TableAdapter
    {
        public struct Definition
        {
            public static readonly String TableName = "HLD1";
        }

        public struct FieldsName
        {
            public static readonly String HldCode = "HldCode";
            public static readonly String StrDate = "StrDate";
            public static readonly String EndDate = "EndDate";
        }

        private struct FieldsDescription
        {
            public static readonly String HldCode = "Tabela de Feriados";
            public static readonly String StrDate = "Data Inicial";
            public static readonly String EndDate = "Data Final";
        }

        private readonly TableAdapterField m_HldCode = new TableAdapterField(FieldsName.HldCode, FieldsDescription.HldCode, 20);
        private readonly TableAdapterField m_StrDate = new TableAdapterField(FieldsName.StrDate, FieldsDescription.StrDate, DbType.DateTime);
        private readonly TableAdapterField m_EndDate = new TableAdapterField(FieldsName.EndDate, FieldsDescription.EndDate, DbType.DateTime);

        /// <summary>
        /// The parameterless constructor lets B1Helper.GetAll create instances and set DBName
        /// afterwards.
        /// </summary>
        public HolidayDate() : base(Definition.TableName)
        { }

        public HolidayDate(string pDBName) : base(pDBName, Definition.TableName)
        { }

        public String HldCode { get => m_HldCode.GetString(); set => m_HldCode.Value = value; }
        public DateTime StrDate { get => m_StrDate.GetDateTime(); set => m_StrDate.Value = value; }
        public DateTime EndDate { get => m_EndDate.GetDateTime(); set => m_EndDate.Value = value; }
    }
}
