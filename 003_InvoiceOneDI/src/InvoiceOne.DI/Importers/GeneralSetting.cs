/*
 * Maps a single-row settings table of import and integration switches onto typed properties. Each
 * property is backed by a TableAdapterField built from the column name and description held in the
 * nested structs. The constructor wires two base-class events. When the table is created, a seed
 * row with EntityBy 0 is added. Before an update, the handler throws while EntityBy is still 0, so
 * a capture type has to be chosen before changes go through. Callers get the active settings
 * through GetSettingCurrent, which loads the first stored row that GetByKey succeeds on, or else
 * returns an unsaved default instance.
 */
using Nampula.DI;
using System;
using System.Data;
using System.Linq;
using TaxOne.Tipos;

namespace InvoiceOne.DI.Importers
{
  /// <summary>
  /// Each instance stands for one row; every property getter and setter reads or writes the Value
  /// of its own field object, and those fields take their column names from FieldsName.
  /// </summary>
  public class GeneralSetting : TableAdapter
  {
    /// <summary>
    /// Id is the only field built with the longer constructor overload (11, 0, true, true); every
    /// other field passes just a name, a description and either a DbType or a plain number.
    /// </summary>
    private TableAdapterField m_Id = new TableAdapterField(FieldsName.Id, FieldsDescription.Id, DbType.Int32, 11, 0, true, true);
    private TableAdapterField m_EntityBy = new TableAdapterField(FieldsName.EntityBy, FieldsDescription.EntityBy, DbType.Int32);
    private TableAdapterField m_ImportNfseEnable = new TableAdapterField(FieldsName.ImportNfseEnable, FieldsDescription.ImportNfseEnable, DbType.Int32);
    private TableAdapterField m_ImpNfeInputBatch = new TableAdapterField(FieldsName.ImpNfeInputBatch, FieldsDescription.ImpNfeInputBatch, DbType.Int32);
    private TableAdapterField m_ImpNfeOutputBatch = new TableAdapterField(FieldsName.ImpNfeOutputBatch, FieldsDescription.ImpNfeOutputBatch, DbType.Int32);
    private TableAdapterField m_ImpNfeInputSefaz = new TableAdapterField(FieldsName.ImpNfeInputSefaz, FieldsDescription.ImpNfeInputSefaz, DbType.Int32);
    private TableAdapterField m_ImpCteInputSefaz = new TableAdapterField(FieldsName.ImpCteInputSefaz, FieldsDescription.ImpCteInputSefaz, DbType.Int32);
    private TableAdapterField m_NotSearchForIe = new TableAdapterField(FieldsName.NotSearchForIe, FieldsDescription.NotSearchForIe, DbType.Boolean);
    /// <summary>
    /// UsuarioSefazDfe is the only field created with the number 100 in place of a DbType, and its
    /// property is the only one read with GetString.
    /// </summary>
    private TableAdapterField m_UsuarioSefazDfe = new TableAdapterField(FieldsName.UsuarioSefazDfe, FieldsDescription.UsuarioSefazDfe, 100);
    private TableAdapterField m_ConsultaNfeSefazManual = new TableAdapterField(FieldsName.ConsultaNfeSefazManual, FieldsDescription.ConsultaNfeSefazManual, DbType.Boolean);
    private TableAdapterField m_ConsultaCteSefazManual = new TableAdapterField(FieldsName.ConsultaCteSefazManual, FieldsDescription.ConsultaCteSefazManual, DbType.Boolean);
    private TableAdapterField m_HabilitarImportacaoDeDi = new TableAdapterField(FieldsName.HabilitarImportacaoDeDi, FieldsDescription.HabilitarImportacaoDeDi, DbType.Boolean);
    private TableAdapterField m_CriterioId = new TableAdapterField(FieldsName.CriterioId, FieldsDescription.CriterioId, DbType.Int32);
    private TableAdapterField m_ProcuraroPnPeloCodExportador = new TableAdapterField(FieldsName.ProcuraroPnPeloCodExportador, FieldsDescription.ProcuraroPnPeloCodExportador, DbType.Boolean);
    private TableAdapterField m_HabilitarImportacaoDeNfseAdn = new TableAdapterField(FieldsName.HabilitarImportacaoDeNfseAdn, FieldsDescription.HabilitarImportacaoDeNfseAdn, DbType.Boolean);
    private TableAdapterField m_HabilitarConsultaManualDeNfseAdn = new TableAdapterField(FieldsName.HabilitarConsultaManualDeNfseAdn, FieldsDescription.HabilitarConsultaManualDeNfseAdn, DbType.Boolean);
    private TableAdapterField m_HabilitarEnvioDeManifestoViaServico = new TableAdapterField(FieldsName.HabilitarEnvioDeManifestoViaServico, FieldsDescription.HabilitarEnvioDeManifestoViaServico, DbType.Boolean);
    private TableAdapterField m_HabilitarProvedorExterno = new TableAdapterField(FieldsName.HabilitarProvedorExterno, FieldsDescription.HabilitarProvedorExterno, DbType.Boolean);
    private TableAdapterField m_HabilitarProvedorExternoManual = new TableAdapterField(FieldsName.HabilitarProvedorExternoManual, FieldsDescription.HabilitarProvedorExternoManual, DbType.Boolean);
    private TableAdapterField m_RestringirDocumentosPorUsuario = new TableAdapterField(FieldsName.RestringirDocumentosPorUsuario, FieldsDescription.RestringirDocumentosPorUsuario, DbType.Boolean);
    private TableAdapterField m_HabilitarIntegracao4Unity = new TableAdapterField(FieldsName.HabilitarIntegracao4Unity, FieldsDescription.HabilitarIntegracao4Unity, DbType.Boolean);
    private TableAdapterField m_HabilitarIntegracao4UnityManual = new TableAdapterField(FieldsName.HabilitarIntegracao4UnityManual, FieldsDescription.HabilitarIntegracao4UnityManual, DbType.Boolean);

    /// <summary>
    /// Passes the table name and true to the base constructor; the two handlers are subscribed on
    /// every instance, including the seed object that GeneralSetting_OnAfterCreate builds.
    /// </summary>
    public GeneralSetting()
      : base(Definition.TableName, true)
    {
      OnBeforeUpdate += GeneralSetting_OnBeforeUpdate;
      OnAfterCreate += GeneralSetting_OnAfterCreate;
    }

    /// <summary>
    /// Seeds the table right after it is created: a second instance is given this instance's DBName
    /// and EntityBy 0, then added, so GetSettingCurrent later has a stored row to find. The seed's
    /// other properties keep whatever initial values their field objects hold.
    /// </summary>
    private void GeneralSetting_OnAfterCreate(object Sender, TableAdapterEventArgs e)
    {
      new GeneralSetting
      {
        // DBName is copied so that the seed row is added through the same database as the adapter
        // that raised the create event.
        DBName = DBName,
        EntityBy = 0
      }.Add();
    }

    /// <summary>
    /// Checks this object's own EntityBy, not anything carried in e, and throws with a message
    /// asking for a capture field type. An update of a row still at 0, the value both the seed row
    /// and the GetSettingCurrent fallback start with, cannot go through until EntityBy is set.
    /// </summary>
    private void GeneralSetting_OnBeforeUpdate(object Sender, TableAdapterEventArgs e)
    {
      if (EntityBy == 0)
        throw new Exception("Selecione um tipo campo de captura ");
    }

    public int Id
    {
      get => m_Id.GetInt32();
      set => m_Id.Value = value;
    }

    /// <summary>
    /// Must be nonzero for GeneralSetting_OnBeforeUpdate to let an update pass.
    /// </summary>
    public int EntityBy
    {
      get => m_EntityBy.GetInt32();
      set => m_EntityBy.Value = value;
    }

    public bool ImportNfseEnable
    {
      get => m_ImportNfseEnable.GetBool();
      set => m_ImportNfseEnable.Value = value;
    }

    public bool ImpNfeInputBatch
    {
      get => m_ImpNfeInputBatch.GetBool();
      set => m_ImpNfeInputBatch.Value = value;
    }

    public bool ImpNfeOutputBatch
    {
      get => m_ImpNfeOutputBatch.GetBool();
      set => m_ImpNfeOutputBatch.Value = value;
    }

    public bool ImpNfeInputSefaz
    {
      get => m_ImpNfeInputSefaz.GetBool();
      set => m_ImpNfeInputSefaz.Value = value;
    }

    public bool ImpCteInputSefaz
    {
      get => m_ImpCteInputSefaz.GetBool();
      set => m_ImpCteInputSefaz.Value = value;
    }

    public bool NotSearchForIe
    {
      get => m_NotSearchForIe.GetBool();
      set => m_NotSearchForIe.Value = value;
    }

    public string UsuarioSefazDfe
    {
      get => m_UsuarioSefazDfe.GetString();
      set => m_UsuarioSefazDfe.Value = value;
    }

    public bool ConsultaNfeSefazManual
    {
      get => m_ConsultaNfeSefazManual.GetBool();
      set => m_ConsultaNfeSefazManual.Value = value;
    }

    public bool ConsultaCteSefazManual
    {
      get => m_ConsultaCteSefazManual.GetBool();
      set => m_ConsultaCteSefazManual.Value = value;
    }

    public bool HabilitarImportacaoDeDi
    {
      get => m_HabilitarImportacaoDeDi.GetBool();
      set => m_HabilitarImportacaoDeDi.Value = value;
    }

    /// <summary>
    /// Raw integer behind CriterioEnum; setting either property changes the other, since both use
    /// the one CriterioId field.
    /// </summary>
    public int CriterioId
    {
      get => m_CriterioId.GetInt32();
      set => m_CriterioId.Value = value;
    }

    public bool ProcuraroPnPeloCodExportador
    {
      get => m_ProcuraroPnPeloCodExportador.GetBool();
      set => m_ProcuraroPnPeloCodExportador.Value = value;
    }

    /// <summary>
    /// The getter casts the stored int, and C# enum casts do not check the value. A stored 0
    /// therefore comes back as the enum value 0 whether or not the enum names a member for it. The
    /// setter converts back to int through ConvertExtentions.To&lt;int&gt;.
    /// </summary>
    public CriterioEntidadeEnum CriterioEnum
    {
      get => (CriterioEntidadeEnum) CriterioId;
      set => CriterioId = ConvertExtentions.To<int>(value);
    }

    public bool HabilitarImportacaoDeNfseAdn
    {
      get => m_HabilitarImportacaoDeNfseAdn.GetBool();
      set => m_HabilitarImportacaoDeNfseAdn.Value = value;
    }

    public bool HabilitarConsultaManualDeNfseAdn
    {
      get => m_HabilitarConsultaManualDeNfseAdn.GetBool();
      set => m_HabilitarConsultaManualDeNfseAdn.Value = value;
    }

    public bool HabilitarEnvioDeManifestoViaServico
    {
      get => m_HabilitarEnvioDeManifestoViaServico.GetBool();
      set => m_HabilitarEnvioDeManifestoViaServico.Value = value;
    }

    public bool RestringirDocumentosPorUsuario
    {
      get => m_RestringirDocumentosPorUsuario.GetBool();
      set => m_RestringirDocumentosPorUsuario.Value = value;
    }

    public bool HabilitarProvedorExterno
    {
      get => m_HabilitarProvedorExterno.GetBool();
      set => m_HabilitarProvedorExterno.Value = value;
    }

    public bool HabilitarProvedorExternoManual
    {
      get => m_HabilitarProvedorExternoManual.GetBool();
      set => m_HabilitarProvedorExternoManual.Value = value;
    }

    public bool HabilitarIntegracao4Unity
    {
      get => m_HabilitarIntegracao4Unity.GetBool();
      set => m_HabilitarIntegracao4Unity.Value = value;
    }

    public bool HabilitarIntegracao4UnityManual
    {
      get => m_HabilitarIntegracao4UnityManual.GetBool();
      set => m_HabilitarIntegracao4UnityManual.Value = value;
    }

    /// <summary>
    /// Returns the settings in use: the first stored row that loads, or a fresh unsaved object with
    /// defaults when none does.
    /// </summary>
    public static GeneralSetting GetSettingCurrent()
    {
      // The predicate calls GetByKey on each loaded object in turn, and FirstOrDefault stops at
      // the first that returns true. With one stored row GetByKey runs once; with no rows, or none
      // that loads, the result is null.
      GeneralSetting setting = DBInvOne.GetAll<GeneralSetting>().FirstOrDefault(c => c.GetByKey());
      if (setting == null)
      {
        // The fallback exists in memory only: nothing here calls Add and DBName is not set, so
        // nothing is stored unless the caller saves it.
        setting = new GeneralSetting();
        // Starting EntityBy at 0 means an update of this object fails in
        // GeneralSetting_OnBeforeUpdate until a caller sets it.
        setting.EntityBy = 0;
        setting.ImportNfseEnable = false;
        setting.ImpNfeInputSefaz = false;
        setting.ImpCteInputSefaz = false;
        setting.NotSearchForIe = false;
        setting.UsuarioSefazDfe = string.Empty;
        setting.CriterioId = 0;
        // ImpNfeInputBatch, ImpNfeOutputBatch, ConsultaNfeSefazManual, ConsultaCteSefazManual,
        // HabilitarImportacaoDeDi and ProcuraroPnPeloCodExportador are not assigned in this block,
        // so on the fallback they keep their field objects' initial values.
        setting.HabilitarImportacaoDeNfseAdn = false;
        setting.HabilitarConsultaManualDeNfseAdn = false;
        setting.HabilitarEnvioDeManifestoViaServico = false;
        setting.HabilitarProvedorExterno = false;
        setting.HabilitarProvedorExternoManual = false;
        setting.RestringirDocumentosPorUsuario = false;
        setting.HabilitarIntegracao4Unity = false;
        setting.HabilitarIntegracao4UnityManual = false;
      }
      // Callers always receive an object, never null, but only the loaded case is tied to a stored
      // row.
      return setting;
    }

    /// <summary>
    /// The table name comes from nameof, so it follows the class name: renaming the class changes
    /// the table the base constructor is told to use.
    /// </summary>
    public struct Definition
    {
      public static readonly string TableName = nameof (GeneralSetting);
    }

    /// <summary>
    /// Column names for the field constructors. Each nameof yields the member's own identifier, so
    /// FieldsName.EntityBy is "EntityBy". Renaming a member here renames the column its field maps
    /// to, and rows stored under the old name would no longer line up.
    /// </summary>
    public struct FieldsName
    {
      /// <summary>
      /// Inside this struct, nameof (Id) refers to this static member, so the value is simply "Id".
      /// </summary>
      public static readonly string Id = nameof (Id);
      public static readonly string EntityBy = nameof (EntityBy);
      public static readonly string ImportNfseEnable = nameof (ImportNfseEnable);
      public static readonly string ImpNfeInputBatch = nameof (ImpNfeInputBatch);
      public static readonly string ImpNfeOutputBatch = nameof (ImpNfeOutputBatch);
      public static readonly string ImpNfeInputSefaz = nameof (ImpNfeInputSefaz);
      public static readonly string ImpCteInputSefaz = nameof (ImpCteInputSefaz);
      public static readonly string NotSearchForIe = nameof (NotSearchForIe);
      public static readonly string UsuarioSefazDfe = nameof (UsuarioSefazDfe);
      public static readonly string ConsultaNfeSefazManual = nameof (ConsultaNfeSefazManual);
      public static readonly string ConsultaCteSefazManual = nameof (ConsultaCteSefazManual);
      public static readonly string HabilitarImportacaoDeDi = nameof (HabilitarImportacaoDeDi);
      public static readonly string CriterioId = nameof (CriterioId);
      public static readonly string ProcuraroPnPeloCodExportador = nameof (ProcuraroPnPeloCodExportador);
      public static readonly string HabilitarImportacaoDeNfseAdn = nameof (HabilitarImportacaoDeNfseAdn);
      public static readonly string HabilitarConsultaManualDeNfseAdn = nameof (HabilitarConsultaManualDeNfseAdn);
      public static readonly string HabilitarEnvioDeManifestoViaServico = nameof (HabilitarEnvioDeManifestoViaServico);
      public static readonly string HabilitarProvedorExterno = nameof (HabilitarProvedorExterno);
      public static readonly string HabilitarProvedorExternoManual = nameof (HabilitarProvedorExternoManual);
      public static readonly string RestringirDocumentosPorUsuario = nameof (RestringirDocumentosPorUsuario);
      public static readonly string HabilitarIntegracao4Unity = nameof (HabilitarIntegracao4Unity);
      public static readonly string HabilitarIntegracao4UnityManual = nameof (HabilitarIntegracao4UnityManual);
    }

    /// <summary>
    /// Labels passed as the second argument of each field constructor; they are display text and
    /// play no part in naming columns.
    /// </summary>
    public struct FieldsDescription
    {
      /// <summary>
      /// Id reuses its own name as its label, while every other member here holds a written-out
      /// description.
      /// </summary>
      public static readonly string Id = nameof (Id);
      public static readonly string EntityBy = "capturar entidade por";
      public static readonly string ImportNfseEnable = "Habilitar importação de NFS-e";
      public static readonly string ImpNfeInputBatch = "Habilitar importação de NF-e de entrada em lote";
      public static readonly string ImpNfeOutputBatch = "Habilitar importação de NF-e de saída em lote";
      public static readonly string ImpNfeInputSefaz = "Habilitar importação de NF-e via Sefaz";
      public static readonly string ImpCteInputSefaz = "Habilitar importação de CT-e via Sefaz";
      public static readonly string NotSearchForIe = "Não validar IE para identificação de entidade fiscal";
      public static readonly string UsuarioSefazDfe = "Usuário Sefaz DF-e";
      public static readonly string ConsultaNfeSefazManual = "Habilitar envio de consulta NF-e manual via SEFAZ";
      public static readonly string ConsultaCteSefazManual = "Habilitar envio de consulta CT-e manual via SEFAZ";
      public static readonly string HabilitarImportacaoDeDi = "Habilitar importação de Documento de Importação ";
      public static readonly string CriterioId = "Critério de Consulta Entidade";
      public static readonly string ProcuraroPnPeloCodExportador = "Procurar o PN pelo Código do Exportador";
      public static readonly string HabilitarImportacaoDeNfseAdn = "Habilitar Importação De Nfse Adn";
      public static readonly string HabilitarConsultaManualDeNfseAdn = "Habilitar Consulta Manual De Nfse Adn";
      public static readonly string HabilitarEnvioDeManifestoViaServico = "Habilitar Envio De Manifestos Via Serviço";
      public static readonly string HabilitarProvedorExterno = "Habilitar Provedor Externo";
      public static readonly string HabilitarProvedorExternoManual = "Habilitar Provedor Externo Manual";
      public static readonly string RestringirDocumentosPorUsuario = "Restringir Documentos de serviço por Usuário";
      public static readonly string HabilitarIntegracao4Unity = "Habilitar Integração pribeDex";
      public static readonly string HabilitarIntegracao4UnityManual = "Habilitar Integração pribeDex Manual";
    }
  }
}
