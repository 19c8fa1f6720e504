/*
 * Extends a document line with four extra fields (ship date, order number, base delivery entry and
 * NCM code), each held in a TableAdapterField keyed by the same column name and typed as date,
 * int32 or string. Properties read and write straight through those fields, so a value set on a
 * property is what its field carries.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Nampula.DI;
using Nampula.DI.B1.Documents;

namespace InvoiceOne.DI.Sbo
{
    public class LineExtend : Line
    {
        /// <summary>
        /// Column names; each is passed as both of the first two arguments when its field is built
        /// below.
        /// </summary>
        public struct FieldsNameExtend
        {
            public static readonly string ShipDate = "ShipDate";
            public static readonly string DocNum = "DocNum";
            public static readonly string ActBaseEnt = "ActBaseEnt";
            public static readonly string NcmCode = "NCMCode";
        }

        /// <summary>
        /// Display labels, matching FieldsNameExtend member by member.
        /// </summary>
        public struct DescriptionExtend
        {
            public static readonly string ShipDate = "Data de Entrega";
            public static readonly string DocNum = "N° do Pedido (DocNum)";
            public static readonly string ActBaseEnt = "DocEntry entrega";
            public static readonly string NcmCode = "NCM";
        }

        private readonly TableAdapterField m_ShipDate = new TableAdapterField(FieldsNameExtend.ShipDate, FieldsNameExtend.ShipDate, DbType.Date);
        private readonly TableAdapterField m_DocNum = new TableAdapterField(FieldsNameExtend.DocNum, FieldsNameExtend.DocNum, DbType.Int32);
        private readonly TableAdapterField m_ActBaseEnt = new TableAdapterField(FieldsNameExtend.ActBaseEnt, FieldsNameExtend.ActBaseEnt, DbType.Int32);
        private readonly TableAdapterField m_NcmCode = new TableAdapterField(FieldsNameExtend.NcmCode, FieldsNameExtend.NcmCode, DbType.String);

        /// <summary>
        /// Returns this same instance typed as Line; nothing is copied.
        /// </summary>
        public Line CastToLine()
        {
            return this;
        }

        public DateTime ShipDate
        {
            get { return m_ShipDate.GetDateTime(); }
            set { m_ShipDate.Value = value; }
        }

        public int DocNum
        {
            get { return m_DocNum.GetInt32(); }
            set { m_DocNum.Value = value; }
        }

        public int ActBaseEnt
        {
            get { return m_ActBaseEnt.GetInt32(); }
            set { m_ActBaseEnt.Value = value; }
        }

        ///<summary>
        /// Número do NCM do produto 
        /// </summary>
        public string NcmCode
        {
            get { return m_NcmCode.GetString(); }
            set { m_NcmCode.Value = value; }
        }

        /// <summary>
        /// Copies the four extra values after the base constructor has handled the inherited ones.
        /// </summary>
        public LineExtend(LineExtend pLine) : base(pLine)
        {
            ShipDate = pLine.ShipDate;
            DocNum = pLine.DocNum;
            ActBaseEnt = pLine.ActBaseEnt;
            NcmCode = pLine.NcmCode;
        }

        /// <summary>
        /// Drops the DocNum field from Collumns when built from a plain Line; the cast throws if
        /// Collumns is not a List, and Remove does nothing if the field is absent.
        /// </summary>
        public LineExtend(Line pLine) : base(pLine)
        {
            ((List<TableAdapterField>)Collumns).Remove(this.m_DocNum);
        }

        public LineExtend(string pCompanyDb, eDocumentObjectType pObjectType) : base(pCompanyDb, pObjectType) { }
        public LineExtend() : base() { }
    }
}
