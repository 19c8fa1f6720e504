/*
 * Stores a settings record holding CompanyFromId and keeps three child lists (companies, sequence
 * codes and catalog object types) in step with it through table-adapter events. After a select,
 * each list is replaced with every row of its type read through DBInvOne.GetAll. After an add or
 * update, sequence codes of removed companies are also marked removed, then all three lists are
 * saved. Before removal, every child line is marked removed and saved. On table creation one
 * record is seeded.
 */
using Nampula.DI;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using InvoiceOne.DI.Scripts;
using TaxOne.Tipos;
using static TaxOne.Tipos.ConvertExtentions;

namespace InvoiceOne.DI.Settings
{
    public class Setting : TableAdapter
    {
        public Setting() : base(Definition.TableName, false)
        {
            // The lists start empty so the save and remove handlers can enumerate them even when
            // no select has run yet.
            Companies = new List<SettingCompany>();
            SeqCodes = new List<SettingCompanySeqCode>();
            CatelogsObjTypes = new List<SettingCompanyCatalogObjType>();

            // Add and update share one handler, so child lines are saved the same way after
            // either.
            this.OnAfterAdd += Setting_OnAfterSave;
            this.OnAfterUpdate += Setting_OnAfterSave;

            this.OnAfterSelect += Setting_OnAfterSelect;
            this.OnBeforeRemove += Setting_OnBeforeRemove;
            this.OnAfterCreate += Setting_OnAfterCreate;
        }

        /// <summary>
        /// Seeds the newly created table with one record whose CompanyFromId is 0.
        /// </summary>
        void Setting_OnAfterCreate(object sender, TableAdapterEventArgs e)
        {
            var setting = DBInvOne.CreateObject<Setting>();
            setting.CompanyFromId = 0;

            setting.Add();
        }


        private readonly TableAdapterField m_Id = new TableAdapterField(FieldsName.Id, FieldsDescription.Id, DbType.Int32, 11, 0, true, true);
        private readonly TableAdapterField m_CompanyFromId = new TableAdapterField(FieldsName.CompanyFromId, FieldsDescription.CompanyFromId, DbType.Int32);

        /// <summary>
        /// Calls this() first so the lists and event handlers exist before CopyBy copies the values
        /// from pSetting.
        /// </summary>
        public Setting(Setting pSetting) : this()
        {
            this.CopyBy(pSetting);
        }

        public struct Definition
        {
            public readonly static string TableName = "Setting";
        }

        public struct FieldsName
        {
            public readonly static string Id = "Id";
            public readonly static string CompanyFromId = "CompanyFromId";
        }

        public struct FieldsDescription
        {
            public readonly static string Id = "Código";
            public readonly static string CompanyFromId = "CompanyFromId";
        }

        public int Id
        {
            get { return m_Id.GetInt32(); }
            set { m_Id.Value = value; }
        }

        public int CompanyFromId
        {
            get { return m_CompanyFromId.GetInt32(); }
            set { m_CompanyFromId.Value = value; }
        }

        public List<SettingCompany> Companies { get; set; }
        public List<SettingCompanySeqCode> SeqCodes { get; set; }
        public List<SettingCompanyCatalogObjType> CatelogsObjTypes { get; set; }





        /// <summary>
        /// Child lines are marked removed and saved before the record itself goes, so none are left
        /// behind.
        /// </summary>
        void Setting_OnBeforeRemove(object sender, TableAdapterEventArgs e)
        {
            Companies.SetState(eState.Removed);
            SeqCodes.SetState(eState.Removed);
            CatelogsObjTypes.SetState(eState.Removed);

            SaveLines(Companies);
            SaveLines(SeqCodes);
            SaveLines(CatelogsObjTypes);
        }

        /// <summary>
        /// The lists are replaced outright, so any line changes not yet saved are discarded.
        /// </summary>
        void Setting_OnAfterSelect(object sender, TableAdapterEventArgs e)
        {
            this.Companies = DBInvOne.GetAll<SettingCompany>();
            this.SeqCodes = DBInvOne.GetAll<SettingCompanySeqCode>();
            this.CatelogsObjTypes = DBInvOne.GetAll<SettingCompanyCatalogObjType>();
        }

        void Setting_OnAfterSave(object sender, TableAdapterEventArgs e)
        {
            Companies.ForEach(c =>
            {
                c.ChekcIfTransporterCordExists();
            });
           
            if (!Companies.IsEmpty())
            {
                var deletedCompanies = Companies.Where(c => c.StateRecord == eState.Removed);
                foreach (var item in deletedCompanies)
                {
                    // Sequence codes are matched by CompanyId. For example, a removed company with
                    // CompanyId 5 marks every SeqCodes entry with CompanyId 5 as removed. This
                    // must happen before SaveLines(SeqCodes) so those entries are removed in the
                    // same save.
                    var deletedSeqCodes = SeqCodes.Where(c => c.CompanyId == item.CompanyId).ToList();
                    if(!deletedSeqCodes.IsEmpty())
                    {
                        deletedSeqCodes.SetState(eState.Removed);
                    }
                }
            }

                //Na company foi removida, devemos excluir as sequencias customizados dela também, que existem na table SettingCompanySeqCode

                SaveLines(Companies);
            SaveLines(SeqCodes);
            SaveLines(CatelogsObjTypes);

            // The procs are updated from SettingCompany rows read again after the save, not from
            // the in-memory list.
            if (Companies.Any())
                new TransNoticeService().UpdateProcs(DBInvOne.GetAll<SettingCompany>());

        }
    }
}
