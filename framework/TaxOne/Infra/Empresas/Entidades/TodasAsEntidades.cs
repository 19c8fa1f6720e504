/*
 * Reads the entities flagged for partner regularization from the Entidade table of SBO_TaxOne,
 * ordered by ID. It then fills each UserId by looking up that entity's UserName in the OUSR table
 * of its own company database. Both queries go through Connection.Instance and the current SQL
 * dialect.
 */
using System.Collections.Generic;
using Nampula.DI;
using Nampula.DI.SqlDialects;
using TaxOne.Dominio.ConfiguracoesGerais.Entidades;

namespace TaxOne.Infra.Empresas.Entidades
{
    // As empresas do TaxOne (tabela Entidade do seu banco, como o DBTaxOne do TaxOne.DI a nomeia) e o seu usuário do SAP (OUSR).
    public class TodasAsEntidades : ITodasAsEntidades
    {
        private const string BancoDoTaxOne = "SBO_TaxOne";

        public List<Entidade> ObterHabilitadosParaRegularizacaoDeParceiroDeNegocio()
        {
            var g = SqlDialectFactory.Generator;
            // The flag literal depends on the database: TRUE on HANA, 1 otherwise.
            var sql = $"Select {g.SetQuote("ID")}, {g.SetQuote("CompanyDb")}, {g.SetQuote("UserName")}, {g.SetQuote("Password")} From {g.MakeFullTableName(BancoDoTaxOne, "Entidade")}" +
                      $" Where {g.SetQuote("RegularizacaoDeParceiroDeNegocio")} = {(Connection.Instance.IsHana ? "TRUE" : "1")} Order By {g.SetQuote("ID")}";
            // UserId is not in this select, so it stays 0 until the loop sets it.
            var entidades = Connection.Instance.Select<Entidade>(sql);
            foreach (var entidade in entidades)
            {
                // Single quotes in the user name are doubled to fit inside the SQL literal. This
                // runs one extra query per entity, so N entities cost N+1 queries.
                entidade.UserId = Connection.Instance.SqlExecuteScalar<int>($"Select {g.SetQuote("USERID")} From {g.MakeFullTableName(entidade.CompanyDb, "OUSR")}" +
                                                                         $" Where {g.SetQuote("USER_CODE")} = '{entidade.UserName?.Replace("'", "''")}'");
            }

            return entidades;
        }
    }
}
