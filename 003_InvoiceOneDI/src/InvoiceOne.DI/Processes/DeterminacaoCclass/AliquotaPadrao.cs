/*
 * Maps the AliquotaPadrao table through the Nampula.DI TableAdapter base. Each column is declared
 * three times: as a column-name string, as a display label, and as a typed TableAdapterField, and
 * a matching property reads and writes that field's value. The parameterless constructor
 * subscribes a handler to the base's OnAfterCreate event, and that handler inserts five seed rows
 * through DBInvOne.CreateObject and Add. The copy constructor runs the parameterless constructor
 * first, so the table name and handler are set up before CopyBy fills the fields.
 */
using Nampula.DI;
using System;
using System.Data;

namespace InvoiceOne.DI.Processes.DeterminacaoCclass
{
    public class AliquotaPadrao : TableAdapter
    {
        /// <summary>
        /// Holds the table name that the parameterless constructor passes to the base constructor.
        /// </summary>
        public struct Definition
        {
            public static readonly string TableName = "AliquotaPadrao";
        }

        /// <summary>
        /// Column names. Each string is also the first argument of the matching TableAdapterField
        /// below, so a column is renamed by changing it here.
        /// </summary>
        public struct FieldsName
        {
            public static readonly string Id = "Id";
            public static readonly string TipoAliquotaId = "TipoAliquotaId";
            public static readonly string VigenciaInicio = "VigenciaInicio";
            public static readonly string VigenciaFim = "VigenciaFim";
            public static readonly string Ativo = "Ativo";
            public static readonly string AliquotaCBS = "AliquotaCBS";
            public static readonly string AliquotaIBS = "AliquotaIBS";
            public static readonly string AliquotaIBSUF = "AliquotaIBSUF";
            public static readonly string AliquotaIBSMun = "AliquotaIBSMun";
            public static readonly string PercentualDiferimento = "PercentualDiferimento";
            public static readonly string PercentualCredPresumido = "PercentualCredPresumido";
        }

        /// <summary>
        /// Human-readable labels, passed as the second argument of each TableAdapterField next to
        /// the column name. They do not change which column a field maps to.
        /// </summary>
        public struct FieldsDescription
        {
            public static readonly string Id = "ID";
            public static readonly string TipoAliquotaId = "Alíquota";
            public static readonly string VigenciaInicio = "Vigência Inicio";
            public static readonly string VigenciaFim = "Vigência Fim";
            public static readonly string Ativo = "Ativo";
            public static readonly string AliquotaCBS = "Alíquota CBS";
            public static readonly string AliquotaIBS = "Alíquota IBS";
            public static readonly string AliquotaIBSUF = "Alíquota IBS UF";
            public static readonly string AliquotaIBSMun = "Alíquota IBS Mun.";
            public static readonly string PercentualDiferimento = "% Diferimento";
            public static readonly string PercentualCredPresumido = "% Cred. Presumido";
        }

        /// <summary>
        /// Only Id passes the extra arguments (11, 0, true, true). Every other field uses the
        /// three-argument form of name, label and DbType.
        /// </summary>
        private TableAdapterField m_Id = new TableAdapterField(FieldsName.Id, FieldsDescription.Id, DbType.Int32, 11, 0, true, true);
        /// <summary>
        /// Int32 column. The seed handler fills it with the values 1 to 5, one per row.
        /// </summary>
        private TableAdapterField m_TipoAliquotaId = new TableAdapterField(FieldsName.TipoAliquotaId, FieldsDescription.TipoAliquotaId, DbType.Int32);
        /// <summary>
        /// VigenciaInicio and VigenciaFim are a DateTime pair. In the seed rows both are set
        /// together, so every row gets the same validity window.
        /// </summary>
        private TableAdapterField m_VigenciaInicio = new TableAdapterField(FieldsName.VigenciaInicio, FieldsDescription.VigenciaInicio, DbType.DateTime);
        private TableAdapterField m_VigenciaFim = new TableAdapterField(FieldsName.VigenciaFim, FieldsDescription.VigenciaFim, DbType.DateTime);
        /// <summary>
        /// Boolean flag that the seed handler sets to true on every row it inserts.
        /// </summary>
        private TableAdapterField m_Ativo = new TableAdapterField(FieldsName.Ativo, FieldsDescription.Ativo, DbType.Boolean);
        /// <summary>
        /// The six decimal columns from here on hold the rates and percentages. Each one is read
        /// back through GetDecimal in its property.
        /// </summary>
        private TableAdapterField m_AliquotaCBS = new TableAdapterField(FieldsName.AliquotaCBS, FieldsDescription.AliquotaCBS, DbType.Decimal);
        private TableAdapterField m_AliquotaIBS = new TableAdapterField(FieldsName.AliquotaIBS, FieldsDescription.AliquotaIBS, DbType.Decimal);
        private TableAdapterField m_AliquotaIBSUF = new TableAdapterField(FieldsName.AliquotaIBSUF, FieldsDescription.AliquotaIBSUF, DbType.Decimal);
        private TableAdapterField m_AliquotaIBSMun = new TableAdapterField(FieldsName.AliquotaIBSMun, FieldsDescription.AliquotaIBSMun, DbType.Decimal);
        private TableAdapterField m_PercentualDiferimento = new TableAdapterField(FieldsName.PercentualDiferimento, FieldsDescription.PercentualDiferimento, DbType.Decimal);
        private TableAdapterField m_PercentualCredPresumido = new TableAdapterField(FieldsName.PercentualCredPresumido, FieldsDescription.PercentualCredPresumido, DbType.Decimal);

        /// <summary>
        /// The false argument goes to the base constructor along with the table name. Instances
        /// created inside the handler also run this constructor and subscribe their own handler.
        /// </summary>
        public AliquotaPadrao() : base(Definition.TableName, false)
        {
            OnAfterCreate += new TableAdapterEventHandler(AliquotaPadrao_OnAfterCreate);
        }

        /// <summary>
        /// Inserts five rows that differ only in TipoAliquotaId. For example, row 1 gets
        /// AliquotaCBS 0.9, AliquotaIBSUF 0.10, and 0 for AliquotaIBS, AliquotaIBSMun,
        /// PercentualDiferimento and PercentualCredPresumido, and rows 2 to 5 repeat those values.
        /// Changing a seed rate means editing all five blocks.
        /// </summary>
        private void AliquotaPadrao_OnAfterCreate(object sender, TableAdapterEventArgs e)
        {
            // Each row uses a fresh instance from DBInvOne.CreateObject rather than this instance,
            // so the rows do not share field values.
            AliquotaPadrao linha1 = DBInvOne.CreateObject<AliquotaPadrao>();
            linha1.TipoAliquotaId = 1;
            linha1.VigenciaInicio = new DateTime(2025, 11, 1);
            linha1.VigenciaFim = new DateTime(2026, 12, 31);
            linha1.Ativo = true;
            linha1.AliquotaCBS = 0.9m;
            linha1.AliquotaIBS = 0.0m;
            linha1.AliquotaIBSUF = 0.10m;
            linha1.AliquotaIBSMun = 0m;
            linha1.PercentualDiferimento = 0m;
            linha1.PercentualCredPresumido = 0m;
            // Add is called only after every field has been assigned. Any field set after this
            // call would not be part of the inserted row.
            linha1.Add();

            AliquotaPadrao linha2 = DBInvOne.CreateObject<AliquotaPadrao>();
            linha2.TipoAliquotaId = 2;
            linha2.VigenciaInicio = new DateTime(2025, 11, 1);
            linha2.VigenciaFim = new DateTime(2026, 12, 31);
            linha2.Ativo = true;
            linha2.AliquotaCBS = 0.9m;
            linha2.AliquotaIBS = 0.0m;
            linha2.AliquotaIBSUF = 0.10m;
            linha2.AliquotaIBSMun = 0m;
            linha2.PercentualDiferimento = 0m;
            linha2.PercentualCredPresumido = 0m;
            // Same values as row 1 under TipoAliquotaId 2.
            linha2.Add();

            AliquotaPadrao linha3 = DBInvOne.CreateObject<AliquotaPadrao>();
            linha3.TipoAliquotaId = 3;
            linha3.VigenciaInicio = new DateTime(2025, 11, 1);
            linha3.VigenciaFim = new DateTime(2026, 12, 31);
            linha3.Ativo = true;
            linha3.AliquotaCBS = 0.9m;
            linha3.AliquotaIBS = 0.0m;
            linha3.AliquotaIBSUF = 0.10m;
            linha3.AliquotaIBSMun = 0m;
            linha3.PercentualDiferimento = 0m;
            linha3.PercentualCredPresumido = 0m;
            // Same values as row 1 under TipoAliquotaId 3.
            linha3.Add();

            AliquotaPadrao linha4 = DBInvOne.CreateObject<AliquotaPadrao>();
            linha4.TipoAliquotaId = 4;
            linha4.VigenciaInicio = new DateTime(2025, 11, 1);
            linha4.VigenciaFim = new DateTime(2026, 12, 31);
            linha4.Ativo = true;
            linha4.AliquotaCBS = 0.9m;
            linha4.AliquotaIBS = 0.0m;
            linha4.AliquotaIBSUF = 0.10m;
            linha4.AliquotaIBSMun = 0m;
            linha4.PercentualDiferimento = 0m;
            linha4.PercentualCredPresumido = 0m;
            // Same values as row 1 under TipoAliquotaId 4.
            linha4.Add();

            AliquotaPadrao linha5 = DBInvOne.CreateObject<AliquotaPadrao>();
            linha5.TipoAliquotaId = 5;
            linha5.VigenciaInicio = new DateTime(2025, 11, 1);
            linha5.VigenciaFim = new DateTime(2026, 12, 31);
            linha5.Ativo = true;
            linha5.AliquotaCBS = 0.9m;
            linha5.AliquotaIBS = 0.0m;
            linha5.AliquotaIBSUF = 0.10m;
            linha5.AliquotaIBSMun = 0m;
            linha5.PercentualDiferimento = 0m;
            linha5.PercentualCredPresumido = 0m;
            // Last seed row, using TipoAliquotaId 5 with the same values as the others.
            linha5.Add();
        }

        /// <summary>
        /// this() runs first, setting the table name and subscribing the handler. CopyBy then takes
        /// its field values from pAliquotaPadrao.
        /// </summary>
        public AliquotaPadrao(AliquotaPadrao pAliquotaPadrao) : this()
        {
            CopyBy(pAliquotaPadrao);
        }

        /// <summary>
        /// Each property follows the same pattern: the getter converts the field's stored value
        /// with a typed accessor, and the setter assigns straight to Value.
        /// </summary>
        public int Id
        {
            get { return m_Id.GetInt32(); }
            set { m_Id.Value = value; }
        }

        public int TipoAliquotaId
        {
            get { return m_TipoAliquotaId.GetInt32(); }
            set { m_TipoAliquotaId.Value = value; }
        }

        public bool Ativo
        {
            get { return m_Ativo.GetBool(); }
            set { m_Ativo.Value = value; }
        }
        /// <summary>
        /// The DateTime properties read back through GetDateTime.
        /// </summary>
        public DateTime VigenciaInicio
        {
            get { return m_VigenciaInicio.GetDateTime(); }
            set { m_VigenciaInicio.Value = value; }
        }
        public DateTime VigenciaFim
        {
            get { return m_VigenciaFim.GetDateTime(); }
            set { m_VigenciaFim.Value = value; }
        }

        /// <summary>
        /// The decimal properties from here on all read through GetDecimal and write to their own
        /// field.
        /// </summary>
        public decimal AliquotaCBS
        {
            get { return m_AliquotaCBS.GetDecimal(); }
            set { m_AliquotaCBS.Value = value; }
        }

        public decimal AliquotaIBS
        {
            get { return m_AliquotaIBS.GetDecimal(); }
            set { m_AliquotaIBS.Value = value; }
        }

        public decimal AliquotaIBSUF
        {
            get { return m_AliquotaIBSUF.GetDecimal(); }
            set { m_AliquotaIBSUF.Value = value; }
        }
        public decimal AliquotaIBSMun
        {
            get { return m_AliquotaIBSMun.GetDecimal(); }
            set { m_AliquotaIBSMun.Value = value; }
        }
        public decimal PercentualDiferimento
        {
            get { return m_PercentualDiferimento.GetDecimal(); }
            set { m_PercentualDiferimento.Value = value; }
        }
        /// <summary>
        /// Last property. It follows the same decimal pattern as the five before it.
        /// </summary>
        public decimal PercentualCredPresumido
        {
            get { return m_PercentualCredPresumido.GetDecimal(); }
            set { m_PercentualCredPresumido.Value = value; }
        }
    }
}
