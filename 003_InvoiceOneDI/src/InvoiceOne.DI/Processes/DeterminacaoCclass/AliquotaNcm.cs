/*
 * Maps a record of the AliquotaNcm table, which holds an NCM code and name, to typed properties.
 * Each column is a TableAdapterField whose name comes from FieldsName and whose label comes from
 * FieldsDescription. The properties read it through a typed getter and write it through Value. Its
 * columns are the same as AliquotaItem's except that the code and name are NCM fields instead of
 * item fields. That means it keeps the IS rate, which AliquotaNbs lacks. Definition supplies the
 * table name that the constructor hands to the base TableAdapter.
 */
using System;

namespace InvoiceOne.DI.Processes.DeterminacaoCclass
{
  /// <summary>
  /// Every TableAdapterField is an instance field with an initializer, so each AliquotaNcm object
  /// owns a separate set.
  /// </summary>
  public class AliquotaNcm : Nampula.DI.TableAdapter
  {
    /// <summary>
    /// As in the sibling classes, the key is the only field given the four extra arguments (11, 0,
    /// true, true), and TableAdapterField defines how they are used.
    /// </summary>
    private Nampula.DI.TableAdapterField m_Id = new Nampula.DI.TableAdapterField(AliquotaNcm.FieldsName.Id, AliquotaNcm.FieldsDescription.Id, System.Data.DbType.Int32, 11, 0, true, true);
    /// <summary>
    /// Stores a rate-type id as an int and exposes it through TipoAliquotaId without any lookup or
    /// validation.
    /// </summary>
    private Nampula.DI.TableAdapterField m_TipoAliquotaId = new Nampula.DI.TableAdapterField(AliquotaNcm.FieldsName.TipoAliquotaId, AliquotaNcm.FieldsDescription.TipoAliquotaId, System.Data.DbType.Int32);
    /// <summary>
    /// The code field is built with 30 and the name field with 200. These are the same numbers as
    /// the item class's name field, but the item class's code field uses 60.
    /// </summary>
    private Nampula.DI.TableAdapterField m_NcmCode = new Nampula.DI.TableAdapterField(AliquotaNcm.FieldsName.NcmCode, AliquotaNcm.FieldsDescription.NcmCode, 30);
    private Nampula.DI.TableAdapterField m_NcmName = new Nampula.DI.TableAdapterField(AliquotaNcm.FieldsName.NcmName, AliquotaNcm.FieldsDescription.NcmName, 200);
    /// <summary>
    /// The start and end of validity are separate DateTime fields, and this class never checks
    /// their order or whether a date falls between them.
    /// </summary>
    private Nampula.DI.TableAdapterField m_VigenciaInicio = new Nampula.DI.TableAdapterField(AliquotaNcm.FieldsName.VigenciaInicio, AliquotaNcm.FieldsDescription.VigenciaInicio, System.Data.DbType.DateTime);
    private Nampula.DI.TableAdapterField m_VigenciaFim = new Nampula.DI.TableAdapterField(AliquotaNcm.FieldsName.VigenciaFim, AliquotaNcm.FieldsDescription.VigenciaFim, System.Data.DbType.DateTime);
    /// <summary>
    /// Ativo is its own Boolean column, kept apart from the validity dates.
    /// </summary>
    private Nampula.DI.TableAdapterField m_Ativo = new Nampula.DI.TableAdapterField(AliquotaNcm.FieldsName.Ativo, AliquotaNcm.FieldsDescription.Ativo, System.Data.DbType.Boolean);
    /// <summary>
    /// AliquotaIS is present here as in AliquotaItem, making this class's decimal columns the same
    /// seven that the item class carries, in the same order.
    /// </summary>
    private Nampula.DI.TableAdapterField m_AliquotaIS = new Nampula.DI.TableAdapterField(AliquotaNcm.FieldsName.AliquotaIS, AliquotaNcm.FieldsDescription.AliquotaIS, System.Data.DbType.Decimal);
    private Nampula.DI.TableAdapterField m_AliquotaCBS = new Nampula.DI.TableAdapterField(AliquotaNcm.FieldsName.AliquotaCBS, AliquotaNcm.FieldsDescription.AliquotaCBS, System.Data.DbType.Decimal);
    private Nampula.DI.TableAdapterField m_AliquotaIBS = new Nampula.DI.TableAdapterField(AliquotaNcm.FieldsName.AliquotaIBS, AliquotaNcm.FieldsDescription.AliquotaIBS, System.Data.DbType.Decimal);
    private Nampula.DI.TableAdapterField m_AliquotaIBSUF = new Nampula.DI.TableAdapterField(AliquotaNcm.FieldsName.AliquotaIBSUF, AliquotaNcm.FieldsDescription.AliquotaIBSUF, System.Data.DbType.Decimal);
    private Nampula.DI.TableAdapterField m_AliquotaIBSMun = new Nampula.DI.TableAdapterField(AliquotaNcm.FieldsName.AliquotaIBSMun, AliquotaNcm.FieldsDescription.AliquotaIBSMun, System.Data.DbType.Decimal);
    /// <summary>
    /// The two percentage fields share DbType.Decimal with the rates, and this class keeps no
    /// separate range for them.
    /// </summary>
    private Nampula.DI.TableAdapterField m_PercentualDiferimento = new Nampula.DI.TableAdapterField(AliquotaNcm.FieldsName.PercentualDiferimento, AliquotaNcm.FieldsDescription.PercentualDiferimento, System.Data.DbType.Decimal);
    private Nampula.DI.TableAdapterField m_PercentualCredPresumido = new Nampula.DI.TableAdapterField(AliquotaNcm.FieldsName.PercentualCredPresumido, AliquotaNcm.FieldsDescription.PercentualCredPresumido, System.Data.DbType.Decimal);
    /// <summary>
    /// C# runs the field initializers above before this base call, and the base receives
    /// Definition.TableName together with the false flag.
    /// </summary>
    public AliquotaNcm() : base(Definition.TableName, false)
    {
    }
    /// <summary>
    /// Chaining to this() means the copy gets its own fields and table name before
    /// CopyBy&lt;AliquotaNcm&gt; copies values over from pAliquotaNcm.
    /// </summary>
    public AliquotaNcm(AliquotaNcm pAliquotaNcm) : this()
    {
      this.CopyBy<AliquotaNcm>(pAliquotaNcm);
    }
    /// <summary>
    /// The getters convert through the typed accessor that matches each field's DbType. The setters
    /// assign Value directly, with no checks on range or length.
    /// </summary>
    public int Id
    {
      get { return this.m_Id.GetInt32(); }
      set { this.m_Id.Value = value; }
    }
    public int TipoAliquotaId
    {
      get { return this.m_TipoAliquotaId.GetInt32(); }
      set { this.m_TipoAliquotaId.Value = value; }
    }
    public string NcmCode
    {
      get { return this.m_NcmCode.GetString(); }
      set { this.m_NcmCode.Value = value; }
    }
    public string NcmName
    {
      get { return this.m_NcmName.GetString(); }
      set { this.m_NcmName.Value = value; }
    }
    public bool Ativo
    {
      get { return this.m_Ativo.GetBool(); }
      set { this.m_Ativo.Value = value; }
    }
    /// <summary>
    /// Ativo's property is declared before the date properties, the reverse of the field order, and
    /// this does not affect which field each property uses.
    /// </summary>
    public DateTime VigenciaInicio
    {
      get { return this.m_VigenciaInicio.GetDateTime(); }
      set { this.m_VigenciaInicio.Value = value; }
    }
    public DateTime VigenciaFim
    {
      get { return this.m_VigenciaFim.GetDateTime(); }
      set { this.m_VigenciaFim.Value = value; }
    }
    public decimal AliquotaIS
    {
      get { return this.m_AliquotaIS.GetDecimal(); }
      set { this.m_AliquotaIS.Value = value; }
    }
    public decimal AliquotaCBS
    {
      get { return this.m_AliquotaCBS.GetDecimal(); }
      set { this.m_AliquotaCBS.Value = value; }
    }
    public decimal AliquotaIBS
    {
      get { return this.m_AliquotaIBS.GetDecimal(); }
      set { this.m_AliquotaIBS.Value = value; }
    }
    public decimal AliquotaIBSUF
    {
      get { return this.m_AliquotaIBSUF.GetDecimal(); }
      set { this.m_AliquotaIBSUF.Value = value; }
    }
    public decimal AliquotaIBSMun
    {
      get { return this.m_AliquotaIBSMun.GetDecimal(); }
      set { this.m_AliquotaIBSMun.Value = value; }
    }
    public decimal PercentualDiferimento
    {
      get { return this.m_PercentualDiferimento.GetDecimal(); }
      set { this.m_PercentualDiferimento.Value = value; }
    }
    public decimal PercentualCredPresumido
    {
      get { return this.m_PercentualCredPresumido.GetDecimal(); }
      set { this.m_PercentualCredPresumido.Value = value; }
    }

    /// <summary>
    /// This name reaches the base TableAdapter through both constructors, since the copy
    /// constructor chains to the default one.
    /// </summary>
    public struct Definition
    {
      public static readonly string TableName = "AliquotaNcm";
    }

    /// <summary>
    /// Each string is the first argument of the matching field initializer. Editing one changes
    /// only the name handed to TableAdapterField, and the property keeps its C# name.
    /// </summary>
    public struct FieldsName
    {
      public static readonly string Id = "Id";
      public static readonly string TipoAliquotaId = "TipoAliquotaId";
      public static readonly string NcmCode = "NcmCode";
      public static readonly string NcmName = "NcmName";
      public static readonly string VigenciaInicio = "VigenciaInicio";
      public static readonly string VigenciaFim = "VigenciaFim";
      public static readonly string Ativo = "Ativo";
      public static readonly string AliquotaIS = "AliquotaIS";
      public static readonly string AliquotaCBS = "AliquotaCBS";
      public static readonly string AliquotaIBS = "AliquotaIBS";
      public static readonly string AliquotaIBSUF = "AliquotaIBSUF";
      public static readonly string AliquotaIBSMun = "AliquotaIBSMun";
      public static readonly string PercentualDiferimento = "PercentualDiferimento";
      public static readonly string PercentualCredPresumido = "PercentualCredPresumido";
    }
    /// <summary>
    /// These labels are the second argument of each field initializer. NcmCode and NcmName are
    /// labelled with the acronym "NCM".
    /// </summary>
    public struct FieldsDescription
    {
      public static readonly string Id = "ID";
      public static readonly string TipoAliquotaId = "Alíquota";
      public static readonly string NcmCode = "NCM";
      public static readonly string NcmName = "Descrição NCM";
      public static readonly string VigenciaInicio = "Vigência Inicio";
      public static readonly string VigenciaFim = "Vigência Fim";
      public static readonly string Ativo = "Ativo";
      public static readonly string AliquotaIS = "Alíquota IS";
      public static readonly string AliquotaCBS = "Alíquota CBS";
      public static readonly string AliquotaIBS = "Alíquota IBS";
      public static readonly string AliquotaIBSUF = "Alíquota IBS UF";
      public static readonly string AliquotaIBSMun = "Alíquota IBS Mun.";
      public static readonly string PercentualDiferimento = "% Diferimento";
      public static readonly string PercentualCredPresumido = "% Cred. Presumido";
    }
  }
}
