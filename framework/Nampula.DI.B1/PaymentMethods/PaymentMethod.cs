/*
 * Exposes one payment method row as two string properties over TableAdapter. They are backed by
 * TableAdapterField instances built from the FieldsName and FieldsDescription constants.
 */
using System;
using System.Data;

namespace Nampula.DI.B1.PaymentMethods
{
    // payment methods (OPYM)
    public class PaymentMethod : TableAdapter
    {
        public struct Definition
        {
            public static readonly String TableName = "OPYM";
        }

        public struct FieldsName
        {
            public static readonly String PayMethCod = "PayMethCod";
            public static readonly String BankTransf = "BankTransf";
        }

        private struct FieldsDescription
        {
            public static readonly String PayMethCod = "Código";
            public static readonly String BankTransf = "Transferência Bancária";
        }

        /// <summary>
        /// The code is a DbType.String field with 15, 0 and a final true. BankTransf uses the
        /// overload that takes only a number, 1.
        /// </summary>
        private readonly TableAdapterField m_PayMethCod = new TableAdapterField(FieldsName.PayMethCod, FieldsDescription.PayMethCod, DbType.String, 15, 0, true);
        private readonly TableAdapterField m_BankTransf = new TableAdapterField(FieldsName.BankTransf, FieldsDescription.BankTransf, 1);

        public PaymentMethod() : base(Definition.TableName)
        { }

        public PaymentMethod(string pDBName) : base(pDBName, Definition.TableName)
        { }

        public String PayMethCod { get => m_PayMethCod.GetString(); set => m_PayMethCod.Value = value; }
        /// <summary>
        /// BankTransf comes back as the raw one-character string through GetString. No conversion
        /// to bool is made here, so callers compare the text themselves.
        /// </summary>
        public String BankTransf { get => m_BankTransf.GetString(); set => m_BankTransf.Value = value; }
    }
}
