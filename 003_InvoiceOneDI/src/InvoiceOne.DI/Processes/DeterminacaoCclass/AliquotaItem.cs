/*
 * Maps a record of the AliquotaItem table, which holds an item code and name, to typed C#
 * properties. Each column is a Nampula.DI.TableAdapterField built from a column name in FieldsName
 * and a label in FieldsDescription. Each property getter reads its field through a typed accessor,
 * and each setter writes into the field's Value. The table name comes from Definition and goes to
 * the base TableAdapter in the constructor. Besides the key and a rate-type id, the record holds
 * an Ativo flag, a VigenciaInicio/VigenciaFim pair, five rate columns (IS, CBS, IBS, IBS UF, IBS
 * Mun) and two percentages.
 */
using System;

namespace InvoiceOne.DI.Processes.DeterminacaoCclass
{
  /// <summary>
  /// Each instance has its own set of field objects, because every TableAdapterField is created by
  /// an instance field initializer rather than held in a static.
  /// </summary>
  public class AliquotaItem : Nampula.DI.TableAdapter
  {
    /// <summary>
    /// The key column is the only field given four more arguments (11, 0, true, true) after its
    /// DbType, and TableAdapterField decides what they mean.
    /// </summary>
    private Nampula.DI.TableAdapterField m_Id = new Nampula.DI.TableAdapterField(AliquotaItem.FieldsName.Id, AliquotaItem.FieldsDescription.Id, System.Data.DbType.Int32, 11, 0, true, true);
    /// <summary>
    /// Holds the integer id of a rate type as a plain int; this class does no lookup against any
    /// other table.
    /// </summary>
    private Nampula.DI.TableAdapterField m_TipoAliquotaId = new Nampula.DI.TableAdapterField(AliquotaItem.FieldsName.TipoAliquotaId, AliquotaItem.FieldsDescription.TipoAliquotaId, System.Data.DbType.Int32);
    /// <summary>
    /// Text columns pass a number where the other fields pass a DbType: 60 here for the code, and
    /// 200 for the name below.
    /// </summary>
    private Nampula.DI.TableAdapterField m_ItemCode = new Nampula.DI.TableAdapterField(AliquotaItem.FieldsName.ItemCode, AliquotaItem.FieldsDescription.ItemCode, 60);
    private Nampula.DI.TableAdapterField m_ItemName = new Nampula.DI.TableAdapterField(AliquotaItem.FieldsName.ItemName, AliquotaItem.FieldsDescription.ItemName, 200);
    /// <summary>
    /// The validity range is two independent DateTime fields, and nothing in this class checks that
    /// VigenciaInicio comes before VigenciaFim.
    /// </summary>
    private Nampula.DI.TableAdapterField m_VigenciaInicio = new Nampula.DI.TableAdapterField(AliquotaItem.FieldsName.VigenciaInicio, AliquotaItem.FieldsDescription.VigenciaInicio, System.Data.DbType.DateTime);
    private Nampula.DI.TableAdapterField m_VigenciaFim = new Nampula.DI.TableAdapterField(AliquotaItem.FieldsName.VigenciaFim, AliquotaItem.FieldsDescription.VigenciaFim, System.Data.DbType.DateTime);
    /// <summary>
    /// Ativo is a separate Boolean column, so whether a record is active is stored apart from its
    /// validity dates.
    /// </summary>
    private Nampula.DI.TableAdapterField m_Ativo = new Nampula.DI.TableAdapterField(AliquotaItem.FieldsName.Ativo, AliquotaItem.FieldsDescription.Ativo, System.Data.DbType.Boolean);
    /// <summary>
    /// The seven decimal fields from here down pass DbType.Decimal and nothing else, so no scale or
    /// precision is set by this class.
    /// </summary>
    private Nampula.DI.TableAdapterField m_AliquotaIS = new Nampula.DI.TableAdapterField(AliquotaItem.FieldsName.AliquotaIS, AliquotaItem.FieldsDescription.AliquotaIS, System.Data.DbType.Decimal);
    private Nampula.DI.TableAdapterField m_AliquotaCBS = new Nampula.DI.TableAdapterField(AliquotaItem.FieldsName.AliquotaCBS, AliquotaItem.FieldsDescription.AliquotaCBS, System.Data.DbType.Decimal);
    private Nampula.DI.TableAdapterField m_AliquotaIBS = new Nampula.DI.TableAdapterField(AliquotaItem.FieldsName.AliquotaIBS, AliquotaItem.FieldsDescription.AliquotaIBS, System.Data.DbType.Decimal);
    private Nampula.DI.TableAdapterField m_AliquotaIBSUF = new Nampula.DI.TableAdapterField(AliquotaItem.FieldsName.AliquotaIBSUF, AliquotaItem.FieldsDescription.AliquotaIBSUF, System.Data.DbType.Decimal);
    private Nampula.DI.TableAdapterField m_AliquotaIBSMun = new Nampula.DI.TableAdapterField(AliquotaItem.FieldsName.AliquotaIBSMun, AliquotaItem.FieldsDescription.AliquotaIBSMun, System.Data.DbType.Decimal);
    private Nampula.DI.TableAdapterField m_PercentualDiferimento = new Nampula.DI.TableAdapterField(AliquotaItem.FieldsName.PercentualDiferimento, AliquotaItem.FieldsDescription.PercentualDiferimento, System.Data.DbType.Decimal);
    private Nampula.DI.TableAdapterField m_PercentualCredPresumido = new Nampula.DI.TableAdapterField(AliquotaItem.FieldsName.PercentualCredPresumido, AliquotaItem.FieldsDescription.PercentualCredPresumido, System.Data.DbType.Decimal);
    /// <summary>
    /// C# runs field initializers before the base constructor, so every TableAdapterField above
    /// already exists when the table name from Definition and the false flag reach TableAdapter.
    /// </summary>
    public AliquotaItem() : base(Definition.TableName, false)
    {
    }
    /// <summary>
    /// Chaining to this() first gives the copy its own table name and freshly built fields, and
    /// only then does CopyBy&lt;AliquotaItem&gt; fill them from pAliquotaItem.
    /// </summary>
    public AliquotaItem(AliquotaItem pAliquotaItem) : this()
    {
      this.CopyBy<AliquotaItem>(pAliquotaItem);
    }
    /// <summary>
    /// Every property is a thin wrapper: the getter converts the stored value through a typed
    /// accessor such as GetInt32, and the setter assigns Value with no validation or range check.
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
    public string ItemCode
    {
      get { return this.m_ItemCode.GetString(); }
      set { this.m_ItemCode.Value = value; }
    }
    public string ItemName
    {
      get { return this.m_ItemName.GetString(); }
      set { this.m_ItemName.Value = value; }
    }
    public bool Ativo
    {
      get { return this.m_Ativo.GetBool(); }
      set { this.m_Ativo.Value = value; }
    }
    /// <summary>
    /// The properties are declared in a different order from the fields (Ativo comes before the
    /// dates), and that order has no effect on which field each property reads.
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
    /// This is the only table name passed to the base constructor, so the table is renamed by
    /// changing this string.
    /// </summary>
    public struct Definition
    {
      public static readonly string TableName = "AliquotaItem";
    }

    /// <summary>
    /// These strings are the first argument of each field initializer. Changing one changes the
    /// name handed to TableAdapterField, while the C# property name stays the same.
    /// </summary>
    public struct FieldsName
    {
      public static readonly string Id = "Id";
      public static readonly string TipoAliquotaId = "TipoAliquotaId";
      public static readonly string ItemCode = "ItemCode";
      public static readonly string ItemName = "ItemName";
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
    /// These Portuguese labels are the second argument of each field initializer. The Id label
    /// differs from its field name only in letter case.
    /// </summary>
    public struct FieldsDescription
    {
      public static readonly string Id = "ID";
      public static readonly string TipoAliquotaId = "Alíquota";
      public static readonly string ItemCode = "Código Item";
      public static readonly string ItemName = "Descrição Item";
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
