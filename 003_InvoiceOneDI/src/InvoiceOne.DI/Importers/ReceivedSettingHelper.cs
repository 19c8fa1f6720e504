/*
 * Limits which receipt settings, each tied to a tax entity, are offered for the current company
 * database and user. An entity with naoListarEntidadeBaseNaoLogada set stays visible only when its
 * CompanyDb matches the logged-in database. Where that database has multiple branches enabled, the
 * user must also be assigned to the entity's BusinessPlaceId. One extension method expresses this
 * as NotIn conditions on a TableQuery, the other filters an in-memory list. Both skip filtering
 * entirely when no entity has the flag set.
 */
using InvoiceOne.DI.Importers;
using Nampula.DI;
using Nampula.DI.B1;
using Nampula.DI.B1.Helpers;
using Nampula.DI.B1.Users;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using TaxOne.DI;
using TaxOne.DI.Entidades;

namespace InvoiceOne.DI.Importers
{
    public static class ReceivedSettingHelper
    {
        public static TableQuery GetQueryChooseSettinCompany(this TableQuery query, string companyDb, string userName)
        {
            // Clearing first keeps conditions from an earlier call from piling up. It also means
            // the query comes back with no conditions when no entity carries the flag.
            query.Where.Clear();

            if (!ExisteEntidadeConfigurada())
            {
                return query;
            }

            List<ReceiptSetting> companies = DBInvOne.GetAll<ReceiptSetting>();
            List<Entidade> entities = DBTaxOne.GetAll<Entidade>();

            // Without multiple branches only the database match matters, so a flagged entity from
            // another database gets its own NotIn condition.
            if (!BaseMultiBranch(companyDb))
            {
                foreach (ReceiptSetting company in companies)
                {
                    Entidade entity = entities.Find(x => x.ID == company.EntityId);

                    if (entity.naoListarEntidadeBaseNaoLogada && entity.CompanyDb != companyDb)
                    {
                        query.Where.Add(new QueryParam(ReceiptSetting.FieldsName.EntityId, DbType.Int32, company.EntityId, eCondition.NotIn));
                    }
                }

                return query;
            }

            // The user's branch assignments are read once and checked for every setting below.
            List<UserBranchAssignment> branchs = GeUserAssignment(companyDb, userName);

            foreach (ReceiptSetting company in companies)
            {
                Entidade entity = entities.Find(x => x.ID == company.EntityId);

                // A flagged entity is excluded if the user has no assignment to its branch or it
                // belongs to another database; an unflagged entity is never excluded. For example,
                // a flagged entity of database A with branch 3 stays for a user in A assigned
                // branches 1 and 3, and is excluded when only branch 1 is assigned.
                if (entity != null &&
                   ((entity.naoListarEntidadeBaseNaoLogada && !branchs.Exists(c => c.BPLId == entity.BusinessPlaceId))
                    || (entity.naoListarEntidadeBaseNaoLogada && entity.CompanyDb != companyDb)))
                {
                    query.Where.Add(new QueryParam(ReceiptSetting.FieldsName.EntityId, DbType.Int32, company.EntityId, eCondition.NotIn));
                }
            }

            return query;
        }

        public static List<ConfiguracaoDeRecebimento> GetReceivedSettingCompanies(this List<ConfiguracaoDeRecebimento> companies, string companyDb, string userName)
        {
            if (!ExisteEntidadeConfigurada())
            {
                return companies;
            }

            // Without a database or user to compare against, the list is returned as given.
            if (string.IsNullOrEmpty(companyDb) || string.IsNullOrEmpty(userName))
            {
                return companies;
            }

            if (!BaseMultiBranch(companyDb))
            {
                return GetSettingCompanies(companies, companyDb);
            }

            return GetReceivedSettingCompaniesForUser(companies, companyDb, userName);
        }

        private static List<ConfiguracaoDeRecebimento> GetReceivedSettingCompaniesForUser(List<ConfiguracaoDeRecebimento> companies, string companyDb, string userName)
        {
            List<UserBranchAssignment> userBranchs = GeUserAssignment(companyDb, userName);
            List<Entidade> entities = DBTaxOne.GetAll<Entidade>();

            // With no branch assignments, the result is built from a fresh ReceiptSetting query
            // rather than the given list. It holds every stored setting except flagged entities of
            // other databases, mapped back through ToConfiguracao.
            if (!userBranchs.Any())
            {
                ReceiptSetting settings = DBInvOne.CreateObject<ReceiptSetting>();

                TableQuery query = new TableQuery(settings, false);

                foreach (ConfiguracaoDeRecebimento itemCompany in companies)
                {
                    Entidade entity = entities.First(x => x.ID == itemCompany.EntidadeId);

                    if (entity.naoListarEntidadeBaseNaoLogada && !entity.CompanyDb.Equals(companyDb))
                    {
                        query.Where.Add(new QueryParam(ReceiptSetting.FieldsName.EntityId, DbType.Int32, itemCompany.EntidadeId, eCondition.NotIn));
                    }
                }

                return ToConfiguracao(settings.FillCollection<ReceiptSetting>(query));
            }

            List<ConfiguracaoDeRecebimento> companiesFilter = new List<ConfiguracaoDeRecebimento>();

            foreach (ConfiguracaoDeRecebimento company in companies)
            {
                Entidade entity = entities.First(x => x.ID == company.EntidadeId);
                // Both conditions hold for any unflagged entity, while a flagged one must match
                // the database and one of the user's branches.
                bool isLegalEntityIsDefault = !entity.naoListarEntidadeBaseNaoLogada || entity.CompanyDb.Equals(companyDb);
                bool isBranchOfTheCompanyUser = !entity.naoListarEntidadeBaseNaoLogada || userBranchs.Exists(c => c.BPLId == entity.BusinessPlaceId);

                if (isLegalEntityIsDefault && isBranchOfTheCompanyUser)
                {
                    // Only the first setting per EntidadeId is kept, so an entity listed twice
                    // appears once.
                    if (!companiesFilter.Exists(c => c.EntidadeId == company.EntidadeId))
                    {
                        companiesFilter.Add(company);
                    }
                }

            }
            
            return companiesFilter;
        }

        private static List<ConfiguracaoDeRecebimento> ToConfiguracao(List<ReceiptSetting> settings)
        {
            return settings.Select(ToComfiguracao).ToList();
        }

        private static ConfiguracaoDeRecebimento ToComfiguracao(ReceiptSetting setting)
        {
            // Each setting costs one key lookup on the entity table. Only the entity's ID and
            // CompanyDb are carried into the result.
            Entidade entidade = DBTaxOne.GetByKey<Entidade>(setting.EntityId, "Entidades");

            return new ConfiguracaoDeRecebimento
            {
                EntidadeId = entidade.ID,
                CompanyDb = entidade.CompanyDb
            };
        }

        private static List<ConfiguracaoDeRecebimento> GetSettingCompanies(List<ConfiguracaoDeRecebimento> companies, string companyDb)
        {
            List<ConfiguracaoDeRecebimento> listComp = new List<ConfiguracaoDeRecebimento>();
            List<Entidade> entities = DBTaxOne.GetAll<Entidade>();

            foreach (ConfiguracaoDeRecebimento company in companies)
            {
                Entidade entity = entities.Find(x => x.ID == company.EntidadeId);

                // Keeps unflagged entities and flagged ones from the current database; no branch
                // check applies on this path.
                if (!entity.naoListarEntidadeBaseNaoLogada || entity.CompanyDb.Equals(companyDb))
                {
                    listComp.Add(company);
                }
            }

            return listComp;
        }

        private static bool ExisteEntidadeConfigurada()
        {
            Entidade entity = DBTaxOne.CreateObject<Entidade>();

            TableQuery queryGetData = new TableQuery(entity, false, "T1");
            queryGetData.Fields.Add(entity.Collumns[Entidade.FieldsName.ID]);
            // The result is true when at least one entity row has the flag set; only the ID column
            // is read.
            queryGetData.Where.Add(new QueryParam(entity.Collumns[Entidade.FieldsName.naoListarEntidadeBaseNaoLogada], eCondition.EqualTo, true));

            return entity.GetData(queryGetData).Rows.Count > 0;
        }

        private static List<UserBranchAssignment> GeUserAssignment(string companyDb, string userName)
        {
            // Assignments are read from the given company database and matched on UserCode equal
            // to userName.
            UserBranchAssignment obj = new UserBranchAssignment(companyDb);

            TableQuery query = new TableQuery(obj, false);
            query.Where.Add(new QueryParam(obj.Collumns[UserBranchAssignment.FieldsName.UserCode], userName));

            return obj.FillCollection<UserBranchAssignment>(query);
        }

        private static bool BaseMultiBranch(string companyDb)
        {
            // Multi-branch mode comes from that database's administration setting MltpBrnchs.
            return B1Helper.GetAdministration(companyDb).MltpBrnchs == eYesNo.Yes;
        }
    }
}
