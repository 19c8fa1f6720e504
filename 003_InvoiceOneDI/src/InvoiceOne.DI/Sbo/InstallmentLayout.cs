/*
 * Maps the CTG1 table, one row per installment, to typed properties. Each column is a private
 * TableAdapterField built from the FieldsName and Description constants, and each property reads
 * it through the matching typed getter and writes its Value. Either constructor binds the adapter
 * to CTG1; the one taking a company database passes it to the base together with the table name.
 */
using System.Data;
using Nampula.DI;

namespace InvoiceOne.DI.Sbo
{
    public class InstallmentLayout : TableAdapter
    {
        public struct FieldsName
        {
            public static readonly string CTGCode = "CTGCode";
            public static readonly string IntsNo = "IntsNo";
            public static readonly string InstMonth = "InstMonth";
            public static readonly string InstDays = "InstDays";
            public static readonly string InstPrcnt = "InstPrcnt";
        }

        /// <summary>
        /// Human-readable labels passed as the second argument of each TableAdapterField, paired by
        /// member name with FieldsName.
        /// </summary>
        public struct Description
        {
            public static readonly string CTGCode = "Codigo Condicao";
            public static readonly string IntsNo = "Numero parcela";
            public static readonly string InstMonth = "Quantidade Meses";
            public static readonly string InstDays = "Quantidade  dia";
            public static readonly string InstPrcnt = "Porcentagem Parcela";
        }

        /// <summary>
        /// Definição da tabela CTG1
        /// </summary>
        public struct Definition
        {
            public static readonly string TableName = "CTG1";
        }

        /// <summary>
        /// Four integer columns and one decimal; the property getters use GetInt32 and GetDecimal
        /// to match these DbType declarations.
        /// </summary>
        private TableAdapterField m_CTGCode = new TableAdapterField(FieldsName.CTGCode, Description.CTGCode, DbType.Int32);
        private TableAdapterField m_IntsNo = new TableAdapterField(FieldsName.IntsNo, Description.IntsNo, DbType.Int32);
        private TableAdapterField m_InstMonth = new TableAdapterField(FieldsName.InstMonth, Description.InstMonth, DbType.Int32);
        private TableAdapterField m_InstDays = new TableAdapterField(FieldsName.InstDays, Description.InstDays, DbType.Int32);
        /// <summary>
        /// The only field with two extra numeric arguments, 19 and 6, after its DbType.
        /// </summary>
        private TableAdapterField m_InstPrcnt = new TableAdapterField(FieldsName.InstPrcnt, Description.InstPrcnt, DbType.Decimal, 19, 6);


        /// <summary>
        /// Código da condição de pagamento.
        /// </summary>
        public int CTGCode
        {
            get { return m_CTGCode.GetInt32(); }
            set { m_CTGCode.Value = value; }
        }
        /// <summary>
        ///  Número da parcela.
        /// </summary>
        public int IntsNo
        {
            get { return m_IntsNo.GetInt32(); }
            set { m_IntsNo.Value = value; }
        }
        /// <summary>
        ///  Quantidade de meses.
        /// </summary>
        public int InstMonth
        {
            get { return m_InstMonth.GetInt32(); }
            set { m_InstMonth.Value = value; }
        }
        /// <summary>
        ///  Quantidade de dias.
        /// </summary>
        public int InstDays
        {
            get { return m_InstDays.GetInt32(); }
            set { m_InstDays.Value = value; }
        }
        /// <summary>
        ///  Porcentagem da Parcela.
        /// </summary>
        public decimal InstPrcnt
        {
            get { return m_InstPrcnt.GetDecimal(); }
            set { m_InstPrcnt.Value = value; }
        }
        /// <summary>
        /// Inicializa um nova instância.
        /// </summary>
        /// <param name="pCompanyDb">Nome da base de dados.</param>
        public InstallmentLayout(string pCompanyDb) : base(pCompanyDb, Definition.TableName)
        {
        }

        /// <summary>
        /// Inicializa um nova instância.
        /// </summary>
        public InstallmentLayout() : base(Definition.TableName)
        {
        }
    }
}
