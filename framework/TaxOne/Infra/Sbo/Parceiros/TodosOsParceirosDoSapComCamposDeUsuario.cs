/*
 * Loads SAP business partners by CardCode with one raw SQL query over OCRD. Each row carries the
 * stored regularity situation, query date, update date and a CNPJ taken from CRD7.
 */
using System.Collections.Generic;
using System.Linq;
using Nampula.DI;
using Nampula.DI.SqlDialects;
using TaxOne.Dominio.Regularidade;
using TaxOne.Dominio.Sbo.Empresas;
using TaxOne.Dominio.Sbo.Parceiros;
using TaxOne.Dominio.Services.Parceiros;

namespace TaxOne.Infra.Sbo.Parceiros
{
    // Os parceiros de negócios da empresa SAP (OCRD) com o seu CNPJ (CRD7.TaxId0) e os campos de usuário de regularidade.
    public class TodosOsParceirosDoSapComCamposDeUsuario : ITodosOsParceirosDoSapComCamposDeUsuario
    {
        public List<ParceiroDoSapComCamposDeUsuario> ObterPorFiltro(IEmpresaDoSap empresa, FiltroDeParceiroParaRegularidade filtro)
        {
            var g = SqlDialectFactory.Generator;
            // Each code is quoted with embedded quotes doubled, so C'01 becomes 'C''01'; a null
            // code becomes ''.
            var codigos = string.Join(", ", (filtro.CardCodes ?? new string[0]).Select(c => "'" + c?.Replace("'", "''") + "'"));
            // A null or empty CardCodes list gives empty text here, and then an empty result
            // without touching the database.
            if (codigos.Length == 0)
                return new List<ParceiroDoSapComCamposDeUsuario>();
            // Cnpj is the largest TaxId0 among the partner's CRD7 rows, and null when there is
            // none; results come sorted by CardCode.
            var sql = $"Select T0.{g.SetQuote("CardCode")}, T0.{g.SetQuote("UpdateDate")}," +
                      $" T0.{g.SetQuote("U_" + CamposDeUsuarioDeRegularidade.Situacao)} As {g.SetQuote("Situacao")}," +
                      $" T0.{g.SetQuote("U_" + CamposDeUsuarioDeRegularidade.DataDaConsulta)} As {g.SetQuote("DataDaConsulta")}," +
                      $" (Select Max(T1.{g.SetQuote("TaxId0")}) From {g.MakeFullTableName(empresa.CompanyDb, "CRD7")} T1 Where T1.{g.SetQuote("CardCode")} = T0.{g.SetQuote("CardCode")}) As {g.SetQuote("Cnpj")}" +
                      $" From {g.MakeFullTableName(empresa.CompanyDb, "OCRD")} T0 Where T0.{g.SetQuote("CardCode")} In ({codigos}) Order By T0.{g.SetQuote("CardCode")}";
            return Connection.Instance.Select<ParceiroDoSapComCamposDeUsuario>(sql);
        }
    }
}
