/*
 * Maps one row of the EventProcessEconfPag table onto typed C# properties through the Nampula.DI
 * TableAdapter base class. The row holds payment details: payment method, value and date, the tax
 * ids and states of the processor and beneficiary, the financial institution, the card operator,
 * the authorization number and a protocol. Each column is declared once as a private
 * TableAdapterField. Each field is built from a name in FieldsName and a label in
 * FieldsDescription. Each public property reads its field through a typed getter and writes it by
 * assigning the field's Value. The properties keep no state of their own, so a value that was set
 * is read back through the same field object.
 */
using Nampula.DI;
using System;
using System.Data;

namespace InvoiceOne.DI.Events
{
	/// <summary>
	/// The table name passed to the base comes from Definition, so renaming the table means
	/// changing only that one string.
	/// </summary>
	public class EventProcessEconfPag : TableAdapter
    {
        public struct Definition
        {
            public static readonly string TableName = "EventProcessEconfPag";
        }
        /// <summary>
        /// These are the column names used when building the fields. Every field below pairs an
        /// entry here with the FieldsDescription entry of the same name, so a new column needs an
        /// entry in both structs.
        /// </summary>
        public struct FieldsName
        {
            public static readonly string Id = "Id";
            public static readonly string EventId = "EventId";
            public static readonly string BatchId = "BatchId";
            public static readonly string nProt = "nProt";
            public static readonly string PaymentType = "PaymentType";
            public static readonly string PaymentIndicator = "PaymentIndicator";
            public static readonly string PaymentDescription = "PaymentDescription";
            public static readonly string PaymentValue = "PaymentValue";
            public static readonly string PaymentDate = "PaymentDate";
            public static readonly string CNPJProcessor = "CNPJProcessor";
            public static readonly string StateProcessor = "StateProcessor";
            public static readonly string FinancialInstitutionCNPJ = "FinancialInstitutionCNPJ";
            public static readonly string CardOperatorCode = "CardOperatorCode";
            public static readonly string TransactionAuthorizationNumber = "TransactionAuthorizationNumber";
            public static readonly string BeneficiaryCNPJ = "BeneficiaryCNPJ";
            public static readonly string BeneficiaryState = "BeneficiaryState";
            public static readonly string ProtocolNumber = "ProtocolNumber";
        }
        /// <summary>
        /// These are human-readable Portuguese labels for the columns. EventId and BatchId reuse
        /// the column name as their label.
        /// </summary>
        public struct FieldsDescription
        {
            public static readonly string Id = "Código";
            public static readonly string EventId = "EventId";
            public static readonly string BatchId = "BatchId";
            public static readonly string ProtocolNumber = "Protocolo";
            public static readonly string PaymentType = "Meio de Pagamento";
            public static readonly string PaymentIndicator = "Indicador de pagamento";
            public static readonly string PaymentDescription = "Descrição do meio de pagamento";
            public static readonly string PaymentValue = "Valor do Pagamento";
            public static readonly string PaymentDate = "Data do Pagamento";
            public static readonly string CNPJProcessor = "CNPJ do Processador de Pagamento";
            public static readonly string StateProcessor = "UF do Processador de Pagamento";
            public static readonly string FinancialInstitutionCNPJ = "CNPJ da Instituição Financeira";
            public static readonly string CardOperatorCode = "Código Operadora do Cartão";
            public static readonly string TransactionAuthorizationNumber = "Número de Autorização da Transação";
            public static readonly string BeneficiaryCNPJ = "CNPJ do Beneficiário";
            public static readonly string BeneficiaryState = "UF do Beneficiário";
        }
        /// <summary>
        /// Id is the only field built with arguments after its DbType, and its property reads it as
        /// a 64-bit value.
        /// </summary>
        private readonly TableAdapterField m_Id = new(FieldsName.Id, FieldsDescription.Id, DbType.Int64, 11, 0, true, true);
        private readonly TableAdapterField m_EventId = new(FieldsName.EventId, FieldsDescription.EventId, DbType.Int32);
        private readonly TableAdapterField m_BatchId = new(FieldsName.BatchId, FieldsDescription.BatchId, DbType.Int64);
        /// <summary>
        /// The fields built with a number instead of a DbType are exactly the ones whose properties
        /// read through GetString. The others declare Int32, Int64, Decimal or Date.
        /// </summary>
        private readonly TableAdapterField m_PaymentIndicator = new(FieldsName.PaymentIndicator, FieldsDescription.PaymentIndicator, 5);
        private readonly TableAdapterField m_PaymentType = new(FieldsName.PaymentType, FieldsDescription.PaymentType, DbType.Int32);
        private readonly TableAdapterField m_PaymentDescription = new(FieldsName.PaymentDescription, FieldsDescription.PaymentDescription, 60);
        private readonly TableAdapterField m_PaymentValue = new(FieldsName.PaymentValue, FieldsDescription.PaymentValue, DbType.Decimal);
        private readonly TableAdapterField m_PaymentDate = new(FieldsName.PaymentDate, FieldsDescription.PaymentDate, DbType.Date);
        private readonly TableAdapterField m_CNPJProcessor = new(FieldsName.CNPJProcessor, FieldsDescription.CNPJProcessor, 30);
        private readonly TableAdapterField m_StateProcessor = new(FieldsName.StateProcessor, FieldsDescription.StateProcessor, 2);
        private readonly TableAdapterField m_FinancialInstitutionCNPJ = new(FieldsName.FinancialInstitutionCNPJ, FieldsDescription.FinancialInstitutionCNPJ, 30);
        private readonly TableAdapterField m_CardOperatorCode = new(FieldsName.CardOperatorCode, FieldsDescription.CardOperatorCode, 5);
        private readonly TableAdapterField m_TransactionAuthorizationNumber = new(FieldsName.TransactionAuthorizationNumber, FieldsDescription.TransactionAuthorizationNumber, 128);
        private readonly TableAdapterField m_BeneficiaryCNPJ = new(FieldsName.BeneficiaryCNPJ, FieldsDescription.BeneficiaryCNPJ, 30);
        private readonly TableAdapterField m_BeneficiaryState = new(FieldsName.BeneficiaryState, FieldsDescription.BeneficiaryState, 2);
        private readonly TableAdapterField m_ProtocolNumber = new(FieldsName.ProtocolNumber, FieldsDescription.ProtocolNumber, 200);

        /// <summary>
        /// The constructor binds the instance to the table name from Definition. Its body is empty,
        /// so every property starts from its field as constructed above.
        /// </summary>
        public EventProcessEconfPag() : base(Definition.TableName, false)
        {
        }

        /// <summary>
        /// Each property is a thin pass-through. The getter converts the field's stored value with
        /// a typed Get method, and the setter stores the value as given. This class adds no checks
        /// or trimming of its own.
        /// </summary>
        public long Id 
        { 
            get => m_Id.GetInt64(); 
            set => m_Id.Value = value;
        }

        public long EventId 
        { 
            get => m_EventId.GetInt64(); 
            set => m_EventId.Value = value;
        }

        /// <summary>
        /// PaymentType is the only property read as a 32-bit integer, through GetInt32, matching
        /// its Int32 field declaration.
        /// </summary>
        public int PaymentType 
        { 
            get => m_PaymentType.GetInt32(); 
            set => m_PaymentType.Value = value;
        }

        public string PaymentDescription 
        { 
            get => m_PaymentDescription.GetString(); 
            set => m_PaymentDescription.Value = value;
        }

        /// <summary>
        /// PaymentValue stays decimal from the Decimal column type through GetDecimal, so amounts
        /// are not passed through floating point in this class.
        /// </summary>
        public decimal PaymentValue 
        { 
            get => m_PaymentValue.GetDecimal(); 
            set => m_PaymentValue.Value = value;
        }

        /// <summary>
        /// The column is declared as DbType.Date and read back through GetDateTime, so callers
        /// receive a DateTime value.
        /// </summary>
        public DateTime PaymentDate 
        { 
            get => m_PaymentDate.GetDateTime(); 
            set => m_PaymentDate.Value = value;
        }

        public string PaymentIndicator 
        { 
            get => m_PaymentIndicator.GetString(); 
            set => m_PaymentIndicator.Value = value;
        }

        public long BatchId 
        { 
            get => m_BatchId.GetInt64(); 
            set => m_BatchId.Value = value;
        }

        /// <summary>
        /// CNPJProcessor, FinancialInstitutionCNPJ and BeneficiaryCNPJ are kept as strings rather
        /// than numbers, matching their text field declarations built with 30.
        /// </summary>
        public string CNPJProcessor 
        { 
            get => m_CNPJProcessor.GetString(); 
            set => m_CNPJProcessor.Value = value;
        }

        public string StateProcessor 
        { 
            get => m_StateProcessor.GetString(); 
            set => m_StateProcessor.Value = value;
        }

        public string FinancialInstitutionCNPJ 
        { 
            get => m_FinancialInstitutionCNPJ.GetString(); 
            set => m_FinancialInstitutionCNPJ.Value = value;
        }

        public string CardOperatorCode 
        { 
            get => m_CardOperatorCode.GetString(); 
            set => m_CardOperatorCode.Value = value;
        }

        /// <summary>
        /// TransactionAuthorizationNumber is built with 128, which is larger than any other text
        /// field except ProtocolNumber.
        /// </summary>
        public string TransactionAuthorizationNumber 
        { 
            get => m_TransactionAuthorizationNumber.GetString(); 
            set => m_TransactionAuthorizationNumber.Value = value;
        }

        public string BeneficiaryCNPJ 
        { 
            get => m_BeneficiaryCNPJ.GetString(); 
            set => m_BeneficiaryCNPJ.Value = value;
        }
        /// <summary>
        /// ProtocolNumber is built with 200, the largest number among the text fields. It takes the
        /// label Protocolo from FieldsDescription.
        /// </summary>
        public string ProtocolNumber
		{
            get => m_ProtocolNumber.GetString(); 
            set => m_ProtocolNumber.Value = value;
        }

        /// <summary>
        /// BeneficiaryState, like StateProcessor, is built with 2 and read as a string.
        /// </summary>
        public string BeneficiaryState 
        { 
            get => m_BeneficiaryState.GetString(); 
            set => m_BeneficiaryState.Value = value;
        }
    }
}
