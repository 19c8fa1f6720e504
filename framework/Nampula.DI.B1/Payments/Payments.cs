// Tabelas de pagamento do SAP Business One que o grupo de pagamento da NF-e lê.
using System;
using System.Data;

namespace Nampula.DI.B1.Payments
{
    // incoming payments (ORCT)
    public class IncomingPayment : TableAdapter
    {
        /// <summary>
        /// Both constructors pass this TableName to the base, so this one string alone decides
        /// which table an IncomingPayment addresses.
        /// </summary>
        public struct Definition
        {
            public static readonly String TableName = "ORCT";
        }

        /// <summary>
        /// These strings, not the property names, are what each TableAdapterField receives as its
        /// column name.
        /// </summary>
        public struct FieldsName
        {
            public static readonly String DocEntry = "DocEntry";
            public static readonly String DocNum = "DocNum";
            public static readonly String CashSum = "CashSum";
            public static readonly String CheckSum = "CheckSum";
            public static readonly String CreditSum = "CreditSum";
            public static readonly String TrsfrSum = "TrsfrSum";
            public static readonly String BoeSum = "BoeSum";
            public static readonly String Canceled = "Canceled";
        }

        /// <summary>
        /// These Portuguese labels are private to the class and used only as the second
        /// TableAdapterField argument. The five Sum labels name the cash, check, card, transfer and
        /// boleto totals.
        /// </summary>
        private struct FieldsDescription
        {
            public static readonly String DocEntry = "Nº Interno";
            public static readonly String DocNum = "Número";
            public static readonly String CashSum = "Total em Dinheiro";
            public static readonly String CheckSum = "Total em Cheque";
            public static readonly String CreditSum = "Total em Cartão";
            public static readonly String TrsfrSum = "Total em Transferência";
            public static readonly String BoeSum = "Total em Boleto";
            public static readonly String Canceled = "Cancelado";
        }

        /// <summary>
        /// DocEntry is the only field here with a final true. DocNum has the same type and size but
        /// passes false.
        /// </summary>
        private readonly TableAdapterField m_DocEntry = new TableAdapterField(FieldsName.DocEntry, FieldsDescription.DocEntry, DbType.Int32, 11, 0, true);
        private readonly TableAdapterField m_DocNum = new TableAdapterField(FieldsName.DocNum, FieldsDescription.DocNum, DbType.Int32, 11, 0, false);
        /// <summary>
        /// All five amounts use DbType.Decimal with 19 and 6. Each is held in its own field, and
        /// this class does not add them into a payment total.
        /// </summary>
        private readonly TableAdapterField m_CashSum = new TableAdapterField(FieldsName.CashSum, FieldsDescription.CashSum, DbType.Decimal, 19, 6);
        private readonly TableAdapterField m_CheckSum = new TableAdapterField(FieldsName.CheckSum, FieldsDescription.CheckSum, DbType.Decimal, 19, 6);
        private readonly TableAdapterField m_CreditSum = new TableAdapterField(FieldsName.CreditSum, FieldsDescription.CreditSum, DbType.Decimal, 19, 6);
        private readonly TableAdapterField m_TrsfrSum = new TableAdapterField(FieldsName.TrsfrSum, FieldsDescription.TrsfrSum, DbType.Decimal, 19, 6);
        private readonly TableAdapterField m_BoeSum = new TableAdapterField(FieldsName.BoeSum, FieldsDescription.BoeSum, DbType.Decimal, 19, 6);
        /// <summary>
        /// Canceled uses the overload that takes only a size, 1, and its getter returns that raw
        /// string. Callers compare the flag text themselves.
        /// </summary>
        private readonly TableAdapterField m_Canceled = new TableAdapterField(FieldsName.Canceled, FieldsDescription.Canceled, 1);

        public IncomingPayment() : base(Definition.TableName)
        { }

        /// <summary>
        /// pDBName is handed to the base ahead of the table name, while the parameterless form
        /// passes the table name alone.
        /// </summary>
        public IncomingPayment(string pDBName) : base(pDBName, Definition.TableName)
        { }

        public Int32 DocEntry { get => m_DocEntry.GetInt32(); set => m_DocEntry.Value = value; }
        public Int32 DocNum { get => m_DocNum.GetInt32(); set => m_DocNum.Value = value; }
        /// <summary>
        /// The amount getters go through GetDecimal, and the setters store the Decimal into the
        /// field's Value.
        /// </summary>
        public Decimal CashSum { get => m_CashSum.GetDecimal(); set => m_CashSum.Value = value; }
        public Decimal CheckSum { get => m_CheckSum.GetDecimal(); set => m_CheckSum.Value = value; }
        public Decimal CreditSum { get => m_CreditSum.GetDecimal(); set => m_CreditSum.Value = value; }
        public Decimal TrsfrSum { get => m_TrsfrSum.GetDecimal(); set => m_TrsfrSum.Value = value; }
        public Decimal BoeSum { get => m_BoeSum.GetDecimal(); set => m_BoeSum.Value = value; }
        public String Canceled { get => m_Canceled.GetString(); set => m_Canceled.Value = value; }
    }

    // documentos pagos por um contas a receber (RCT2)
    public class IncomingPaymentLine : TableAdapter
    {
        public struct Definition
        {
            public static readonly String TableName = "RCT2";
        }

        /// <summary>
        /// DocNum and DocEntry reuse IncomingPayment's column names but with other roles. According
        /// to the labels, DocNum here is the payment number and DocEntry is the paid document's
        /// internal number.
        /// </summary>
        public struct FieldsName
        {
            public static readonly String DocNum = "DocNum";
            public static readonly String InvoiceId = "InvoiceId";
            public static readonly String DocEntry = "DocEntry";
            public static readonly String InvType = "InvType";
            public static readonly String SumApplied = "SumApplied";
        }

        private struct FieldsDescription
        {
            public static readonly String DocNum = "Nº do Pagamento";
            public static readonly String InvoiceId = "Linha";
            public static readonly String DocEntry = "Nº Interno do Documento";
            public static readonly String InvType = "Tipo do Documento";
            public static readonly String SumApplied = "Valor Aplicado";
        }

        /// <summary>
        /// DocNum and InvoiceId pass true as the last argument, and DocEntry and InvType pass
        /// false; all four are Int32 with 11 and 0.
        /// </summary>
        private readonly TableAdapterField m_DocNum = new TableAdapterField(FieldsName.DocNum, FieldsDescription.DocNum, DbType.Int32, 11, 0, true);
        private readonly TableAdapterField m_InvoiceId = new TableAdapterField(FieldsName.InvoiceId, FieldsDescription.InvoiceId, DbType.Int32, 11, 0, true);
        private readonly TableAdapterField m_DocEntry = new TableAdapterField(FieldsName.DocEntry, FieldsDescription.DocEntry, DbType.Int32, 11, 0, false);
        /// <summary>
        /// InvType is kept as a plain Int32, and this class has no mapping of its values to
        /// document kinds.
        /// </summary>
        private readonly TableAdapterField m_InvType = new TableAdapterField(FieldsName.InvType, FieldsDescription.InvType, DbType.Int32, 11, 0, false);
        /// <summary>
        /// SumApplied holds the amount applied to this one document, using the same Decimal 19 and
        /// 6 settings as the header totals.
        /// </summary>
        private readonly TableAdapterField m_SumApplied = new TableAdapterField(FieldsName.SumApplied, FieldsDescription.SumApplied, DbType.Decimal, 19, 6);

        public IncomingPaymentLine() : base(Definition.TableName)
        { }

        public IncomingPaymentLine(string pDBName) : base(pDBName, Definition.TableName)
        { }

        public Int32 DocNum { get => m_DocNum.GetInt32(); set => m_DocNum.Value = value; }
        public Int32 InvoiceId { get => m_InvoiceId.GetInt32(); set => m_InvoiceId.Value = value; }
        /// <summary>
        /// DocEntry here is the paid document's internal number, not the payment's; the payment's
        /// own DocEntry is in IncomingPayment.
        /// </summary>
        public Int32 DocEntry { get => m_DocEntry.GetInt32(); set => m_DocEntry.Value = value; }
        public Int32 InvType { get => m_InvType.GetInt32(); set => m_InvType.Value = value; }
        /// <summary>
        /// This getter returns the amount for this line only. The payment's totals per means are
        /// the Sum properties of IncomingPayment.
        /// </summary>
        public Decimal SumApplied { get => m_SumApplied.GetDecimal(); set => m_SumApplied.Value = value; }
    }

    // comprovantes de cartão de crédito de um contas a receber (RCT3)
    public class IncomingPaymentCreditVourchers : TableAdapter
    {
        public struct Definition
        {
            public static readonly String TableName = "RCT3";
        }

        /// <summary>
        /// CreditCard has the same column name and Int32 type as the code in CreditCards, the class
        /// in this file that also holds CardName.
        /// </summary>
        public struct FieldsName
        {
            public static readonly String DocNum = "DocNum";
            public static readonly String LineID = "LineID";
            public static readonly String CreditCard = "CreditCard";
            public static readonly String CreditSum = "CreditSum";
            public static readonly String VoucherNum = "VoucherNum";
        }

        /// <summary>
        /// These labels match those of OutgoingPaymentsCreditVouchers one for one; only the table
        /// and the class differ.
        /// </summary>
        private struct FieldsDescription
        {
            public static readonly String DocNum = "Nº do Pagamento";
            public static readonly String LineID = "Linha";
            public static readonly String CreditCard = "Cartão de Crédito";
            public static readonly String CreditSum = "Valor";
            public static readonly String VoucherNum = "Nº do Comprovante";
        }

        /// <summary>
        /// DocNum and LineID carry the final true, while CreditCard passes false with the same
        /// Int32 settings.
        /// </summary>
        private readonly TableAdapterField m_DocNum = new TableAdapterField(FieldsName.DocNum, FieldsDescription.DocNum, DbType.Int32, 11, 0, true);
        private readonly TableAdapterField m_LineID = new TableAdapterField(FieldsName.LineID, FieldsDescription.LineID, DbType.Int32, 11, 0, true);
        private readonly TableAdapterField m_CreditCard = new TableAdapterField(FieldsName.CreditCard, FieldsDescription.CreditCard, DbType.Int32, 11, 0, false);
        /// <summary>
        /// CreditSum is the amount of this one voucher line, Decimal 19 and 6. It is separate from
        /// the header's CreditSum in IncomingPayment.
        /// </summary>
        private readonly TableAdapterField m_CreditSum = new TableAdapterField(FieldsName.CreditSum, FieldsDescription.CreditSum, DbType.Decimal, 19, 6);
        /// <summary>
        /// VoucherNum is a string of size 20, built through the overload without a DbType.
        /// </summary>
        private readonly TableAdapterField m_VoucherNum = new TableAdapterField(FieldsName.VoucherNum, FieldsDescription.VoucherNum, 20);

        public IncomingPaymentCreditVourchers() : base(Definition.TableName)
        { }

        public IncomingPaymentCreditVourchers(string pDBName) : base(pDBName, Definition.TableName)
        { }

        /// <summary>
        /// According to its label, DocNum ties the voucher to its payment, and LineID numbers the
        /// vouchers within that payment.
        /// </summary>
        public Int32 DocNum { get => m_DocNum.GetInt32(); set => m_DocNum.Value = value; }
        public Int32 LineID { get => m_LineID.GetInt32(); set => m_LineID.Value = value; }
        public Int32 CreditCard { get => m_CreditCard.GetInt32(); set => m_CreditCard.Value = value; }
        public Decimal CreditSum { get => m_CreditSum.GetDecimal(); set => m_CreditSum.Value = value; }
        public String VoucherNum { get => m_VoucherNum.GetString(); set => m_VoucherNum.Value = value; }
    }

    // outgoing payments (OVPM)
    public class OutgoingPayments : TableAdapter
    {
        /// <summary>
        /// Only this TableName separates the class from IncomingPayment. The columns, types, sizes
        /// and labels are copied one for one, so a change to one class is not seen by the other.
        /// </summary>
        public struct Definition
        {
            public static readonly String TableName = "OVPM";
        }

        public struct FieldsName
        {
            public static readonly String DocEntry = "DocEntry";
            public static readonly String DocNum = "DocNum";
            public static readonly String CashSum = "CashSum";
            public static readonly String CheckSum = "CheckSum";
            public static readonly String CreditSum = "CreditSum";
            public static readonly String TrsfrSum = "TrsfrSum";
            public static readonly String BoeSum = "BoeSum";
            public static readonly String Canceled = "Canceled";
        }

        private struct FieldsDescription
        {
            public static readonly String DocEntry = "Nº Interno";
            public static readonly String DocNum = "Número";
            public static readonly String CashSum = "Total em Dinheiro";
            public static readonly String CheckSum = "Total em Cheque";
            public static readonly String CreditSum = "Total em Cartão";
            public static readonly String TrsfrSum = "Total em Transferência";
            public static readonly String BoeSum = "Total em Boleto";
            public static readonly String Canceled = "Cancelado";
        }

        /// <summary>
        /// As in IncomingPayment, DocEntry alone passes true and DocNum passes false.
        /// </summary>
        private readonly TableAdapterField m_DocEntry = new TableAdapterField(FieldsName.DocEntry, FieldsDescription.DocEntry, DbType.Int32, 11, 0, true);
        private readonly TableAdapterField m_DocNum = new TableAdapterField(FieldsName.DocNum, FieldsDescription.DocNum, DbType.Int32, 11, 0, false);
        /// <summary>
        /// The five amounts again use Decimal with 19 and 6, and each stays in its own field.
        /// </summary>
        private readonly TableAdapterField m_CashSum = new TableAdapterField(FieldsName.CashSum, FieldsDescription.CashSum, DbType.Decimal, 19, 6);
        private readonly TableAdapterField m_CheckSum = new TableAdapterField(FieldsName.CheckSum, FieldsDescription.CheckSum, DbType.Decimal, 19, 6);
        private readonly TableAdapterField m_CreditSum = new TableAdapterField(FieldsName.CreditSum, FieldsDescription.CreditSum, DbType.Decimal, 19, 6);
        private readonly TableAdapterField m_TrsfrSum = new TableAdapterField(FieldsName.TrsfrSum, FieldsDescription.TrsfrSum, DbType.Decimal, 19, 6);
        private readonly TableAdapterField m_BoeSum = new TableAdapterField(FieldsName.BoeSum, FieldsDescription.BoeSum, DbType.Decimal, 19, 6);
        /// <summary>
        /// Canceled is a raw string field with size 1, read back unchanged through GetString.
        /// </summary>
        private readonly TableAdapterField m_Canceled = new TableAdapterField(FieldsName.Canceled, FieldsDescription.Canceled, 1);

        public OutgoingPayments() : base(Definition.TableName)
        { }

        /// <summary>
        /// pDBName goes to the base before the table name; without it, only the table name is
        /// passed.
        /// </summary>
        public OutgoingPayments(string pDBName) : base(pDBName, Definition.TableName)
        { }

        public Int32 DocEntry { get => m_DocEntry.GetInt32(); set => m_DocEntry.Value = value; }
        public Int32 DocNum { get => m_DocNum.GetInt32(); set => m_DocNum.Value = value; }
        public Decimal CashSum { get => m_CashSum.GetDecimal(); set => m_CashSum.Value = value; }
        public Decimal CheckSum { get => m_CheckSum.GetDecimal(); set => m_CheckSum.Value = value; }
        public Decimal CreditSum { get => m_CreditSum.GetDecimal(); set => m_CreditSum.Value = value; }
        public Decimal TrsfrSum { get => m_TrsfrSum.GetDecimal(); set => m_TrsfrSum.Value = value; }
        public Decimal BoeSum { get => m_BoeSum.GetDecimal(); set => m_BoeSum.Value = value; }
        public String Canceled { get => m_Canceled.GetString(); set => m_Canceled.Value = value; }
    }

    // documentos pagos por um contas a pagar (VPM2)
    public class OutgoingPaymentsLine : TableAdapter
    {
        /// <summary>
        /// This class has the same layout as IncomingPaymentLine but its own table. The two classes
        /// share no code, so a column change has to be made in both.
        /// </summary>
        public struct Definition
        {
            public static readonly String TableName = "VPM2";
        }

        /// <summary>
        /// As the labels show, DocNum names the payment and DocEntry names the paid document; these
        /// are not the header's DocNum and DocEntry.
        /// </summary>
        public struct FieldsName
        {
            public static readonly String DocNum = "DocNum";
            public static readonly String InvoiceId = "InvoiceId";
            public static readonly String DocEntry = "DocEntry";
            public static readonly String InvType = "InvType";
            public static readonly String SumApplied = "SumApplied";
        }

        private struct FieldsDescription
        {
            public static readonly String DocNum = "Nº do Pagamento";
            public static readonly String InvoiceId = "Linha";
            public static readonly String DocEntry = "Nº Interno do Documento";
            public static readonly String InvType = "Tipo do Documento";
            public static readonly String SumApplied = "Valor Aplicado";
        }

        /// <summary>
        /// DocNum and InvoiceId pass true, while DocEntry and InvType pass false.
        /// </summary>
        private readonly TableAdapterField m_DocNum = new TableAdapterField(FieldsName.DocNum, FieldsDescription.DocNum, DbType.Int32, 11, 0, true);
        private readonly TableAdapterField m_InvoiceId = new TableAdapterField(FieldsName.InvoiceId, FieldsDescription.InvoiceId, DbType.Int32, 11, 0, true);
        private readonly TableAdapterField m_DocEntry = new TableAdapterField(FieldsName.DocEntry, FieldsDescription.DocEntry, DbType.Int32, 11, 0, false);
        private readonly TableAdapterField m_InvType = new TableAdapterField(FieldsName.InvType, FieldsDescription.InvType, DbType.Int32, 11, 0, false);
        /// <summary>
        /// SumApplied is the part of the payment set against this one document, Decimal 19 and 6.
        /// </summary>
        private readonly TableAdapterField m_SumApplied = new TableAdapterField(FieldsName.SumApplied, FieldsDescription.SumApplied, DbType.Decimal, 19, 6);

        public OutgoingPaymentsLine() : base(Definition.TableName)
        { }

        public OutgoingPaymentsLine(string pDBName) : base(pDBName, Definition.TableName)
        { }

        public Int32 DocNum { get => m_DocNum.GetInt32(); set => m_DocNum.Value = value; }
        public Int32 InvoiceId { get => m_InvoiceId.GetInt32(); set => m_InvoiceId.Value = value; }
        public Int32 DocEntry { get => m_DocEntry.GetInt32(); set => m_DocEntry.Value = value; }
        /// <summary>
        /// InvType returns the stored number as it is; this class gives its values no meaning.
        /// </summary>
        public Int32 InvType { get => m_InvType.GetInt32(); set => m_InvType.Value = value; }
        public Decimal SumApplied { get => m_SumApplied.GetDecimal(); set => m_SumApplied.Value = value; }
    }

    // comprovantes de cartão de crédito de um contas a pagar (VPM3)
    public class OutgoingPaymentsCreditVouchers : TableAdapter
    {
        /// <summary>
        /// This class mirrors IncomingPaymentCreditVourchers column for column, with its own table
        /// name.
        /// </summary>
        public struct Definition
        {
            public static readonly String TableName = "VPM3";
        }

        /// <summary>
        /// CreditCard is the Int32 code whose name and type are shared with CreditCards.
        /// </summary>
        public struct FieldsName
        {
            public static readonly String DocNum = "DocNum";
            public static readonly String LineID = "LineID";
            public static readonly String CreditCard = "CreditCard";
            public static readonly String CreditSum = "CreditSum";
            public static readonly String VoucherNum = "VoucherNum";
        }

        private struct FieldsDescription
        {
            public static readonly String DocNum = "Nº do Pagamento";
            public static readonly String LineID = "Linha";
            public static readonly String CreditCard = "Cartão de Crédito";
            public static readonly String CreditSum = "Valor";
            public static readonly String VoucherNum = "Nº do Comprovante";
        }

        /// <summary>
        /// DocNum and LineID are the fields that pass true, while CreditCard passes false.
        /// </summary>
        private readonly TableAdapterField m_DocNum = new TableAdapterField(FieldsName.DocNum, FieldsDescription.DocNum, DbType.Int32, 11, 0, true);
        private readonly TableAdapterField m_LineID = new TableAdapterField(FieldsName.LineID, FieldsDescription.LineID, DbType.Int32, 11, 0, true);
        private readonly TableAdapterField m_CreditCard = new TableAdapterField(FieldsName.CreditCard, FieldsDescription.CreditCard, DbType.Int32, 11, 0, false);
        private readonly TableAdapterField m_CreditSum = new TableAdapterField(FieldsName.CreditSum, FieldsDescription.CreditSum, DbType.Decimal, 19, 6);
        /// <summary>
        /// VoucherNum is a string field of size 20, and CreditSum above is this voucher's own
        /// amount.
        /// </summary>
        private readonly TableAdapterField m_VoucherNum = new TableAdapterField(FieldsName.VoucherNum, FieldsDescription.VoucherNum, 20);

        public OutgoingPaymentsCreditVouchers() : base(Definition.TableName)
        { }

        public OutgoingPaymentsCreditVouchers(string pDBName) : base(pDBName, Definition.TableName)
        { }

        /// <summary>
        /// As in the incoming class, DocNum is the payment number and LineID is the voucher's line.
        /// </summary>
        public Int32 DocNum { get => m_DocNum.GetInt32(); set => m_DocNum.Value = value; }
        public Int32 LineID { get => m_LineID.GetInt32(); set => m_LineID.Value = value; }
        public Int32 CreditCard { get => m_CreditCard.GetInt32(); set => m_CreditCard.Value = value; }
        public Decimal CreditSum { get => m_CreditSum.GetDecimal(); set => m_CreditSum.Value = value; }
        public String VoucherNum { get => m_VoucherNum.GetString(); set => m_VoucherNum.Value = value; }
    }

    // credit cards (OCRC)
    public class CreditCards : TableAdapter
    {
        /// <summary>
        /// CreditCard here has the same name and Int32 type as the CreditCard column of both
        /// voucher classes above.
        /// </summary>
        public struct Definition
        {
            public static readonly String TableName = "OCRC";
        }

        public struct FieldsName
        {
            public static readonly String CreditCard = "CreditCard";
            public static readonly String CardName = "CardName";
        }

        private struct FieldsDescription
        {
            public static readonly String CreditCard = "Código";
            public static readonly String CardName = "Nome do Cartão";
        }

        /// <summary>
        /// CreditCard passes true as the last argument, and CardName uses the size-only overload
        /// with 100.
        /// </summary>
        private readonly TableAdapterField m_CreditCard = new TableAdapterField(FieldsName.CreditCard, FieldsDescription.CreditCard, DbType.Int32, 11, 0, true);
        private readonly TableAdapterField m_CardName = new TableAdapterField(FieldsName.CardName, FieldsDescription.CardName, 100);

        public CreditCards() : base(Definition.TableName)
        { }

        public CreditCards(string pDBName) : base(pDBName, Definition.TableName)
        { }

        public Int32 CreditCard { get => m_CreditCard.GetInt32(); set => m_CreditCard.Value = value; }
        /// <summary>
        /// CardName comes back as a plain string through GetString.
        /// </summary>
        public String CardName { get => m_CardName.GetString(); set => m_CardName.Value = value; }
    }
}
