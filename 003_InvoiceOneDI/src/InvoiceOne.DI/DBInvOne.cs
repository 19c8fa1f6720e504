/*
 * Exposes one lazily created database adapter whose name depends on IsTest, and runs upgrade steps
 * whenever the base adapter raises its after-update event. Each version-gated step runs when the
 * previous version is above 0.0 and at or below that step's bound, while the e-mail template and
 * DANFE refresh run on every update. All static helpers build adapters through CreateObject, which
 * stamps each one with the singleton's database name. So the first call to any helper creates the
 * singleton and fixes its name. Queries filter by column-name/value pairs, and saves go through
 * SaveLines on a fresh adapter.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using Nampula.DI;
using TaxOne.DI;

namespace InvoiceOne.DI
{
    public class DBInvOne : DataBaseAdapter
    {
        // criada no primeiro uso, e não na iniciação do tipo: IsTest definido antes vale para ela
        private static readonly Lazy<DBInvOne> _instance = new Lazy<DBInvOne>(() => new DBInvOne());

        /// <summary>
        /// Reading this runs the constructor once; Lazy's default mode makes concurrent first reads
        /// share that single instance.
        /// </summary>
        public static DBInvOne Instance => _instance.Value;

        /// <summary>
        /// Only the constructor reads this, so setting it after an instance exists does not rename
        /// that instance.
        /// </summary>
        public static bool IsTest;

        public DBInvOne() : base()
        {
            DataBaseName = IsTest ? "DBInvOneTest" : "DBInvOne";
            Assembly = Assembly.GetExecutingAssembly();

            // The handler is attached per instance, so each constructed adapter runs the upgrade
            // steps when the base raises OnAfterUpdate.
            this.OnAfterUpdate += DBInvOne_OnAfterUpdate;
        }

        /// <summary>
        /// Worked example: with OldVersion 23.9.6.29349, the first three bounds are lower and their
        /// steps are skipped. DropTableSettingCst runs because the bound is inclusive, and the
        /// 24.12 and 25.4 steps run too. An OldVersion of 0.0 or lower skips every gated step.
        /// </summary>
        void DBInvOne_OnAfterUpdate(object sender, DBEventArgs e)
        {
            Version veryOldVersionForCompatibility = new Version("0.00");

            if (e.OldVersion > veryOldVersionForCompatibility &&
                e.OldVersion <= new Version("22.3.24.22300"))
            {
                AtualizarEventos();
            }
            if (e.OldVersion > veryOldVersionForCompatibility &&
                e.OldVersion <= new Version("22.4.26.22707"))
            {
                AlterarCamposDfe();
            }
            if (e.OldVersion > veryOldVersionForCompatibility &&
                e.OldVersion <= new Version("23.1.27.26151"))
            {
                AlterarCampoItemCodeTabelaEscalRelevante();
            }
            if (e.OldVersion > veryOldVersionForCompatibility &&
                e.OldVersion <= new Version("23.9.6.29349"))
            {
                DropTableSettingCst();
            }
            if (e.OldVersion > veryOldVersionForCompatibility &&
                e.OldVersion <= new Version("24.12.13.41906"))
            {
                AlterarCampoEmailsEnviadosTabelaProcessHist();
            }
            if (e.OldVersion > veryOldVersionForCompatibility &&
                e.OldVersion <= new Version("25.4.1.44957"))
            {
                AtualizarStatusSefazNfe();
            }

            // These two are not gated by version, so they run on every update.
            AtualizarTemplateEmail();
            AtualizarDanfes();
        }

        private void AtualizarStatusSefazNfe()
        {
            var codigoSitucaoDaNfeNaSefaz = new Processes.CodigoSituacaoDaNfeNaSefaz();
            codigoSitucaoDaNfeNaSefaz.AtualizarCodigosDeSituacaoSefaz();
        }

        /// <summary>
        /// Widens EmailsEnviados to nvarchar(2000) using each engine's ALTER syntax. Both branches
        /// send the statement through the same SqlServerExecute call.
        /// </summary>
        private void AlterarCampoEmailsEnviadosTabelaProcessHist()
        {
            if (Connection.Instance.IsHana)
            {
                const string queryAlterCamposDfeHana = "ALTER TABLE \"ProcessHist\" alter (\"EmailsEnviados\" NVARCHAR(2000))";

                Connection.Instance.SqlServerExecute(queryAlterCamposDfeHana);
            }
            else
            {
                const string queryAlterCamposDfeSqlServer = "alter table [dbo].[ProcessHist] alter column [EmailsEnviados] nvarchar(2000);";
                
                Connection.Instance.SqlServerExecute(queryAlterCamposDfeSqlServer);
            }
        }

        private void AtualizarTemplateEmail()
        {
            Email.TemplateEmailNfeService templateEmailService = new Email.TemplateEmailNfeService();

	        // Both body-type changes receive the name from GetDataBase, and the template
	        // insert-or-update runs after them.
	        templateEmailService.ChangeDataTypeBodyTemplateApi(GetDataBase());
		    templateEmailService.ChangeDataTypeBodyCceTemplateApi(GetDataBase());
            templateEmailService.InsertOrUpdateTemplateApi();
        }

        private void AtualizarDanfes()
        {
            // Nothing is done unless the LayoutImpressao table exists in this database.
            if (!ExisteTabelaDanfeCustomizada()) return;

            // The layout service gets the singleton's name rather than reading this object's
            // field.
            var databaseName = Instance.DataBaseName;
            var servicoDeDanfesCustomizado = new Impressao.ServicoDeDanfeCustomizado();
            servicoDeDanfesCustomizado.AtualizarLayouts(databaseName);
        }

        private bool ExisteTabelaDanfeCustomizada()
        {
            return Connection.Instance.ExistsTable(DataBaseName, "LayoutImpressao");
        }

        private void AtualizarEventos()
        {
            var eventProcess = new Events.EventOld.EventProcess();
            eventProcess.AtualizarEventos();
        }

        private void AlterarCampoItemCodeTabelaEscalRelevante()
        {
        }

        private string GetDataBase()
        {
            // Outside a hosted environment this returns the literal name, even when IsTest made
            // DataBaseName the test name.
            return Connection.Instance.ConnectionParameter.IsHostedEnvironment ? DataBaseName : "DBInvOne";
        }

        private void DropTableSettingCst()
        {
            // Returns without changes if the table is absent.
            if (!Connection.Instance.ExistsTable(DataBaseName, Settings.SettingCst.Definition.TableName))
                return;

            // Worked example: with 11 or fewer rows the four codes below are added, so 11 becomes
            // 15. With 12 or more rows nothing is added. One object is reused, and Add is called
            // after Code and Situation are reassigned each time.
            if (GetAll<Settings.SettingCst>().Count <= 11)
            {
                var settingCst = CreateObject<Settings.SettingCst>();

                settingCst.Code = "02";
                settingCst.Situation = "Nacional Tributação monofásica própria sobre combustíveis";
                settingCst.Add();

                settingCst.Code = "15";
                settingCst.Situation = "Nacional Tributação monofásica própria e com responsabilidade pela retenção sobre combustíveis";
                settingCst.Add();

                settingCst.Code = "53";
                settingCst.Situation = "Nacional Tributação monofásica sobre combustíveis com recolhimento diferido";
                settingCst.Add();

                settingCst.Code = "61";
                settingCst.Situation = "Nacional Tributação monofásica sobre combustíveis cobrada anteriormente";
                settingCst.Add();
            }
        }

        private void AlterarCamposDfe()
        {
            // Only LayoutDeImportacaoTag is checked, yet the branches below alter four tables.
            // Columns become NVARCHAR(500) NULL in the syntax of the detected engine.
            if (!Connection.Instance.ExistsTable(DataBaseName, "LayoutDeImportacaoTag"))
                return;

            if (Connection.Instance.IsHana)
            {
                string queryAlterCamposDfeHana = "ALTER TABLE \"LayoutDeImportacaoTag\" ALTER (\"Tag\" NVARCHAR(500) NULL)";
                Connection.Instance.SqlServerExecute(queryAlterCamposDfeHana);

                queryAlterCamposDfeHana = "ALTER TABLE \"LayoutDeImportacaoDfe\" ALTER (\"TagPadrao\" NVARCHAR(500) NULL)";
                Connection.Instance.SqlServerExecute(queryAlterCamposDfeHana);

                queryAlterCamposDfeHana = "ALTER TABLE \"LayoutDeImportacaoDfe\" ALTER (\"TagItemPadrao\" NVARCHAR(500) NULL)";
                Connection.Instance.SqlServerExecute(queryAlterCamposDfeHana);

                queryAlterCamposDfeHana = "ALTER TABLE \"LayoutDeImportacaoCampos\" ALTER (\"Caminho\" NVARCHAR(500) NULL)";
                Connection.Instance.SqlServerExecute(queryAlterCamposDfeHana);

                queryAlterCamposDfeHana = "ALTER TABLE \"LayoutDeImportacaoCampoDeUsuario\" ALTER (\"CaminhoXml\" NVARCHAR(500) NULL)";
                Connection.Instance.SqlServerExecute(queryAlterCamposDfeHana);
            }
            else
            {
                string queryAlterCamposDfeSqlServer = "ALTER TABLE [dbo].[LayoutDeImportacaoTag] ALTER COLUMN [Tag] NVARCHAR(500) NULL";
                Connection.Instance.SqlServerExecute(queryAlterCamposDfeSqlServer);

                queryAlterCamposDfeSqlServer = "ALTER TABLE [dbo].[LayoutDeImportacaoDfe] ALTER COLUMN [TagPadrao] NVARCHAR(500) NULL";
                Connection.Instance.SqlServerExecute(queryAlterCamposDfeSqlServer);

                queryAlterCamposDfeSqlServer = "ALTER TABLE [dbo].[LayoutDeImportacaoDfe] ALTER COLUMN [TagItemPadrao] NVARCHAR(500) NULL";
                Connection.Instance.SqlServerExecute(queryAlterCamposDfeSqlServer);

                queryAlterCamposDfeSqlServer = "ALTER TABLE [dbo].[LayoutDeImportacaoCampos] ALTER COLUMN [Caminho] NVARCHAR(500) NULL";
                Connection.Instance.SqlServerExecute(queryAlterCamposDfeSqlServer);

                queryAlterCamposDfeSqlServer = "ALTER TABLE [dbo].[LayoutDeImportacaoCampoDeUsuario] ALTER COLUMN [CaminhoXml] NVARCHAR(500) NULL";
                Connection.Instance.SqlServerExecute(queryAlterCamposDfeSqlServer);
            }
        }

        /// <summary>
        /// Reading Instance here can be what creates the singleton, so IsTest must be set before
        /// the first helper call.
        /// </summary>
        public static TT CreateObject<TT>() where TT : DataObject, new()
        {
            var obj = new TT();

            obj.DBName = Instance.DataBaseName;

            return obj;
        }

        /// <summary>
        /// Each pair looks up a column by its key in Collumns and adds one condition on that
        /// column's value. With no pairs, no condition is added.
        /// </summary>
        public static List<TT> GetAll<TT>(params KeyValuePair<string, object>[] pParams) where TT : TableAdapter, new()
        {
            var obj = CreateObject<TT>();
            var query = new TableQuery(obj);
            foreach (var _param in pParams)
                query.Where.Add(new QueryParam((obj.Collumns[_param.Key]), _param.Value));
            return obj.FillCollection<TT>(query);
        }

        public static DataTable GetData<TT>(params KeyValuePair<string, object>[] pParams) where TT : TableAdapter, new()
        {
            var obj = CreateObject<TT>();
            var query = new TableQuery(obj);
            foreach (var _param in pParams)
                query.Where.Add(new QueryParam((obj.Collumns[_param.Key]), _param.Value));

            return obj.GetData(query);
        }
        /// <summary>
        /// Same as GetAll, but WithoutNotLock is set on the adapter before the query is built from
        /// it.
        /// </summary>
        public static List<TT> GetAllWithoutNoLock<TT>(params KeyValuePair<string, object>[] pParams) where TT : TableAdapter, new()
        {
            var obj = CreateObject<TT>();
            obj.WithoutNotLock = true;
            var query = new TableQuery(obj);
            foreach (var _param in pParams)
                query.Where.Add(new QueryParam((obj.Collumns[_param.Key]), _param.Value));
            return obj.FillCollection<TT>(query);
        }

        /// <summary>
        /// Only single-key tables are accepted: more than one key field throws
        /// ArgumentOutOfRangeException, and zero key fields make First throw. When no row is found,
        /// the method throws if a description is given and returns null otherwise.
        /// </summary>
        public static TT GetByKey<TT>(object pId, string pObjDescription = null) where TT : TableAdapter, new()
        {
            var obj = CreateObject<TT>();
            if (obj.KeyFields.Count > 1)
                throw new ArgumentOutOfRangeException("pId");
            obj.KeyFields.First().Value = pId;
            var sucesso = obj.GetByKey();
            if (!sucesso && !string.IsNullOrEmpty(pObjDescription))
                throw new Exception($"Não encontrado [{pObjDescription}] com o código [{pId}]");

            if (!sucesso && string.IsNullOrEmpty(pObjDescription))
                return null;

            return obj;
        }

        /// <summary>
        /// The whole list is handed to SaveLines on one fresh adapter bound to the singleton's
        /// database.
        /// </summary>
        public static void Save<TT>(List<TT> pList) where TT : TableAdapter, new()
        {
            var obj = CreateObject<TT>();
            obj.SaveLines(pList);
        }

        internal static string DatabaseName()
        {
            return Instance.DataBaseName;
        }

        /// <summary>
        /// Wraps the single object in a one-element list so it goes through the same SaveLines
        /// path.
        /// </summary>
        public static void Save<T>(T pObj) where T : TableAdapter, new()
        {
            Save(new List<T> { pObj });
        }
    }
}
