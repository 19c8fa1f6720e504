using System.Collections.Generic;
using System.Data;
using System.Linq;
using Nampula.DI;
using Nampula.DI.B1;
using Nampula.DI.B1.Helpers;
using Nampula.DI.B1.Users;
using TaxOne.DI.Entidades;

namespace TaxOne.DI.Helpers
{
    // Quais entidades um usuário do SAP pode ver: uma entidade marcada "não listar entidade de base não logada" só aparece
    // no seu próprio banco de empresa e, numa empresa com filiais, só para os usuários da sua filial.
    public static class EntityHelper
    {
        public static List<Entidade> GetEntities(List<Entidade> pEntidades, string pCompanyDb, string pUserName)
        {
            if (string.IsNullOrEmpty(pCompanyDb) || string.IsNullOrEmpty(pUserName))
                return pEntidades;

            var filiais = ObterFiliaisDoUsuario(pCompanyDb, pUserName);
            return pEntidades.Where(c => PodeListar(c, pCompanyDb, filiais)).ToList();
        }

        public static TableQuery GetQueryChooseEntity(this TableQuery pQuery, string pCompanyDb, string pUserName)
        {
            pQuery.Where.Clear();

            var filiais = ObterFiliaisDoUsuario(pCompanyDb, pUserName);
            foreach (var entidade in DBTaxOne.GetAll<Entidade>().Where(c => !PodeListar(c, pCompanyDb, filiais)))
                pQuery.Where.Add(new QueryParam(Entidade.FieldsName.ID, DbType.Int32, entidade.ID, eCondition.NotIn));

            return pQuery;
        }

        private static bool PodeListar(Entidade pEntidade, string pCompanyDb, List<UserBranchAssignment> pFiliais)
        {
            if (!pEntidade.naoListarEntidadeBaseNaoLogada)
                return true;
            if (pEntidade.CompanyDb != pCompanyDb)
                return false;
            return pFiliais == null || !pFiliais.Any() || pFiliais.Exists(c => c.BPLId == pEntidade.BusinessPlaceId);
        }

        // null quando a empresa não tem filiais
        private static List<UserBranchAssignment> ObterFiliaisDoUsuario(string pCompanyDb, string pUserName)
        {
            if (B1Helper.GetAdministration(pCompanyDb).MltpBrnchs != eYesNo.Yes)
                return null;

            var obj = new UserBranchAssignment(pCompanyDb);
            var query = new TableQuery(obj, false);
            query.Where.Add(new QueryParam(obj.Collumns[UserBranchAssignment.FieldsName.UserCode], pUserName));
            return obj.FillCollection<UserBranchAssignment>(query);
        }
    }
}
