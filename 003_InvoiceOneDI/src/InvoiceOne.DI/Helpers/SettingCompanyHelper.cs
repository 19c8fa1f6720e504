/*
 * Works out which setting companies a user may choose: any company whose Entidade is flagged
 * naoListarEntidadeBaseNaoLogada is hidden when that entity belongs to another company database,
 * and, in a database with multiple branches enabled, also when the user has no assignment to the
 * entity's business place. One entry point writes the result as exclusion conditions on a
 * TableQuery, and the other filters a list in memory. Both return their input untouched when no
 * entity carries the flag. Setting companies are matched to entities through CompanyId against
 * Entidade.ID.
 */
using InvoiceOne.DI.Settings;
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

namespace InvoiceOne.DI.Helpers
{
    public static class SettingCompanyHelper
    {
        /// <summary>
        /// Clears any earlier Where conditions first, so filters the caller added before this call
        /// are lost; then it adds one Id NotEqual condition per hidden company. A company with no
        /// matching entity gets no condition and stays selectable.
        /// </summary>
        public static TableQuery GetQueryChooseSettinCompany(this TableQuery query, string companyDb, string userName)
        {
            query.Where.Clear();
            if (!ExisteEntidadeConfigurada())
                return query;

            List<SettingCompany> settingCompanies = DBInvOne.GetAll<SettingCompany>();
            List<Entidade> entities = DBTaxOne.GetAll<Entidade>();
            if (!BaseMultiBranch(companyDb))
            {
                foreach (var company in settingCompanies)
                {
                    Entidade entity = entities.Find(x => x.ID == company.CompanyId);
                    if (entity == null) continue;
                    if (entity.naoListarEntidadeBaseNaoLogada && entity.CompanyDb != companyDb)
                        query.Where.Add(new QueryParam(SettingCompany.FieldsName.Id, DbType.Int32, company.Id, eCondition.NotEqual));
                }

                return query;
            }

            List<UserBranchAssignment> userAssignment = GeUserAssignment(companyDb, userName);
            foreach (var company in settingCompanies)
            {
                Entidade entity = entities.Find(x => x.ID == company.CompanyId);
                if (entity == null) continue;
                // In multi-branch mode a flagged entity is hidden if either test fails. For
                // example, a flagged entity in the current database with BusinessPlaceId 3 is
                // still hidden when none of the user's assignments has BPLId 3.
                if ((entity.naoListarEntidadeBaseNaoLogada && !userAssignment.Exists(c => c.BPLId == entity.BusinessPlaceId)) ||
                    (entity.naoListarEntidadeBaseNaoLogada && entity.CompanyDb != companyDb))
                    query.Where.Add(new QueryParam(SettingCompany.FieldsName.Id, DbType.Int32, company.Id, eCondition.NotEqual));
            }

            return query;
        }

        public static List<SettingCompany> GetSettingCompanies(this List<SettingCompany> companies, string companyDb, string userName)
        {
            if (!ExisteEntidadeConfigurada())
                return companies;

            // With no database or user name there is nothing to test against, so the list comes
            // back unfiltered.
            if (string.IsNullOrEmpty(companyDb) || string.IsNullOrEmpty(userName))
                return companies;

            return !BaseMultiBranch(companyDb) 
                ? GetSettingCompanies(companies, companyDb) 
                : GetCompaniesForUser(companies, companyDb, userName);
        }

        /// <summary>
        /// Returns true as soon as one entity row has the flag set; it selects only the ID column
        /// because only the row count is used.
        /// </summary>
        private static bool ExisteEntidadeConfigurada()
        {
            var entidade = DBTaxOne.CreateObject<Entidade>();
            var tableQuery = new TableQuery(entidade, false, "T1");

            tableQuery.Fields.Add(entidade.Collumns[Entidade.FieldsName.ID]);
            tableQuery.Where.Add(new QueryParam(entidade.Collumns[Entidade.FieldsName.naoListarEntidadeBaseNaoLogada], eCondition.Equal, true));
           
            return entidade.GetData(tableQuery).Rows.Count != 0;
        }

        private static List<SettingCompany> GetCompaniesForUser(List<SettingCompany> companies, string companyDb, string userName)
        {
            var userAssignment = GeUserAssignment(companyDb, userName);
            List<Entidade> entities = DBTaxOne.GetAll<Entidade>();

            // When the user has no branch assignments, the result is read again from the
            // SettingCompany table rather than taken from the given list. The query leaves out
            // only flagged entities of other databases, so the branch test is skipped.
            if (!userAssignment.Any())
            {
                var entity = DBInvOne.CreateObject<SettingCompany>();
                var query = new TableQuery(entity);
                foreach (var itemCompany in companies)
                {
                    Entidade entidade = entities.FirstOrDefault(x => x.ID == itemCompany.CompanyId);
                    if (entidade != null && entidade.naoListarEntidadeBaseNaoLogada && !entidade.CompanyDb.Equals(companyDb))
                    {
                        query.Where.Add(new QueryParam(SettingCompany.FieldsName.Id, DbType.Int32, itemCompany.Id, eCondition.NotEqual));
                    }
                }
                return entity.FillCollection<SettingCompany>(query);
            }

            var settingCompanies = new List<SettingCompany>();
            foreach (var company in companies)
            {
                Entidade entidade = entities.FirstOrDefault(x => x.ID == company.CompanyId);
                if (entidade == null) continue;
                // The same two exclusions as in the query path, tested one after the other.
                if (entidade.naoListarEntidadeBaseNaoLogada && !entidade.CompanyDb.Equals(companyDb)) continue;
                if (entidade.naoListarEntidadeBaseNaoLogada && !userAssignment.Exists(c => c.BPLId == entidade.BusinessPlaceId))
                    continue;

                // Keeps the first entry for each Id, so duplicates in the input list appear only
                // once.
                if (!settingCompanies.Exists(c => c.Id == company.Id))
                    settingCompanies.Add(company);
            }

            return settingCompanies;
        }

        private static List<SettingCompany> GetSettingCompanies(List<SettingCompany> companies, string companyDb)
        {
            List<SettingCompany> settingCompanies = new List<SettingCompany>();
            List<Entidade> entities = DBTaxOne.GetAll<Entidade>();
            foreach (var company in companies)
            {
                Entidade entidade = entities.Find(x => x.ID == company.CompanyId);
                if (entidade == null) continue;
                // An entity without the flag is always kept; a flagged one is kept only when its
                // CompanyDb equals the current database.
                if (!entidade.naoListarEntidadeBaseNaoLogada || entidade.CompanyDb.Equals(companyDb))
                {
                    settingCompanies.Add(company);
                }
            }

            return settingCompanies;
        }

        /// <summary>
        /// Reads branch assignments from the given company database, keeping the rows whose
        /// UserCode equals the user name; an empty list means the user has no assignments.
        /// </summary>
        private static List<UserBranchAssignment> GeUserAssignment(string companyDb, string userName)
        {
            var assignment = new UserBranchAssignment(companyDb);
            var query = new TableQuery(assignment);
            query.Where.Add(new QueryParam(assignment.Collumns[UserBranchAssignment.FieldsName.UserCode], userName));
            return assignment.FillCollection<UserBranchAssignment>(query);
        }

        /// <summary>
        /// Multi-branch mode is read from the company's administration settings each time this is
        /// called.
        /// </summary>
        private static bool BaseMultiBranch(string companyDb) =>
            B1Helper.GetAdministration(companyDb).MltpBrnchs == eYesNo.Yes;
    }
}
