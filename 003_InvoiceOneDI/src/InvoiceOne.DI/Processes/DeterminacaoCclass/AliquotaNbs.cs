/*
 * Maps one row of the AliquotaNbs table to a typed object on top of the base TableAdapter. Each
 * column is held in a private TableAdapterField built from a FieldsName string and a
 * FieldsDescription string, and each public property reads its field through a typed getter and
 * writes by assigning the field's Value. The no-argument constructor gives the base class the
 * table name from Definition, and the copy constructor builds on it so that every field exists
 * before values are copied in.
 */
using System;

namespace InvoiceOne.DI.Processes.DeterminacaoCclass
{
  public class AliquotaNbs : Nampula.DI.TableAdapter
  {
    /// <summary>
    /// Id is the only field built with arguments beyond name, description and DbType (11, 0, true,
    /// true); the other columns use the shorter overloads.
    /// </summary>
    private Nampula.DI.TableAdapterField m_Id = new Nampula.DI.TableAdapterField(AliquotaNbs.FieldsName.Id, AliquotaNbs.FieldsDescription.Id, System.Data.DbType.Int32, 11, 0, true, true);
    private Nampula.DI.TableAdapterField m_TipoAliquotaId = new Nampula.DI.TableAdapterField(AliquotaNbs.FieldsName.TipoAliquotaId, AliquotaNbs.FieldsDescription.TipoAliquotaId, System.Data.DbType.Int32);
    /// <summary>
    /// NbsCode and NbsName are the only fields built without a DbType, taking a number (30 and 200)
    /// in its place; changing that number changes what the base library is told about the column.
    /// </summary>
    private Nampula.DI.TableAdapterField m_NbsCode = new Nampula.DI.TableAdapterField(AliquotaNbs.FieldsName.NbsCode, AliquotaNbs.FieldsDescription.NbsCode, 30);
    private Nampula.DI.TableAdapterField m_NbsName = new Nampula.DI.TableAdapterField(AliquotaNbs.FieldsName.NbsName, AliquotaNbs.FieldsDescription.NbsName, 200);
    private Nampula.DI.TableAdapterField m_VigenciaInicio = new Nampula.DI.TableAdapterField(AliquotaNbs.FieldsName.VigenciaInicio, AliquotaNbs.FieldsDescription.VigenciaInicio, System.Data.DbType.DateTime);
    private Nampula.DI.TableAdapterField m_VigenciaFim = new Nampula.DI.TableAdapterField(AliquotaNbs.FieldsName.VigenciaFim, AliquotaNbs.FieldsDescription.VigenciaFim, System.Data.DbType.DateTime);
    private Nampula.DI.TableAdapterField m_Ativo = new Nampula.DI.TableAdapterField(AliquotaNbs.FieldsName.Ativo, AliquotaNbs.FieldsDescription.Ativo, System.Data.DbType.Boolean);
    private Nampula.DI.TableAdapterField m_AliquotaCBS = new Nampula.DI.TableAdapterField(AliquotaNbs.FieldsName.AliquotaCBS, AliquotaNbs.FieldsDescription.AliquotaCBS, System.Data.DbType.Decimal);
    private Nampula.DI.TableAdapterField m_AliquotaIBS = new Nampula.DI.TableAdapterField(AliquotaNbs.FieldsName.AliquotaIBS, AliquotaNbs.FieldsDescription.AliquotaIBS, System.Data.DbType.Decimal);
    private Nampula.DI.TableAdapterField m_AliquotaIBSUF = new Nampula.DI.TableAdapterField(AliquotaNbs.FieldsName.AliquotaIBSUF, AliquotaNbs.FieldsDescription.AliquotaIBSUF, System.Data.DbType.Decimal);
    private Nampula.DI.TableAdapterField m_AliquotaIBSMun = new Nampula.DI.TableAdapterField(AliquotaNbs.FieldsName.AliquotaIBSMun, AliquotaNbs.FieldsDescription.AliquotaIBSMun, System.Data.DbType.Decimal);
    private Nampula.DI.TableAdapterField m_PercentualDiferimento = new Nampula.DI.TableAdapterField(AliquotaNbs.FieldsName.PercentualDiferimento, AliquotaNbs.FieldsDescription.PercentualDiferimento, System.Data.DbType.Decimal);
    private Nampula.DI.TableAdapterField m_PercentualCredPresumido = new Nampula.DI.TableAdapterField(AliquotaNbs.FieldsName.PercentualCredPresumido, AliquotaNbs.FieldsDescription.PercentualCredPresumido, System.Data.DbType.Decimal);
    /// <summary>
    /// Instance field initializers run before the base constructor, so every TableAdapterField
    /// above already exists when base(Definition.TableName, false) executes.
    /// </summary>
    public AliquotaNbs() : base(Definition.TableName, false)
    {
    }
    /// <summary>
    /// Chaining to this() first creates a fresh set of fields, and only then is the source handed
    /// to the base class's CopyBy, so the copy fills its own fields and does not reuse those of
    /// pAliquotaNbs.
    /// </summary>
    public AliquotaNbs(AliquotaNbs pAliquotaNbs) : this()
    {
      this.CopyBy<AliquotaNbs>(pAliquotaNbs);
    }
    /// <summary>
    /// Every property follows the same pattern: the getter returns whatever the field's typed
    /// getter yields for its stored Value, and the setter replaces Value, so a new column needs a
    /// matching field, property, FieldsName and FieldsDescription entry.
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
    public string NbsCode
    {
      get { return this.m_NbsCode.GetString(); }
      set { this.m_NbsCode.Value = value; }
    }
    public string NbsName
    {
      get { return this.m_NbsName.GetString(); }
      set { this.m_NbsName.Value = value; }
    }
    public bool Ativo
    {
      get { return this.m_Ativo.GetBool(); }
      set { this.m_Ativo.Value = value; }
    }
    /// <summary>
    /// VigenciaInicio and VigenciaFim are stored independently; nothing in this class checks that
    /// the start comes before the end.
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
    /// Definition.TableName is the only place the table name is set, and the default constructor
    /// reads it.
    /// </summary>
    public struct Definition
    {
      public static readonly string TableName = "AliquotaNbs";
    }

    /// <summary>
    /// These strings are the first constructor argument of each field; they must stay in step with
    /// the column names the base library uses, because the fields are built from them rather than
    /// from the property names.
    /// </summary>
    public struct FieldsName
    {
      public static readonly string Id = "Id";
      public static readonly string TipoAliquotaId = "TipoAliquotaId";
      public static readonly string NbsCode = "NbsCode";
      public static readonly string NbsName = "NbsName";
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
    /// These strings are the second constructor argument of each field, kept apart from FieldsName
    /// so that they can change without touching the column names.
    /// </summary>
    public struct FieldsDescription
    {
      public static readonly string Id = "ID";
      public static readonly string TipoAliquotaId = "Alíquota";
      public static readonly string NbsCode = "NBS";
      public static readonly string NbsName = "Descrição NBS";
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
  }
}
