/*
 * Maps one installment row of the DocInstallment table onto typed properties. Each property is
 * backed by its own TableAdapterField, built from a column name in FieldsName and a label in
 * Description. The TableName in Definition is handed to the TableAdapter base when an instance is
 * constructed.
 */
using Nampula.DI;
using System;
using System.Data;
using System.Text;


namespace InvoiceOne.DI.Importers
{
    public class DocInstallment : TableAdapter
    {

        #region Contrutor do Objeto
        /// <summary>
        /// The table name comes from Definition.TableName, so renaming the table means changing
        /// that one constant.
        /// </summary>
        public DocInstallment() : base(Definition.TableName)
        {

        }
        #endregion

        #region CRUD
        /// <summary>
        /// This override has an empty body, so calling Create on this class performs no work of its
        /// own.
        /// </summary>
        public override void Create()
        {
        }
        #endregion

        #region Propriedades
        /// <summary>
        /// Only this field passes a size and two flag arguments along with Int32; the other fields
        /// use shorter constructor overloads.
        /// </summary>
        private Nampula.DI.TableAdapterField m_InstlmntID = new Nampula.DI.TableAdapterField(FieldsName.InstlmntID, Description.InstlmntID, DbType.Int32, 11, 0, true, false);
        public int InstlmntID
        {
            // Each getter reads the field's stored Value through a typed accessor, and each setter
            // writes the raw value back into the same field.
            get { return m_InstlmntID.GetInt32(); }
            set { m_InstlmntID.Value = value; }
        }

        private Nampula.DI.TableAdapterField m_DueDate = new Nampula.DI.TableAdapterField(FieldsName.DueDate, Description.DueDate, DbType.DateTime);
        public DateTime DueDate
        {
            get { return m_DueDate.GetDateTime(); }
            set { m_DueDate.Value = value; }
        }

        private Nampula.DI.TableAdapterField m_InsTotal = new Nampula.DI.TableAdapterField(FieldsName.InsTotal, Description.InsTotal, DbType.Decimal);
        public decimal InsTotal
        {
            get { return m_InsTotal.GetDecimal(); }
            set { m_InsTotal.Value = value; }
        }

        /// <summary>
        /// Both text fields are declared with a length of 200.
        /// </summary>
        private Nampula.DI.TableAdapterField m_CodigoDeBarras = new Nampula.DI.TableAdapterField(FieldsName.CodigoDeBarras, Description.CodigoDeBarras, 200);
        public string CodigoDeBarras
        {
            get { return m_CodigoDeBarras.GetString(); }
            set { m_CodigoDeBarras.Value = value; }
        }

        private Nampula.DI.TableAdapterField m_LinhaDigitavel = new Nampula.DI.TableAdapterField(FieldsName.LinhaDigitavel, Description.LinhaDigitavel, 200);
        public string LinhaDigitavel
        {
            get { return m_LinhaDigitavel.GetString(); }
            set { m_LinhaDigitavel.Value = value; }
        }
        #endregion

        #region Estruturas

        /// <summary>
        /// Estrutura da Documentação Básica do Objeto
        /// </summary>
        public partial struct Definition
        {
            /// <summary>
            /// Static readonly rather than const, and the struct is partial, so other declarations
            /// can add members.
            /// </summary>
            public static readonly string TableName = "DocInstallment";
        }

        /// <summary>
        /// Estrutura com os Nomes dos Campos da Tabela
        /// </summary>
        public partial struct FieldsName
        {
            /// <summary>
            /// Each name is used only as the first constructor argument of its matching
            /// TableAdapterField above.
            /// </summary>
            public static readonly string InstlmntID = "InstlmntID";
            public static readonly string DueDate = "DueDate";
            public static readonly string InsTotal = "InsTotal";
            public static readonly string CodigoDeBarras = "CodigoDeBarras";
            public static readonly string LinhaDigitavel = "LinhaDigitavel";
        }

        /// <summary>
        /// Estrutura com a Descrição dos Campos
        /// </summary>
        public partial struct Description
        {
            /// <summary>
            /// Human-readable labels, passed as the second constructor argument of each field.
            /// </summary>
            public static readonly string InstlmntID = "Nº da Parcela";
            public static readonly string DueDate = "Data de Vencimento";
            public static readonly string InsTotal = "Total da Parcela";
            public static readonly string CodigoDeBarras = "Cód. Barras";
            public static readonly string LinhaDigitavel = "Linha Digitável";
        }
        #endregion

    }
}
