/*
 * Maps the TributacaoCclass table: one row per CST, with its description and eight boolean flags,
 * each stored in a TableAdapterField. The typed properties only convert to and from those fields,
 * so a field's Value is the single store for each column. ClassificacoesTributarias and
 * RegraDeTributacaoLinha are ordinary properties with no field behind them and hold related lines
 * in memory. The copy constructor runs the parameterless one first, so the copy has its own empty
 * list before CopyBy runs.
 */
using Nampula.DI;
using System.Data;
using System.Collections.Generic;


namespace InvoiceOne.DI.Processes.DeterminacaoCclass
{
    public class TributacaoCclass : TableAdapter
    {
        /// <summary>
        /// Unlike TipoDeAliquota.Id, this Id is built with two extra true arguments, and nothing in
        /// this class assigns it.
        /// </summary>
        private TableAdapterField m_Id = new TableAdapterField(FieldsName.Id, FieldsDescription.Id, DbType.Int32, 11, 0, true, true);
        /// <summary>
        /// CST and its description are string columns with lengths 200 and 300 passed as the third
        /// argument.
        /// </summary>
        private TableAdapterField m_CST = new TableAdapterField(FieldsName.CST, FieldsDescription.CST, 200);
        private TableAdapterField m_DescricaoCST = new TableAdapterField(FieldsName.DescricaoCST, FieldsDescription.DescricaoCST, 300);
        /// <summary>
        /// Boolean columns take no length; the eight flags match the same-named bools on
        /// Tributacao, so filling one from the other is a straight property-by-property copy.
        /// </summary>
        private TableAdapterField m_IndIBSCBS = new TableAdapterField(FieldsName.IndIBSCBS, FieldsDescription.IndIBSCBS, DbType.Boolean);
        private TableAdapterField m_IndRedBC = new TableAdapterField(FieldsName.IndRedBC, FieldsDescription.IndRedBC, DbType.Boolean);
        private TableAdapterField m_IndRedAliq = new TableAdapterField(FieldsName.IndRedAliq, FieldsDescription.IndRedAliq, DbType.Boolean);
        private TableAdapterField m_IndTransfCred = new TableAdapterField(FieldsName.IndTransfCred, FieldsDescription.IndTransfCred, DbType.Boolean);
        private TableAdapterField m_IndDif = new TableAdapterField(FieldsName.IndDif, FieldsDescription.IndDif, DbType.Boolean);
        private TableAdapterField m_IndAjusteCompet = new TableAdapterField(FieldsName.IndAjusteCompet, FieldsDescription.IndAjusteCompet, DbType.Boolean);
        private TableAdapterField m_IndIBSCBSMono = new TableAdapterField(FieldsName.IndIBSCBSMono, FieldsDescription.IndIBSCBSMono, DbType.Boolean);
        private TableAdapterField m_IndCredPresIBSZFM = new TableAdapterField(FieldsName.IndCredPresIBSZFM, FieldsDescription.IndCredPresIBSZFM, DbType.Boolean);


        public struct Definition
        {
            /// <summary>
            /// Passed to the base constructor as the mapped table name, so it must name the table
            /// this adapter reads and writes.
            /// </summary>
            public static readonly string TableName = "TributacaoCclass";
        }

        public struct FieldsName
        {
            /// <summary>
            /// Column keys, each the first argument of its TableAdapterField; changing a key
            /// changes the column the field maps to.
            /// </summary>
            public static readonly string Id = "Id";
            public static readonly string CST = "CST";
            public static readonly string DescricaoCST = "DescricaoCST";
            public static readonly string IndIBSCBS = "IndIBSCBS";
            public static readonly string IndRedBC = "IndRedBC";
            public static readonly string IndRedAliq = "IndRedAliq";
            public static readonly string IndTransfCred = "IndTransfCred";
            public static readonly string IndDif = "IndDif";
            public static readonly string IndAjusteCompet = "IndAjusteCompet";
            public static readonly string IndIBSCBSMono = "IndIBSCBSMono";
            public static readonly string IndCredPresIBSZFM = "IndCredPresIBSZFM";
        }

        public struct FieldsDescription
        {
            /// <summary>
            /// Captions, the second TableAdapterField argument, kept apart from the keys: for
            /// example, key DescricaoCST carries caption Descrição.
            /// </summary>
            public static readonly string Id = "ID";
            public static readonly string CST = "CST";
            public static readonly string DescricaoCST = "Descrição";
            public static readonly string IndIBSCBS = "IBSCBS";
            public static readonly string IndRedBC = "Redução BC";
            public static readonly string IndRedAliq = "Redução de Alíquota";
            public static readonly string IndTransfCred = "Transferência de Credito";
            public static readonly string IndDif = "Diferimento";
            public static readonly string IndAjusteCompet = "Ajuste Compet.";
            public static readonly string IndIBSCBSMono = "IBSCBS Monofásico";
            public static readonly string IndCredPresIBSZFM = "Crédio Presumido IBSZFM";
        }


        /// <summary>
        /// In-memory child lines; a new instance gets an empty list, but the setter still accepts
        /// null.
        /// </summary>
        public List<TributacaoCclassLinha> ClassificacoesTributarias { get; set; }


        public TributacaoCclass()
            : base(Definition.TableName)
        {
            // Set here so both constructors, the copy constructor through this(), start with an
            // empty list before anything else runs.
            ClassificacoesTributarias = new List<TributacaoCclassLinha>();
        }

        public TributacaoCclass(TributacaoCclass determinacao)
           : this()
        {
            // CopyBy runs after this(), so the list already exists when the base copies values
            // from determinacao; what CopyBy carries over is up to the base.
            CopyBy(determinacao);
        }
        /// <summary>
        /// Getters convert the field's Value and setters store into it, so no property keeps a
        /// second copy of a column.
        /// </summary>
        public int Id { get { return m_Id.GetInt32(); } set { m_Id.Value = value; } }
        public string CST { get { return m_CST.GetString(); } set { m_CST.Value = value; } }
        public string DescricaoCST { get { return m_DescricaoCST.GetString(); } set { m_DescricaoCST.Value = value; } }
        public bool IndIBSCBS { get { return m_IndIBSCBS.GetBool(); } set { m_IndIBSCBS.Value = value; } }
        public bool IndRedBC { get { return m_IndRedBC.GetBool(); } set { m_IndRedBC.Value = value; } }
        public bool IndRedAliq { get { return m_IndRedAliq.GetBool(); } set { m_IndRedAliq.Value = value; } }
        public bool IndTransfCred { get { return m_IndTransfCred.GetBool(); } set { m_IndTransfCred.Value = value; } }
        public bool IndDif { get { return m_IndDif.GetBool(); } set { m_IndDif.Value = value; } }
        public bool IndAjusteCompet { get { return m_IndAjusteCompet.GetBool(); } set { m_IndAjusteCompet.Value = value; } }
        public bool IndIBSCBSMono { get { return m_IndIBSCBSMono.GetBool(); } set { m_IndIBSCBSMono.Value = value; } }
        public bool IndCredPresIBSZFM { get { return m_IndCredPresIBSZFM.GetBool(); } set { m_IndCredPresIBSZFM.Value = value; } }
        /// <summary>
        /// A single line reference, separate from the list; neither constructor sets it, so it is
        /// null until assigned.
        /// </summary>
        public TributacaoCclassLinha RegraDeTributacaoLinha { get; set; }

    }
}
