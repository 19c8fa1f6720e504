/*
 * Maps one row of the EconfGeracaoLoteImport table onto the Nampula.DI TableAdapter. Each column
 * is a TableAdapterField built from a name in FieldsName and a label in FieldsDescription, and
 * typed properties read and write those fields. ToLinha copies the row into a plain
 * EconfGeracaoLoteLinha. FromLinha and AplicarLinha go the other way, filling a new or existing
 * row from a line. Payment dates always pass through NormalizarDataParaSql on the way in, so a
 * default or pre-1753 date is stored as today and the time of day is dropped. CompanyId,
 * DateImport and UserName are not part of the line type: only CompanyId is set here, by FromLinha.
 */
using System;
using System.Data;
using System.Text;
using Nampula.DI;

namespace InvoiceOne.DI.Events.Econf
{
    public class EconfGeracaoLoteImport : TableAdapter
    {
        /// <summary>
        /// Holds the table name handed to the base constructor, so every instance of this adapter
        /// targets the same table.
        /// </summary>
        public struct Definition
        {
            public static readonly string TableName = "EconfGeracaoLoteImport";
        }

        /// <summary>
        /// Column names as they appear in the table; each string is passed as the name of the
        /// matching TableAdapterField below.
        /// </summary>
        public struct FieldsName
        {
            #region Squema Save
            public static readonly String Id = "Id";
            public static readonly String CompanyId = "CompanyId";
            public static readonly String ProcessBatchId = "ProcessBatchId";
            public static readonly String KeyNfe = "KeyNfe";
            public static readonly String Serial = "Serial";
            public static readonly String PaymentType = "PaymentType";
            public static readonly String PaymentIndicator = "PaymentIndicator";
            public static readonly String PaymentDescription = "PaymentDescription";
            public static readonly String PaymentValue = "PaymentValue";
            public static readonly String PaymentDate = "PaymentDate";
            public static readonly String CNPJProcessor = "CNPJProcessor";
            public static readonly String StateProcessor = "StateProcessor";
            public static readonly String FinancialInstitutionCNPJ = "FinancialInstitutionCNPJ";
            public static readonly String CardOperatorCode = "CardOperatorCode";
            public static readonly String TransactionAuthorizationNumber = "TransactionAuthorizationNumber";
            public static readonly String BeneficiaryCNPJ = "BeneficiaryCNPJ";
            public static readonly String BeneficiaryState = "BeneficiaryState";
            public static readonly String DateImport = "DateImport";
            public static readonly String UserName = "UserName";
            #endregion Squema Save
        }

        /// <summary>
        /// Portuguese labels for each column, passed as the description argument of the matching
        /// TableAdapterField; they are text for display, not column names.
        /// </summary>
        public struct FieldsDescription
        {
            #region Tabela Save
            public static readonly String Id = "Código";
            public static readonly String CompanyId = "Empresa";
            public static readonly String ProcessBatchId = "Lote da Nota Fiscal";
            public static readonly String KeyNfe = "Chave da NFe";
            public static readonly String Serial = "Número da Nota";
            public static readonly String PaymentType = "Meio de Pagamento";
            public static readonly String PaymentIndicator = "Indicador de pagamento";
            public static readonly String PaymentDescription = "Descrição do meio de pagamento";
            public static readonly String PaymentValue = "Valor do Pagamento";
            public static readonly String PaymentDate = "Data do Pagamento";
            public static readonly String CNPJProcessor = "CNPJ do Processador de Pagamento";
            public static readonly String StateProcessor = "UF do Processador de Pagamento";
            public static readonly String FinancialInstitutionCNPJ = "CNPJ da Instituição Financeira";
            public static readonly String CardOperatorCode = "Código Operadora do Cartão";
            public static readonly String TransactionAuthorizationNumber = "Número de Autorização da Transação";
            public static readonly String BeneficiaryCNPJ = "CNPJ do Beneficiário";
            public static readonly String BeneficiaryState = "UF do Beneficiário";
            public static readonly String DateImport = "Data da importação";
            public static readonly String UserName = "Usuário";
            #endregion Tabela Save
        }

        #region Fields
        /// <summary>
        /// Id is the only field built with the extra arguments 11, 0, true, true; the other typed
        /// columns pass just a name, a label and a DbType.
        /// </summary>
        private readonly TableAdapterField m_Id = new TableAdapterField(FieldsName.Id, FieldsDescription.Id, DbType.Int64, 11, 0, true, true);
        private readonly TableAdapterField m_CompanyId = new TableAdapterField(FieldsName.CompanyId, FieldsDescription.CompanyId, DbType.Int32);
        private readonly TableAdapterField m_ProcessBatchId = new TableAdapterField(FieldsName.ProcessBatchId, FieldsDescription.ProcessBatchId, DbType.Int64);
        /// <summary>
        /// String columns are declared with a number in place of a DbType: 60 here, 2 for the two
        /// state columns and 200 for UserName. The property setters pass strings through as given
        /// and do not cut them to these sizes.
        /// </summary>
        private readonly TableAdapterField m_KeyNfe = new TableAdapterField(FieldsName.KeyNfe, FieldsDescription.KeyNfe, 60);
        private readonly TableAdapterField m_Serial = new TableAdapterField(FieldsName.Serial, FieldsDescription.Serial, DbType.Int32);
        private readonly TableAdapterField m_PaymentIndicator = new TableAdapterField(FieldsName.PaymentIndicator, FieldsDescription.PaymentIndicator, 5);
        private readonly TableAdapterField m_PaymentType = new TableAdapterField(FieldsName.PaymentType, FieldsDescription.PaymentType, DbType.Int32);
        private readonly TableAdapterField m_PaymentDescription = new TableAdapterField(FieldsName.PaymentDescription, FieldsDescription.PaymentDescription, 60);
        private readonly TableAdapterField m_PaymentValue = new TableAdapterField(FieldsName.PaymentValue, FieldsDescription.PaymentValue, DbType.Decimal);
        /// <summary>
        /// Declared as DbType.Date, unlike DateImport, which is DateTime; this matches
        /// NormalizarDataParaSql keeping only the date part.
        /// </summary>
        private readonly TableAdapterField m_PaymentDate = new TableAdapterField(FieldsName.PaymentDate, FieldsDescription.PaymentDate, DbType.Date);
        private readonly TableAdapterField m_CNPJProcessor = new TableAdapterField(FieldsName.CNPJProcessor, FieldsDescription.CNPJProcessor, 30);
        private readonly TableAdapterField m_StateProcessor = new TableAdapterField(FieldsName.StateProcessor, FieldsDescription.StateProcessor, 2);
        private readonly TableAdapterField m_FinancialInstitutionCNPJ = new TableAdapterField(FieldsName.FinancialInstitutionCNPJ, FieldsDescription.FinancialInstitutionCNPJ, 30);
        private readonly TableAdapterField m_CardOperatorCode = new TableAdapterField(FieldsName.CardOperatorCode, FieldsDescription.CardOperatorCode, 5);
        private readonly TableAdapterField m_TransactionAuthorizationNumber = new TableAdapterField(FieldsName.TransactionAuthorizationNumber, FieldsDescription.TransactionAuthorizationNumber, 128);
        private readonly TableAdapterField m_BeneficiaryCNPJ = new TableAdapterField(FieldsName.BeneficiaryCNPJ, FieldsDescription.BeneficiaryCNPJ, 30);
        private readonly TableAdapterField m_BeneficiaryState = new TableAdapterField(FieldsName.BeneficiaryState, FieldsDescription.BeneficiaryState, 2);
        private readonly TableAdapterField m_DateImport = new TableAdapterField(FieldsName.DateImport, FieldsDescription.DateImport, DbType.DateTime);
        private readonly TableAdapterField m_UserName = new TableAdapterField(FieldsName.UserName, FieldsDescription.UserName, 200);
        #endregion Fields

        /// <summary>
        /// The false passed to the base constructor sits alongside the table name; the row starts
        /// empty until properties are set or the base class fills it.
        /// </summary>
        public EconfGeracaoLoteImport() : base(Definition.TableName, false)
        {
        }
        #region Sets & Gets

        /// <summary>
        /// Each property is a typed view over its TableAdapterField: the getter converts the stored
        /// Value with GetInt64, GetInt32, GetString, GetDecimal or GetDateTime, and the setter
        /// stores the value unchanged.
        /// </summary>
        public long Id
        {
            get { return m_Id.GetInt64(); }
            set { m_Id.Value = value; }
        }

        public int CompanyId
        {
            get { return m_CompanyId.GetInt32(); }
            set { m_CompanyId.Value = value; }
        }

        public long ProcessBatchId
        {
            get { return m_ProcessBatchId.GetInt64(); }
            set { m_ProcessBatchId.Value = value; }
        }

        public string KeyNfe
        {
            get { return m_KeyNfe.GetString(); }
            set { m_KeyNfe.Value = value; }
        }

        public int Serial
        {
            get { return m_Serial.GetInt32(); }
            set { m_Serial.Value = value; }
        }

        public int PaymentType
        {
            get { return m_PaymentType.GetInt32(); }
            set { m_PaymentType.Value = value; }
        }

        public string PaymentDescription
        {
            get { return m_PaymentDescription.GetString(); }
            set { m_PaymentDescription.Value = value; }
        }

        public decimal PaymentValue
        {
            get { return m_PaymentValue.GetDecimal(); }
            set { m_PaymentValue.Value = value; }
        }

        public DateTime PaymentDate
        {
            get { return m_PaymentDate.GetDateTime(); }
            // Only this setter transforms its input, so any write through the property,
            // AplicarLinha included, stores a normalized date. For example, DateTime.MinValue
            // becomes today, and a valid date at 14:30 becomes midnight of that same day.
            set { m_PaymentDate.Value = NormalizarDataParaSql(value); }
        }

        public string PaymentIndicator
        {
            get { return m_PaymentIndicator.GetString(); }
            set { m_PaymentIndicator.Value = value; }
        }

        public string CNPJProcessor
        {
            get { return m_CNPJProcessor.GetString(); }
            set { m_CNPJProcessor.Value = value; }
        }

        public string StateProcessor
        {
            get { return m_StateProcessor.GetString(); }
            set { m_StateProcessor.Value = value; }
        }

        public string FinancialInstitutionCNPJ
        {
            get { return m_FinancialInstitutionCNPJ.GetString(); }
            set { m_FinancialInstitutionCNPJ.Value = value; }
        }

        public string CardOperatorCode
        {
            get { return m_CardOperatorCode.GetString(); }
            set { m_CardOperatorCode.Value = value; }
        }

        public string TransactionAuthorizationNumber
        {
            get { return m_TransactionAuthorizationNumber.GetString(); }
            set { m_TransactionAuthorizationNumber.Value = value; }
        }

        public string BeneficiaryCNPJ
        {
            get { return m_BeneficiaryCNPJ.GetString(); }
            set { m_BeneficiaryCNPJ.Value = value; }
        }

        public string BeneficiaryState
        {
            get { return m_BeneficiaryState.GetString(); }
            set { m_BeneficiaryState.Value = value; }
        }

        public DateTime DateImport
        {
            get { return m_DateImport.GetDateTime(); }
            // DateImport is stored as given, without normalization, so a default DateTime set here
            // reaches the table unchanged.
            set { m_DateImport.Value = value; }
        }

        public string UserName
        {
            get { return m_UserName.GetString(); }
            set { m_UserName.Value = value; }
        }
        #endregion Fim: Sets & Gets

        /// <summary>
        /// Reads every column through the getters and copies them into a new line, except
        /// CompanyId, DateImport and UserName, which the line type lacks.
        /// EconfGeracaoLoteLinha.ToEconfPag then applies its own copy of the pre-1753 date rule.
        /// </summary>
        public EconfGeracaoLoteLinha ToLinha()
        {
            return new EconfGeracaoLoteLinha
            {
                Id = Id,
                ProcessBatchId = ProcessBatchId,
                KeyNfe = KeyNfe,
                Serial = Serial,
                PaymentType = PaymentType,
                PaymentIndicator = PaymentIndicator,
                PaymentDescription = PaymentDescription,
                PaymentValue = PaymentValue,
                PaymentDate = PaymentDate,
                CNPJProcessor = CNPJProcessor,
                StateProcessor = StateProcessor,
                FinancialInstitutionCNPJ = FinancialInstitutionCNPJ,
                CardOperatorCode = CardOperatorCode,
                TransactionAuthorizationNumber = TransactionAuthorizationNumber,
                BeneficiaryCNPJ = BeneficiaryCNPJ,
                BeneficiaryState = BeneficiaryState
            };
        }

        /// <summary>
        /// Builds a new, unsaved row for the given company. The linha argument must not be null:
        /// the initializer reads linha.ProcessBatchId and the following fields before
        /// AplicarLinha's null check can run.
        /// </summary>
        public static EconfGeracaoLoteImport FromLinha(int companyId, EconfGeracaoLoteLinha linha)
        {
            var importacao = new EconfGeracaoLoteImport
            {
                CompanyId = companyId,
                ProcessBatchId = linha.ProcessBatchId,
                KeyNfe = linha.KeyNfe,
                Serial = linha.Serial
            };

            // Fills in the remaining payment columns and normalizes the payment date; the batch,
            // key and serial columns are assigned again inside this call.
            importacao.AplicarLinha(linha);

            return importacao;
        }

        /// <summary>
        /// Overwrites every payment column of an existing row with the line's values. Id,
        /// CompanyId, DateImport and UserName are left as they were, so the row keeps its identity
        /// and import metadata.
        /// </summary>
        public void AplicarLinha(EconfGeracaoLoteLinha linha)
        {
            // A null line leaves the row untouched rather than throwing.
            if (linha == null)
            {
                return;
            }

            ProcessBatchId = linha.ProcessBatchId;
            KeyNfe = linha.KeyNfe;
            Serial = linha.Serial;
            PaymentType = linha.PaymentType;
            PaymentIndicator = linha.PaymentIndicator;
            PaymentDescription = linha.PaymentDescription;
            PaymentValue = linha.PaymentValue;
            // The date is normalized here and again by the PaymentDate setter. Doing it twice is
            // harmless, because a date that already passed the check comes back unchanged.
            PaymentDate = NormalizarDataParaSql(linha.PaymentDate);
            CNPJProcessor = linha.CNPJProcessor;
            StateProcessor = linha.StateProcessor;
            FinancialInstitutionCNPJ = linha.FinancialInstitutionCNPJ;
            CardOperatorCode = linha.CardOperatorCode;
            TransactionAuthorizationNumber = linha.TransactionAuthorizationNumber;
            BeneficiaryCNPJ = linha.BeneficiaryCNPJ;
            BeneficiaryState = linha.BeneficiaryState;
        }

        /// <summary>
        /// Returns today's date for DateTime.MinValue or any year before 1753, the lowest year the
        /// SQL Server datetime type accepts. Otherwise it returns the same date with its time set
        /// to midnight. For example, a year-1700 value becomes today, while any later value keeps
        /// its day and loses its hours.
        /// </summary>
        private static DateTime NormalizarDataParaSql(DateTime value)
        {
            // DateTime.Today carries the local machine date, so a row with a bad date is stored
            // with the day on which it was normalized.
            if (value == default(DateTime) || value.Year < 1753)
            {
                return DateTime.Today;
            }

            // Date strips the time part but keeps the Kind of the incoming value.
            return value.Date;
        }
    }
}
