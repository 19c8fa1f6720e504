/*
 * Reads tax, numbering-series and catalog data from the SAP company database named by an entity's
 * CompanyDb. Each SQL text is built in two dialects, chosen by Connection.Instance.IsHana: HANA
 * uses double-quoted names, and SQL Server uses bracketed database..table names. The ISS lookup
 * first resolves the entity's ISS category from the local EntidadeCategoriaImposto table, then
 * filters SAP tax codes by that category. GetQueryEntidadesDfeCaptura works on the local tables
 * instead, finding receipt settings that belong to other entities.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Nampula.DI;
using TaxOne.Tipos;

using TaxOne.DI;
using TaxOne.DI.Impostos;
using TaxOne.DI.Entidades;
using TaxOne.DI.Helpers;

namespace InvoiceOne.DI.Importers
{
    public class TaxStore
    {
        /// <summary>
        /// Pesquisa no SAP se existe retenção de ISS na entidade
        /// </summary>
        /// <param name="entity">Entidade com a base relacional do erp (SAP)</param>
        /// <param name="sTcCode">Código do imposto</param>
        public decimal GetTaxRateIss(Entidade entity, string sTcCode)
        {
            // The ISS category comes from the entity's category mapping. When no category is
            // mapped it is 0, and the query then filters on NfTaxId IN(0).
            var iTaxIssId = GetCategoryId(entity.ID, TipoImpostoEnum.ISS);
            var codImposto = EscapeSql(sTcCode);

            // Joins STA1 to OSTT on SttType and to STC1 on StaCode. It keeps rows whose STCCode
            // equals the escaped tax code and whose NfTaxId is the ISS category, and selects their
            // Rate.
            string scmdSQLGetIssRate = Connection.Instance.IsHana ?
                "SELECT T1.\"Rate\" " +
                    "FROM \"" + entity.CompanyDb + "\".\"STA1\" T1 " +
                    "INNER JOIN \"" + entity.CompanyDb + "\".\"OSTT\" T0 ON T0.\"AbsId\" = T1.\"SttType\" " +
                    "INNER JOIN \"" + entity.CompanyDb + "\".\"STC1\" T2 ON T2.\"STACode\" = T1.\"StaCode\" " +
                "WHERE T2.\"STCCode\" = '" + codImposto + "' " +
                        $"AND T0.\"NfTaxId\" IN({iTaxIssId})"
            :
                "SELECT T1.Rate FROM [" + entity.CompanyDb + "]..[STA1] T1 " +
                "INNER JOIN [" + entity.CompanyDb + "]..[OSTT] T0 ON T0.AbsId = T1.SttType " +
                "INNER JOIN [" + entity.CompanyDb + "]..[STC1] T2 ON T2.STACode = T1.StaCode " +
                "where T2.STCCode = '" + codImposto + "' " +
                    $"AND T0.NFTaxId in({iTaxIssId})";

        
            var sIssRate = Connection.Instance.SqlExecuteScalar<string>(scmdSQLGetIssRate);

            // A null or empty result means no ISS rate is configured for that code and category.
            // This is raised as an exception rather than returned as zero.
            if (string.IsNullOrEmpty(sIssRate))
            {
                throw new Exception("Imposto não possui configuração de ISS!");
            }

            return sIssRate.To<decimal>();
        }

        /// <summary>
        /// Returns true when at least one SAP tax row for the code, in one of the given IPI
        /// categories, has a positive Rate or EfctivRate. A blank code or an empty category list
        /// returns false without running a query.
        /// </summary>
        public bool CodigoDeImpostoPossuiIpi(
            Entidade entity,
            string codigoDeImposto,
            List<int> categoriasDeIpi)
        {
            if (
                string.IsNullOrWhiteSpace(codigoDeImposto)
                || categoriasDeIpi.IsEmpty()
            )
            {
                return false;
            }

            // Builds the IN list from the category IDs, for example [4, 7] becomes "4,7".
            var categoriasIpi = string.Join(",", categoriasDeIpi);
            // Doubles single quotes so the code stays a single SQL literal. The earlier blank
            // check means a null code never reaches this line.
            var codImposto = codigoDeImposto.Replace("'", "''");

            var sql = Connection.Instance.IsHana
                ? "SELECT "
                    + "COUNT(1) "
                  + "FROM \"" + entity.CompanyDb + "\".\"STC1\" T0 "
                  + "INNER JOIN \"" + entity.CompanyDb + "\".\"STA1\" T1 ON T1.\"StaCode\" = T0.\"STACode\" "
                  + "INNER JOIN \"" + entity.CompanyDb + "\".\"OSTT\" T2 ON T2.\"AbsId\" = T1.\"SttType\" "
                  + "WHERE "
                    + "T0.\"STCCode\" = '" + codImposto + "' "
                    + "AND T2.\"NfTaxId\" IN(" + categoriasIpi + ") "
                    + "AND (T1.\"Rate\" > 0 OR T0.\"EfctivRate\" > 0)"
                : "SELECT "
                    + "COUNT(1) "
                + "FROM [" + entity.CompanyDb + "]..[STC1] T0 "
                + "INNER JOIN [" + entity.CompanyDb + "]..[STA1] T1 ON T1.StaCode = T0.STACode "
                + "INNER JOIN [" + entity.CompanyDb + "]..[OSTT] T2 ON T2.AbsId = T1.SttType "
                + "WHERE "
                    + "T0.STCCode = '" + codImposto + "' "
                    + "AND T2.NFTaxId IN(" + categoriasIpi + ") "
                    + "AND (T1.Rate > 0 OR T0.EfctivRate > 0)";

            var quantidade = Connection.Instance.SqlExecuteScalar<int>(sql);

            return quantidade > 0;
        }

        /// <summary>
        /// Returns the local category mapped to an entity for one tax type, filtering
        /// EntidadeCategoriaImposto on both TipoImpostoId and EntidadeId. Two or more rows throw an
        /// exception, one row gives its CategoriaImpostoId, and no row gives 0.
        /// </summary>
        private int GetCategoryId(int entityId, TipoImpostoEnum taxType)
        {
            var entidadeCategoriaAdapter = DBTaxOne
                .CreateObject<EntidadeCategoriaImposto>();

            var dbTaxAdapter = new TableQuery(entidadeCategoriaAdapter);
            dbTaxAdapter.Where.Add(new QueryParam(
                  entidadeCategoriaAdapter.Collumns[EntidadeCategoriaImposto.FieldsName.TipoImpostoId],
                  taxType.To<int>()
                ));

            dbTaxAdapter.Where.Add(new QueryParam(
                  entidadeCategoriaAdapter.Collumns[EntidadeCategoriaImposto.FieldsName.EntidadeId],
                  entityId
                ));

            var resultados = entidadeCategoriaAdapter
                .FillCollection<EntidadeCategoriaImposto>(dbTaxAdapter);

            if (resultados.Count > 1)
            {
                throw new Exception(
                    "Há mais de uma categoria de imposto informada para o imposto [{0}]"
                        .Fmt(taxType.ToString())
                );
            }

            if (!resultados.IsEmpty())
            {
                return resultados.First().CategoriaImpostoId;
            }

            return 0;
        }

        /// <summary>
        /// Lists NNM1 series rows (Series and SeriesName) for ObjectCode '2'. It uses DocSubType
        /// 'C' when ehCliente is true and 'S' otherwise, and leaves out any series named 'Manual'.
        /// </summary>
        public EnumerableRowCollection<DataRow> GetSeries(
            string pCompanyDb,
            bool ehCliente
        )
        {
            if (ehCliente)
            {
                var cmdSqlGetSeriesCliente =
                    Connection.Instance.IsHana ?
                        "Select  \"Series\",\"SeriesName\" From \"" + pCompanyDb + "\".NNM1 t0 Where  \"ObjectCode\" = '2' and \"DocSubType\" = 'C' and \"SeriesName\" != 'Manual'"
                    :
                        "Select  Series,SeriesName from [" + pCompanyDb + "]..NNM1 where ObjectCode = '2' and DocSubType = 'C' and SeriesName != 'Manual'";

                return Connection.Instance.SqlServerQuery(cmdSqlGetSeriesCliente).AsEnumerable();
            }

            var cmdSqlGetSeriesFornecedor =
                Connection.Instance.IsHana ?
                    "Select  \"Series\",\"SeriesName\" From \"" + pCompanyDb + "\".NNM1 t0 Where  \"ObjectCode\" = '2' and \"DocSubType\" = 'S' and \"SeriesName\" != 'Manual'"
                :
                    "Select  Series,SeriesName from [" + pCompanyDb + "]..NNM1 where ObjectCode = '2' and DocSubType = 'S' and SeriesName != 'Manual'";

            return Connection.Instance.SqlServerQuery(cmdSqlGetSeriesFornecedor).AsEnumerable();
        }

        /// <summary>
        /// Runs the same NNM1 series query for ObjectCode '4', with no DocSubType filter.
        /// </summary>
        public EnumerableRowCollection<DataRow> GetSeriesItem(string pCompanyDb)
        {
            string cmdSqlGetSeriesItem = Connection.Instance.IsHana ?
                "Select  \"Series\", \"SeriesName\" From \"" + pCompanyDb + "\".NNM1 t0 Where  \"ObjectCode\" = '4' and \"SeriesName\" != 'Manual' "
            :
                "Select Series, SeriesName from [" + pCompanyDb + "]..NNM1 Where ObjectCode = '4' and SeriesName != 'Manual' ";

            return Connection.Instance.SqlServerQuery(cmdSqlGetSeriesItem).AsEnumerable();
        }

        /// <summary>
        /// Returns every AbsEntry and Descrip row from OMTP, unfiltered.
        /// </summary>
        public EnumerableRowCollection<DataRow> GetTipoMercadoria(string pCompanyDb)
        {
            string cmdSql = Connection.Instance.IsHana
                ? "Select  \"AbsEntry\", \"Descrip\" From \"" + pCompanyDb + "\".OMTP "
                : "Select AbsEntry, Descrip From [" + pCompanyDb + "]..OMTP ";

            return Connection.Instance.SqlServerQuery(cmdSql).AsEnumerable();
        }

        /// <summary>
        /// Checks CUFD for a field with the given AliasID on the given TableID. The dialect
        /// generator quotes the column names and builds the qualified table name.
        /// </summary>
        public bool ExisteTabelaUser(string pCompanyDb, string pTableName, string pNameField)
        {
            var keywords = Nampula.DI.SqlDialects.SqlDialectFactory.Generator;
            var cufdTable = keywords.MakeFullTableName(pCompanyDb, "CUFD");
            // Selecting FieldID + 1 means a matching field whose FieldID is 0 still reads as 1. A
            // result of 0 therefore cannot come from a match.
            string sql =
                "Select " + keywords.SetQuote("FieldID") + " + 1 From " +
                                cufdTable + " Where " + keywords.SetQuote("TableID") + " = '" + EscapeSql(pTableName) + "' " +
                         " And " + keywords.SetQuote("AliasID") + " = '" + EscapeSql(pNameField) + "'";


            var existField = Connection.Instance.SqlExecuteScalar<int>(sql);

            return existField != 0;
        }

        #region Setting

        /// <summary>
        /// Finds the receipt settings of other entities that share this entity's document number
        /// and company database. T0 is ReceiptSetting with all columns, inner-joined to Entidade T1
        /// on T1.ID = T0.EntityId. The rows are filtered by the same CNPJ (or CPF), the same
        /// CompanyDb, and an entity ID different from this one.
        /// </summary>
        public List<ReceiptSetting> GetQueryEntidadesDfeCaptura(ReceiptSetting setting)
        {
            var entity = DBTaxOne.GetByKey<Entidade>(setting.EntityId);
            //configurações do DI
            var dbReceiptSetting = DBInvOne.CreateObject<ReceiptSetting>();
            //Base do DF-e
            var dbEntity = DBTaxOne.CreateObject<Entidade>();

            //query para DI
            var queryReceiptSetting = new TableQuery(dbReceiptSetting, false, "T0");
            //colunas do DI
            queryReceiptSetting.Fields.AllFields = true;
            //lista de junção
            var joins = queryReceiptSetting.Joins;
            //query para DF-e
            var queryEntity = new TableQuery(dbEntity, false, "T1");
            //where de junção do entidade DI com a entidade dfe
            var joinWhere = new WhereCollection
              {
                new QueryParam(dbEntity.Collumns[Entidade.FieldsName.ID]) { Value1Column = new QueryParam(dbReceiptSetting.Collumns[ReceiptSetting.FieldsName.EntityId])}
              };

            joins.Add(new Join(queryEntity, joinWhere));
            joins.Last().RelationShip = eJoinRelationShip.Inner;

            //retorna o cpf se o campo cnpj estiver vazio
            var hasCnpj = !string.IsNullOrEmpty(entity.CNPJ);
            // Uses CPF only when CNPJ is null or empty. An entity that has both is matched on CNPJ
            // alone.
            queryReceiptSetting.Where.Add(new QueryParam(
              hasCnpj ? dbEntity.Collumns[Entidade.FieldsName.CNPJ] : dbEntity.Collumns[Entidade.FieldsName.CPF],
              hasCnpj ? entity.CNPJ : entity.CPF));

            queryReceiptSetting.Where.Add(new QueryParam(
               dbEntity.Collumns[Entidade.FieldsName.CompanyDb], entity.CompanyDb));

            // Leaves every setting of the given entity itself out of the result.
            queryReceiptSetting.Where.Add(new QueryParam(
               dbEntity.Collumns[Entidade.FieldsName.ID], eCondition.NotEqual, entity.ID));

            return dbReceiptSetting.FillCollection<ReceiptSetting>(queryReceiptSetting);
        }

        #endregion

        /// <summary>
        /// Looks up ONFM's AbsEntry for a model code in the entity's company database. The SQL is
        /// written in bracket syntax and passed through ConvertSql before it runs. An unmatched
        /// code yields string.Empty, never null.
        /// </summary>
        public string ObterCodModeloSap(Entidade entity, string CodigoModelo)
        {
            var sCodModelo = ConvertExtension.ConvertSql(
                "Select [AbsEntry] from [" + entity.CompanyDb + "]..[ONFM] where [NfmCode] = '" + EscapeSql(CodigoModelo) + "'");


            var sCodModeloResult = Connection.Instance.SqlExecuteScalar<string>(sCodModelo);

            if (string.IsNullOrEmpty(sCodModeloResult))
            {
                return string.Empty;
            }

            return sCodModeloResult;
        }

        /// <summary>
        /// Turns null into an empty string and doubles each single quote, so it's becomes it''s. It
        /// is applied to values placed inside string literals.
        /// </summary>
        private static string EscapeSql(string value)
        {
            return (value ?? string.Empty).Replace("'", "''");
        }
    }
}
