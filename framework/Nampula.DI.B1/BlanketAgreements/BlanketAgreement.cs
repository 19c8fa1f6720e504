/*
 * Maps OOAT onto a TableAdapter with an Int32 AbsID, an Int32 payment-terms number GroupNum and a
 * text PayMethod, each exposed through a pass-through property. Both constructors pass
 * Definition.TableName to the base.
 */
using System;
using System.Data;

namespace Nampula.DI.B1.BlanketAgreements
{
    // blanket agreements (OOAT)
    public class BlanketAgreement : TableAdapter
    {
        public struct Definition
        {
            public static readonly String TableName = "OOAT";
        }

        public struct FieldsName
        {
            public static readonly String AbsID = "AbsID";
            public static readonly String GroupNum = "GroupNum";
            public static readonly String PayMethod = "PayMethod";
        }

        private struct FieldsDescription
        {
            public static readonly String AbsID = "Código";
            public static readonly String GroupNum = "Condição de Pagamento";
            public static readonly String PayMethod = "Forma de Pagamento";
        }

        /// <summary>
        /// AbsID is the only field built with the extended form (DbType.Int32, 11, 0, true).
        /// </summary>
        private readonly TableAdapterField m_AbsID = new TableAdapterField(FieldsName.AbsID, FieldsDescription.AbsID, DbType.Int32, 11, 0, true);
        /// <summary>
        /// GroupNum uses the same column name and label as GroupNum in BusinessPartner.
        /// </summary>
        private readonly TableAdapterField m_GroupNum = new TableAdapterField(FieldsName.GroupNum, FieldsDescription.GroupNum, DbType.Int32);
        /// <summary>
        /// PayMethod is text built with 15, like PymCode in BusinessPartner, though the column
        /// names differ.
        /// </summary>
        private readonly TableAdapterField m_PayMethod = new TableAdapterField(FieldsName.PayMethod, FieldsDescription.PayMethod, 15);

        public BlanketAgreement() : base(Definition.TableName)
        { }

        public BlanketAgreement(string pDBName) : base(pDBName, Definition.TableName)
        { }

        public Int32 AbsID { get => m_AbsID.GetInt32(); set => m_AbsID.Value = value; }
        public Int32 GroupNum { get => m_GroupNum.GetInt32(); set => m_GroupNum.Value = value; }
        public String PayMethod { get => m_PayMethod.GetString(); set => m_PayMethod.Value = value; }
    }
}
