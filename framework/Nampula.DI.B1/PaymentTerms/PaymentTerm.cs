/*
 * Exposes one payment term row as four Int32 properties over TableAdapter: the term's code, its
 * added months, its added days and its installment count. Each is read through GetInt32 and
 * written through its TableAdapterField's Value.
 */
using System;
using System.Data;

namespace Nampula.DI.B1.PaymentTerms
{
    // payment terms (OCTG)
    public class PaymentTerm : TableAdapter
    {
        public struct Definition
        {
            public static readonly String TableName = "OCTG";
        }

        public struct FieldsName
        {
            public static readonly String GroupNum = "GroupNum";
            public static readonly String ExtraMonth = "ExtraMonth";
            public static readonly String ExtraDays = "ExtraDays";
            public static readonly String InstNum = "InstNum";
        }

        private struct FieldsDescription
        {
            public static readonly String GroupNum = "Código";
            public static readonly String ExtraMonth = "Meses Adicionais";
            public static readonly String ExtraDays = "Dias Adicionais";
            public static readonly String InstNum = "Nº de Parcelas";
        }

        /// <summary>
        /// GroupNum alone passes a size, a scale and true. The other three pass only DbType.Int32.
        /// </summary>
        private readonly TableAdapterField m_GroupNum = new TableAdapterField(FieldsName.GroupNum, FieldsDescription.GroupNum, DbType.Int32, 11, 0, true);
        private readonly TableAdapterField m_ExtraMonth = new TableAdapterField(FieldsName.ExtraMonth, FieldsDescription.ExtraMonth, DbType.Int32);
        private readonly TableAdapterField m_ExtraDays = new TableAdapterField(FieldsName.ExtraDays, FieldsDescription.ExtraDays, DbType.Int32);
        private readonly TableAdapterField m_InstNum = new TableAdapterField(FieldsName.InstNum, FieldsDescription.InstNum, DbType.Int32);

        /// <summary>
        /// Both constructors hand Definition.TableName to the base; the second one also passes
        /// pDBName ahead of it.
        /// </summary>
        public PaymentTerm() : base(Definition.TableName)
        { }

        public PaymentTerm(string pDBName) : base(pDBName, Definition.TableName)
        { }

        public Int32 GroupNum { get => m_GroupNum.GetInt32(); set => m_GroupNum.Value = value; }
        /// <summary>
        /// The month, day and installment numbers are stored exactly as given. Nothing in this
        /// class checks their range or turns months and days into a due date.
        /// </summary>
        public Int32 ExtraMonth { get => m_ExtraMonth.GetInt32(); set => m_ExtraMonth.Value = value; }
        public Int32 ExtraDays { get => m_ExtraDays.GetInt32(); set => m_ExtraDays.Value = value; }
        public Int32 InstNum { get => m_InstNum.GetInt32(); set => m_InstNum.Value = value; }
    }
}
