/*
 * Exposes one installment of a payment term as typed properties over TableAdapter. These are the
 * term code, the installment number, its month and day offsets as Int32, and its share as a
 * Decimal percentage.
 */
using System;
using System.Data;

namespace Nampula.DI.B1.PaymentTerms
{
    // parcelas de uma condição de pagamento (CTG1)
    public class PaymentTermsLine : TableAdapter
    {
        public struct Definition
        {
            public static readonly String TableName = "CTG1";
        }

        public struct FieldsName
        {
            public static readonly String CTGCode = "CTGCode";
            public static readonly String IntsNo = "IntsNo";
            public static readonly String InstMonth = "InstMonth";
            public static readonly String InstDays = "InstDays";
            public static readonly String InstPrcnt = "InstPrcnt";
        }

        /// <summary>
        /// These labels are private, and each is passed only as the second argument of its
        /// TableAdapterField.
        /// </summary>
        private struct FieldsDescription
        {
            public static readonly String CTGCode = "Condição de Pagamento";
            public static readonly String IntsNo = "Parcela";
            public static readonly String InstMonth = "Meses";
            public static readonly String InstDays = "Dias";
            public static readonly String InstPrcnt = "% da Parcela";
        }

        /// <summary>
        /// CTGCode and IntsNo are the only two fields here that pass true as the last argument. The
        /// term code is an Int32 with the same settings as GroupNum in PaymentTerm.
        /// </summary>
        private readonly TableAdapterField m_CTGCode = new TableAdapterField(FieldsName.CTGCode, FieldsDescription.CTGCode, DbType.Int32, 11, 0, true);
        private readonly TableAdapterField m_IntsNo = new TableAdapterField(FieldsName.IntsNo, FieldsDescription.IntsNo, DbType.Int32, 11, 0, true);
        private readonly TableAdapterField m_InstMonth = new TableAdapterField(FieldsName.InstMonth, FieldsDescription.InstMonth, DbType.Int32);
        private readonly TableAdapterField m_InstDays = new TableAdapterField(FieldsName.InstDays, FieldsDescription.InstDays, DbType.Int32);
        /// <summary>
        /// InstPrcnt is built with DbType.Decimal alone, without the 19 and 6 that the payment
        /// amounts in Payments.cs pass.
        /// </summary>
        private readonly TableAdapterField m_InstPrcnt = new TableAdapterField(FieldsName.InstPrcnt, FieldsDescription.InstPrcnt, DbType.Decimal);

        public PaymentTermsLine() : base(Definition.TableName)
        { }

        public PaymentTermsLine(string pDBName) : base(pDBName, Definition.TableName)
        { }

        public Int32 CTGCode { get => m_CTGCode.GetInt32(); set => m_CTGCode.Value = value; }
        /// <summary>
        /// The property and the column are both spelled IntsNo, while the label calls it the
        /// installment. Keep FieldsName.IntsNo exact, because that string, not the property name,
        /// is what TableAdapterField receives.
        /// </summary>
        public Int32 IntsNo { get => m_IntsNo.GetInt32(); set => m_IntsNo.Value = value; }
        public Int32 InstMonth { get => m_InstMonth.GetInt32(); set => m_InstMonth.Value = value; }
        public Int32 InstDays { get => m_InstDays.GetInt32(); set => m_InstDays.Value = value; }
        public Decimal InstPrcnt { get => m_InstPrcnt.GetDecimal(); set => m_InstPrcnt.Value = value; }
    }
}
