/*
 * Reads and checks the InvoiceOne configuration: the single Setting record, the per-company
 * SettingCompany rows and their document sequence codes, all stored through DBInvOne. It also
 * picks which SettingCompany applies to a document, using the company database, sequence code,
 * project code or business place id. User-defined field values are read straight from the company
 * database's tables, with SQL built for HANA or SQL Server and identifiers passed through
 * EscapeIdentifier. The validators call GetUserFieldValue only as a probe and discard its result,
 * so a bad field or table name surfaces as an exception with a readable message.
 */
using InvoiceOne.DI.Companies;
using Nampula.DI;
using Nampula.DI.B1.Documents;
using Nampula.DI.B1.Version;
using Nampula.DI.SqlDialects;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text.RegularExpressions;
using TaxOne.DI;
using TaxOne.DI.Entidades;
using TaxOne.DI.ModelosFiscais;
using TaxOne.Tipos;

namespace InvoiceOne.DI.Settings
{
    /// <summary>
    /// Holds no instance state; every method works through DBInvOne, DBTaxOne and
    /// Connection.Instance, so instances can be created freely.
    /// </summary>
    public class SettingService
    {
        /// <summary>
        /// Used by GetModelIdListForNFeOrNfce as the ModeloFiscal filter value, together with
        /// ModelIdNfce.
        /// </summary>
        public static readonly string ModelIdNfe = "55";

        public static readonly string ModelIdNfce = "65";

        public static readonly string LayoutVersion310 = "3.10";

        public static readonly string LayoutVersion400 = "4.00";
        
        /// <summary>
        /// Verifica se existe configurações.
        /// </summary>
        /// <returns>
        /// Se exitir pelo menos 1 registro na tabela de configurações, retorna true.
        /// </returns>
        public bool Exists() => DBInvOne.GetAll<Setting>().Any();

        /// <summary>
        /// Verifica se existe configuração para a Empresa informada.
        /// </summary>
        public bool ExistSetting(int companyId) => DBInvOne.GetAll<SettingCompany>(new KeyValuePair<string, object>(SettingCompany.FieldsName.CompanyId, companyId)).FirstOrDefault() != null;

        /// <summary>
        /// Retorna a atual configuração do InvoiceOne.
        /// </summary>
        /// <returns>
        /// Retorna uma instância de Setting com os dados da configuração atual.
        /// </returns>
        public Setting GetSetting()
        {
            // Callers that can work without a configuration should call ObterConfiguracaoOuNulo
            // instead, which returns null rather than throwing.
            return ObterConfiguracaoOuNulo() ?? throw new Exception("Não encontrada configurações");
        }
        /// <summary>
        /// Retorna a atual configuração do InvoiceOne.
        /// </summary>
        /// <returns>
        /// Retorna uma instância de Setting com os dados da configuração atual.
        /// </returns>
        public Setting ObterConfiguracaoOuNulo()
        {
            // Only the first row GetAll returns is used; any further Setting rows are ignored.
            var setting = DBInvOne.GetAll<Setting>().FirstOrDefault();
            if (setting is null)
                return null;

            // Refreshes the instance by its key before returning it; Validate and GetCompany later
            // read its Companies and SeqCodes collections.
            setting.GetByKey();

            return setting;
        }

        /// <summary>
        /// Retorna a Setting para uma empresa específica.
        /// </summary>
        /// <param name="pCompanyId">
        /// ID da empresa da qual se deseja obter a configuração.
        /// </param>
        /// <returns>
        /// Se existir, retorna uma instância de Setting. Senão retorna Exception.
        /// </returns>
        public SettingCompany GetSettingByCompanyId(int pCompanyId)
        {
            // Realizar a query diretamente para obter apenas a linha necessário ao invéz de filtrar na memória
            var objSetting = DBInvOne.CreateObject<SettingCompany>();
            // The braces after this line are a plain statement block, not an object initializer;
            // Fields is set as an ordinary assignment.
            var query = new TableQuery(objSetting, false, "T0");
            {
                query.Fields = objSetting.Collumns;
            };
            // Filters by CompanyId in the database instead of loading every row; the value is sent
            // as a query parameter rather than concatenated into the SQL.
            query.Where.Add(new QueryParam(objSetting.Collumns[SettingCompany.FieldsName.CompanyId], eCondition.Equal, pCompanyId));
            // Item1 is the SQL text for the current dialect and Item2 holds its parameters; both
            // go to SqlServerQuery.
            var queryBuild = SqlDialectFactory.Generator.GetSelectStatment(query);
            var tblSetting = Connection.Instance.SqlServerQuery(queryBuild.Item1, queryBuild.Item2);
            // When several rows share the CompanyId, the first mapped row is returned; no row at
            // all leads to the exception below.
            var Setting = objSetting.FillCollection<SettingCompany>(tblSetting.Rows).FirstOrDefault();
            if (Setting == null)
                throw new Exception("Não encontrada configurações de empresas com o Id: [{0}]".Fmt(pCompanyId));
            return Setting;
        }

        // Buscar o Setting de todas empresas de uma lista.
        public List<SettingCompany> GetSettingByCompanyIds(IEnumerable<int> pCompanyIds)
        {
            var objSetting = DBInvOne.CreateObject<SettingCompany>();
            var query = new TableQuery(objSetting, false, "T0");
            {
                query.Fields = objSetting.Collumns;
            };
            // With the In condition, ids that have no SettingCompany row are simply missing from
            // the result; no exception is raised for them.
            query.Where.Add(new QueryParam(objSetting.Collumns[SettingCompany.FieldsName.CompanyId], eCondition.In, pCompanyIds));
            var queryBuild = SqlDialectFactory.Generator.GetSelectStatment(query);
            var tblSetting = Connection.Instance.SqlServerQuery(queryBuild.Item1, queryBuild.Item2);
            var Setting = objSetting.FillCollection<SettingCompany>(tblSetting.Rows);
            return Setting;
        }

        /// <summary>
        /// Faz validação das configurações.
        /// </summary>
        public void Validate(Setting pSetting)
        {
            // Groups the sequence codes that are not marked for deletion by the pair (company
            // database, SeqCode). The anonymous type compares by value, so two companies in
            // database "A" that both use sequence 5 form one group with count 2. The same sequence
            // in databases "A" and "B" forms two groups. A code whose CompanyId matches no company
            // gets the CompanyDb of a new SettingCompany.
            var groupQtd = pSetting.SeqCodes
                .Where(c => c.StateRecord != eState.Delete).Select(m => new
                {
                    CompanyDb = (pSetting.Companies.FirstOrDefault(c => c.CompanyId == m.CompanyId) ?? new SettingCompany()).CompanyDb,
                    m.SeqCode
                })
                .GroupBy(c => c).Select(c => new { comp = c.Key, compCount = c.Count() })
                .ToList();

            // The multi-branch check uses the first company not marked for deletion; with none
            // left, null is passed as the database.
            var multFilial = SboVersion.IsMultFilialEnabled(pSetting.Companies.Where(c => c.StateRecord != eState.Delete).FirstOrDefault()?.CompanyDb);

            // Repeating a sequence within one database is allowed only when multi-branch is
            // enabled; the message names the first repeated sequence found.
            if (groupQtd.Any(c => c.compCount > 1) && !multFilial)
            {
                int seqCode = groupQtd.First(c => c.compCount > 1).comp.SeqCode;
                throw new Exception("Não pode ser definida a mesma sequência ({0}) de documentos para mais de uma empresa.".Fmt(seqCode));
            }

            // Counts, per CompanyId, the non-deleted codes with SeqEstorno set. A company with two
            // reversal sequences fails, while two companies with one each pass.
            List<IGrouping<int, SettingCompanySeqCode>> groupSeqEstorno = pSetting.SeqCodes.Where(c => c.StateRecord != eState.Delete).GroupBy(c => c.CompanyId).Where(c => c.Count(s => s.SeqEstorno) > 1).ToList();

            if (groupSeqEstorno.Any())
                throw new Exception("Não pode existir mais de uma sequência para Estorno!");

            var settingCompanys = pSetting.Companies.Where(c => c.StateRecord != eState.Delete);
            foreach (SettingCompany settingCompany in settingCompanys)
            {
                // Validate also changes the settings: item value calculation is switched off
                // whenever fixed decimal places are off, so a saved configuration cannot keep both
                // in the wrong state.
                if (settingCompany.UsarCasasDecimaisFixas == false)
                    settingCompany.DeveCalcularValorDoItem = false;

                // Each of these probes queries the company database and throws with its own
                // message, so Validate needs a working connection to every company database
                // involved.
                if (settingCompany.GenerateTagXPedAndNItemPed)
                    ValidateXPedAndNItemNum(settingCompany);

                if (settingCompany.PermitirInformarTelefoneEmailEndereco)
                    ValidateTelefoneEmailEnderecoFieldName(settingCompany);
            }
        }

        /// <summary>
        /// Loads every company registered for the database, then runs one SettingCompanySeqCode
        /// query per company until one owns the sequence; that first match is returned.
        /// </summary>
        public SettingCompany GetCompanyBySeqCode(string pComapnyDb, int pSeqCode)
        {
            var companies = DBInvOne.GetAll<SettingCompany>(new KeyValuePair<string, object>(SettingCompany.FieldsName.CompanyDb, pComapnyDb));
            SettingCompany result = companies.FirstOrDefault(a => DBInvOne.GetAll<SettingCompanySeqCode>(
                new KeyValuePair<string, object>(SettingCompanySeqCode.FieldsName.CompanyId, a.CompanyId),
                new KeyValuePair<string, object>(SettingCompanySeqCode.FieldsName.SeqCode, pSeqCode)).Any());
            if (result is null)
                throw new Exception($"Não encontrada empresa com o banco de dados [{pComapnyDb}] e sequencia de documento [{pSeqCode}]");

            return result;
        }

        /// <summary>
        /// Replaces each {name} placeholder in pText with the user field value read for that
        /// document and line. For example, "Ped {U_Ref}" queries field U_Ref in pTableName and
        /// substitutes the result.
        /// </summary>
        public string GetPatternText(string pText, string pCompanyDb, string pTableName, int pDocEntry, int pLineNum)
        {
            // The lazy match ends each placeholder at the nearest closing brace and also spans
            // line breaks; empty braces "{}" are not matched.
            var regex = new Regex(@"{(.|\n)+?}");

            MatchCollection matches = regex.Matches(pText);

            foreach (var match in matches)
            {
                // Removes every brace from the match, leaving only the field name to query.
                var field = match.ToString().Replace("}", String.Empty).Replace("{", String.Empty);
                // string.Replace changes every occurrence of the same placeholder at once, so a
                // repeated placeholder is queried again but finds nothing left to replace. A null
                // value removes the placeholder from the text.
                pText = pText.Replace(match.ToString(), GetUserFieldValue(field, pCompanyDb, pTableName, pDocEntry, pLineNum));
            }

            return pText;
        }

        public string GetUserFieldValueUfCons(Entidade entidade, Line line)
        {
            // Only the names are escaped; DocEntry and LineNum are integers and go into the SQL
            // text directly.
            string companyDb = EscapeIdentifier(entidade.CompanyDb);
            string tableName = EscapeIdentifier(line.TableName);

            string sql = Connection.Instance.IsHana
                ? $"Select \"U_TX_UFCons\" From \"{companyDb}\".\"{tableName}\" Where \"DocEntry\" = {line.DocEntry} And \"LineNum\" = {line.LineNum} "
                : $"Select U_TX_UFCons From [{companyDb}]..[{tableName}] Where DocEntry = {line.DocEntry} And LineNum = {line.LineNum} ";

            DataTable table = Connection.Instance.SqlServerQuery(sql);

            // When no row exists for the document line, an empty string is returned rather than
            // null.
            if (table.Rows.Count > 0)
                return table.Rows[0]["U_TX_UFCons"].To<string>();
            else
                return string.Empty;
        }

        /// <summary>
        /// Fills the fuel percentages and starting value of one invoice line from the user fields
        /// on its source document line. U_TX_pBio is selected only when ConsiderarIcmsMonofasico is
        /// set.
        /// </summary>
        public void SetUserFieldValueComb(Models.NotaFiscalLinha linha, Entidade entidade, Line line)
        {
            string companyDb = EscapeIdentifier(entidade.CompanyDb);
            string tableName = EscapeIdentifier(line.TableName);

            string sql = entidade.ConsiderarIcmsMonofasico
              ? Connection.Instance.IsHana
                ? $"Select \"U_TX_pGLP\", \"U_TX_pBio\", \"U_TX_pGNn\", \"U_TX_pGNi\", \"U_TX_vPart\" From \"{companyDb}\".\"{tableName}\" Where \"DocEntry\" = {line.DocEntry} And \"LineNum\" = {line.LineNum} "
                : $"Select U_TX_pGLP, U_TX_pBio, U_TX_pGNn, U_TX_pGNi, U_TX_vPart From [{companyDb}]..[{tableName}] Where DocEntry = {line.DocEntry} And LineNum = {line.LineNum} "
              : Connection.Instance.IsHana
                ? $"Select \"U_TX_pGLP\", \"U_TX_pGNn\", \"U_TX_pGNi\", \"U_TX_vPart\" From \"{companyDb}\".\"{tableName}\" Where \"DocEntry\" = {line.DocEntry} And \"LineNum\" = {line.LineNum} "
                : $"Select U_TX_pGLP, U_TX_pGNn, U_TX_pGNi, U_TX_vPart From [{companyDb}]..[{tableName}] Where DocEntry = {line.DocEntry} And LineNum = {line.LineNum} ";

            DataTable table = Connection.Instance.SqlServerQuery(sql);

            // With no matching row, linha keeps whatever values it already had.
            if (table.Rows.Count <= 0)
                return;

            DataRow row = table.Rows[0];

            linha.PercentualGlp = row["U_TX_pGLP"].To<decimal>();
            linha.PercentualGnn = row["U_TX_pGNn"].To<decimal>();
            linha.PercentualGni = row["U_TX_pGNi"].To<decimal>();
            linha.ValorDePartida = row["U_TX_vPart"].To<decimal>();
            // This must stay tied to the same flag used in the SELECT: reading U_TX_pBio when it
            // was not selected would throw, because the DataRow has no such column.
            linha.PecMisturaBio = entidade.ConsiderarIcmsMonofasico ? row["U_TX_pBio"].To<decimal>() : 0.00M;
        }

        /// <summary>
        /// Reads one user field value for a document. When pLineNum is not -1, it reads the line
        /// table by DocEntry and LineNum. With the default -1, it joins the table with the Process
        /// table in the InvoiceOne database and filters by DocEntry only.
        /// </summary>
        public string GetUserFieldValue(string pFieldName, string pCompanyDb, string pTableName, int pDocEntry, int pLineNum = -1)
        {
            // The doubled braces in these interpolated strings become literal {0}..{6}
            // placeholders, which string.Format fills below.
            string sqlBase = Connection.Instance.IsHana
                ? $"Select \"{{0}}\" From \"{{1}}\".\"{{2}}\" Where \"{{3}}\" = {{4}} And \"{{5}}\" = {{6}} "
                : $"Select [{{0}}] From [{{1}}]..[{{2}}] Where {{3}} = {{4}} And {{5}} = {{6}} ";

            string sqlProcessBase = Connection.Instance.IsHana
                ? $"Select t1.\"{{0}}\" From \"{{1}}\".\"{{2}}\" t1 Inner Join \"{{4}}\".\"Process\" t2 On t2.\"DocEntry\" = t1.\"DocEntry\" Where t1.\"DocEntry\" = {{3}}"
                : $"Select t1.[{{0}}] From [{{1}}]..[{{2}}] t1 Inner Join [{{4}}]..Process t2 On t2.DocEntry = t1.DocEntry Where t1.DocEntry = {{3}}";


            // The validators call this with DocEntry -1. With LineNum 0 they take the line-table
            // path; with LineNum -1 they take the Process join. Either way the query only has to
            // run without error.
            string sql = pLineNum != -1
                ? string.Format(sqlBase, EscapeIdentifier(pFieldName), EscapeIdentifier(pCompanyDb), EscapeIdentifier(pTableName), Document.FieldsName.DocEntry, pDocEntry, Line.FieldsName.LineNum, pLineNum)
                : string.Format(sqlProcessBase, EscapeIdentifier(pFieldName), EscapeIdentifier(pCompanyDb), EscapeIdentifier(pTableName), pDocEntry, EscapeIdentifier(DBInvOne.DatabaseName()));

            // The first column of the first row is returned as a string.
            return Connection.Instance.SqlExecuteScalar<string>(sql);
        }

        /// <summary>
        /// Doubles the closing delimiter so a name cannot end its quoting early. On SQL Server
        /// "a]b" becomes "a]]b" inside [ ]; on HANA a double quote is doubled inside " ". A null
        /// name stays null and formats as an empty name.
        /// </summary>
        private static string EscapeIdentifier(string name)
        {
            if (name == null)
                return null;

            return Connection.Instance.IsHana
                ? name.Replace("\"", "\"\"")
                : name.Replace("]", "]]");
        }

        /// <summary>
        /// Overload keyed by business partner: reads the field from the first row of the table,
        /// filtered by CardCode only when one is given. The validators pass an empty string, so
        /// they just probe the field on any row.
        /// </summary>
        public string GetUserFieldValue(string pFieldName, string pCompanyDb, string pTableName, string pCardCode)
        {
            string fieldName = EscapeIdentifier(pFieldName);
            string companyDb = EscapeIdentifier(pCompanyDb);
            string tableName = EscapeIdentifier(pTableName);

            string sql = Connection.Instance.IsHana
                ? $"Select top 1 t1.\"{fieldName}\" From \"{companyDb}\".\"{tableName}\" t1"
                : $"Select top 1 t1.[{fieldName}] From [{companyDb}]..[{tableName}] t1";

            // Single quotes in the card code are doubled, because the value is written into the
            // SQL as a literal.
            if (!string.IsNullOrWhiteSpace(pCardCode))
                sql += $" Where t1.\"CardCode\" = '{pCardCode.Replace("'", "''")}'";

            return Connection.Instance.SqlExecuteScalar<string>(sql);
        }

        /// <summary>
        /// Checks the xNEmp, xCont and xPed purchase tags in that order, stopping at the first
        /// failure. Each enabled tag needs a field name and a field readable from OINV.
        /// </summary>
        public void ValidateTagCompra(SettingCompany settingCompany)
        {
            // With none of the three tags enabled there is nothing to check and no database access
            // happens.
            if (!settingCompany.GenerateTagCompraXContCheckBox && !settingCompany.GenerateTagCompraXPedCheckBox && !settingCompany.GenerateTagCompraXnEmpCheckBox)
                return;

            if (settingCompany.GenerateTagCompraXnEmpCheckBox && string.IsNullOrEmpty(settingCompany.TagCompraXnEmpFieldName))
                throw new Exception("Não foi informado campo de Usuário para a tag xNEmp");

            if (settingCompany.GenerateTagCompraXnEmpCheckBox)
            {
                try
                {
                    // DocEntry -1 and LineNum -1 select the Process join path of
                    // GetUserFieldValue. The inner error message is kept in the new exception.
                    GetUserFieldValue(settingCompany.TagCompraXnEmpFieldName, settingCompany.CompanyDb, "OINV", -1, -1);
                }
                catch (Exception ex)
                {
                    throw new Exception($"Houve um erro ao tentar capturar o campo xNEmp.\n{ex.Message}");
                }
            }

            if (settingCompany.GenerateTagCompraXContCheckBox && string.IsNullOrEmpty(settingCompany.TagCompraXContFieldName))
                throw new Exception("Não foi informado campo de Usuário para a tag xCont");

            if (settingCompany.GenerateTagCompraXContCheckBox)
            {
                try
                {
                    GetUserFieldValue(settingCompany.TagCompraXContFieldName, settingCompany.CompanyDb, "OINV", -1, -1);
                }
                catch (Exception ex)
                {
                    throw new Exception($"Houve um erro ao tentar capturar o campo xCont.\n{ex.Message}");
                }
            }

            if (settingCompany.GenerateTagCompraXPedCheckBox && string.IsNullOrEmpty(settingCompany.TagCompraXPedFieldName))
                throw new Exception("Não foi informado campo de Usuário para a tag xPed");

            if (settingCompany.GenerateTagCompraXPedCheckBox)
            {
                try
                {
                    GetUserFieldValue(settingCompany.TagCompraXPedFieldName, settingCompany.CompanyDb, "OINV", -1, -1);
                }
                catch (Exception ex)
                {
                    throw new Exception($"Houve um erro ao tentar capturar o campo xPed.\n{ex.Message}");
                }
            }
        }

        /// <summary>
        /// Both field names are required before any database access. Each field is then probed on
        /// INV1 through the line-table path.
        /// </summary>
        public void ValidateXPedAndNItemNum(SettingCompany settingCompany)
        {
            if (string.IsNullOrWhiteSpace(settingCompany.TagXPedFieldName))
                throw new Exception("Não foi informado campo de Usuário para a tag XPed");

            if (string.IsNullOrWhiteSpace(settingCompany.TagNItemPedFieldName))
                throw new Exception("Não foi informado campo de Usuário para a tag NItemPed");

            try
            {
                GetUserFieldValue(settingCompany.TagXPedFieldName, settingCompany.CompanyDb, "INV1", -1, 0);
            }
            catch (Exception ex)
            {
                throw new Exception($"Houve um erro ao tentar capturar o campo XPed.\n{ex.Message}");
            }

            try
            {
                GetUserFieldValue(settingCompany.TagNItemPedFieldName, settingCompany.CompanyDb, "INV1", -1, 0);
            }
            catch (Exception ex)
            {
                throw new Exception($"Houve um erro ao tentar capturar o NItemPed.\n{ex.Message}");
            }
        }

        /// <summary>
        /// Resolution order matters. Multi-branch databases resolve by business place. Otherwise a
        /// sequence code other than 1, -1 or -2 resolves by sequence. Otherwise a project code on
        /// any company of the database selects by project. Otherwise the database must have exactly
        /// one company. For example, seqCode 7 on a database without multi-branch goes to
        /// GetCompanyBySeqCode.
        /// </summary>
        public SettingCompany GetCompany(string pCompanyDb, int seqCode, string prjCode, int bplId)
        {
            // Loaded first, so this throws when no configuration exists, even for the sequence and
            // database paths, which do not use it.
            var setting = GetSetting();

            if (SboVersion.IsMultFilialEnabled(pCompanyDb))
                return GetByBusinessPlace(setting, pCompanyDb, bplId);

            if (seqCode != 1 && seqCode != -1 && seqCode != -2)
                return GetCompanyBySeqCode(pCompanyDb, seqCode);

            if (IsMultiFilialByPrjCode(setting, pCompanyDb))
                return GetByPrjCode(setting, pCompanyDb, prjCode);

            return GetByCompanyDb(pCompanyDb);
        }

        /// <summary>
        /// Loads the company source record for each configured company of the database and returns
        /// true as soon as one has a non-empty PrjCode.
        /// </summary>
        private bool IsMultiFilialByPrjCode(Setting setting, string pCompanyDb)
        {
            var comps = setting.Companies.Where(c => c.CompanyDb == pCompanyDb).ToList();
            var companySourceService = new CompanySourceService();

            return comps.Select(c => companySourceService.GetByKey(c.CompanyId)).Any(c => !string.IsNullOrEmpty(c.PrjCode));
        }

        /// <summary>
        /// Business place ids that match more than one company raise an error. When no configured
        /// company matches, FirstOrDefault returns null instead of throwing.
        /// </summary>
        private SettingCompany GetByBusinessPlace(Setting setting, string pCompanyDb, int bplId)
        {
            var comps = setting.Companies.Where(c => c.CompanyDb == pCompanyDb).ToList();
            var companySourceService = new CompanySourceService();

            List<int> compsIds = companySourceService.GetCompanyIdByBusinessPlace(pCompanyDb, bplId);

            if (compsIds.Count > 1)
                throw new Exception("Foi encontrada mais de uma empresa com o banco de dados [{0}] e com a Id Multi-Filial [{1}]".Fmt(pCompanyDb, bplId));

            return comps.Where(c => compsIds.Contains(c.CompanyId)).ToList().FirstOrDefault();
        }

        /// <summary>
        /// PrjCode must match exactly. More than one entity raises the explicit error, and none
        /// makes Single throw.
        /// </summary>
        private SettingCompany GetByPrjCode(Setting setting, string pCompanyDb, string prjCode)
        {
            var comps = setting.Companies.Where(c => c.CompanyDb == pCompanyDb).ToList();
            var companySourceService = new CompanySourceService();

            var entities = comps.Select(c => companySourceService.GetByKey(c.CompanyId)).Where(c => c.PrjCode == prjCode).ToList();

            if (entities.Count > 1)
                throw new Exception("Foi encontrada mais de uma empresas com o banco de dados [" + pCompanyDb + "] e com o projeto [" + prjCode + "]");

            return comps.Single(c => c.CompanyId == entities.Single().Id);
        }

        public SettingCompany GetByCompanyDb(string pCompanyDb)
        {
            // Loads all companies for the database, so both the empty case and the duplicate case
            // can be reported with their own exception types.
            var companys = DBInvOne.GetAll<SettingCompany>(new KeyValuePair<string, object>(SettingCompany.FieldsName.CompanyDb, pCompanyDb));

            if (companys.IsEmpty())
                throw new CompanyNotFoundException("Não foi encontrada empresa cadastrada com o banco de dados [" + pCompanyDb + "]");

            if (companys.Count > 1)
                throw new Exception("Foi encontranda mais de 1 empresa com o mesmo banco de dados [" + pCompanyDb + "]");

            return companys.Single();
        }

        /// <summary>
        /// Runs one query for the NF-e model and one for the NFC-e model and returns their
        /// references as strings, NF-e first. Duplicate references are kept.
        /// </summary>
        public static IEnumerable<string> GetModelIdListForNFeOrNfce()
        {
            var modelosFiscais = new List<string>();
            modelosFiscais.AddRange(DBTaxOne.GetAll<ModeloFiscalReferencia>(new KeyValuePair<string, object>(ModeloFiscalReferencia.FieldsName.ModeloFiscal, ModelIdNfe)).Select(v => v.Referencia.ToString()));
            modelosFiscais.AddRange(DBTaxOne.GetAll<ModeloFiscalReferencia>(new KeyValuePair<string, object>(ModeloFiscalReferencia.FieldsName.ModeloFiscal, ModelIdNfce)).Select(v => v.Referencia.ToString()));

            return modelosFiscais;
        }

        /// <summary>
        /// Probes the ANTT code field on OCRD without a CardCode filter.
        /// </summary>
        public void ValidateAnttFieldName(SettingCompany settingCompany)
        {
            if (string.IsNullOrWhiteSpace(settingCompany.CodigoAnttFieldName))
                throw new Exception("Não foi informado campo de Usuário para o código ANTT");

            try
            {
                GetUserFieldValue(settingCompany.CodigoAnttFieldName, settingCompany.CompanyDb, "OCRD", string.Empty);
            }
            catch (Exception ex)
            {
                throw new Exception($"Houve um erro ao tentar capturar o campo para o código ANTT.\n{ex.Message}");

            }
        }

        /// <summary>
        /// All three field names are checked before the first probe on CRD1, so a missing name is
        /// reported even when another field is also wrong.
        /// </summary>
        public void ValidateTelefoneEmailEnderecoFieldName(SettingCompany settingCompany)
        {
            if (string.IsNullOrWhiteSpace(settingCompany.DddEnderecoFieldName))
                throw new Exception("Não foi informado campo de Usuário para o DDD do endereço do Parceiro.");

            if (string.IsNullOrWhiteSpace(settingCompany.TelefoneEnderecoFieldName))
                throw new Exception("Não foi informado campo de Usuário para o Telefone do endereço do Parceiro.");

            if (string.IsNullOrWhiteSpace(settingCompany.EmailEnderecoFieldName))
                throw new Exception("Não foi informado campo de Usuário para o E-mail do endereço do Parceiro.");

            try
            {
                GetUserFieldValue(settingCompany.DddEnderecoFieldName, settingCompany.CompanyDb, "CRD1", string.Empty);
            }
            catch (Exception ex)
            {
                throw new Exception($"Houve um erro ao tentar capturar o campo para o DDD do endereço do Parceiro.\n{ex.Message}");
            }

            try
            {
                GetUserFieldValue(settingCompany.TelefoneEnderecoFieldName, settingCompany.CompanyDb, "CRD1", string.Empty);
            }
            catch (Exception ex)
            {
                throw new Exception($"Houve um erro ao tentar capturar o campo para o Telefone do endereço do Parceiro.\n{ex.Message}");
            }

            try
            {
                GetUserFieldValue(settingCompany.EmailEnderecoFieldName, settingCompany.CompanyDb, "CRD1", string.Empty);
            }
            catch (Exception ex)
            {
                throw new Exception($"Houve um erro ao tentar capturar o campo para o E-mail do endereço do Parceiro.\n{ex.Message}");
            }
        }

        /// <summary>
        /// Runs CreateAllDirectoriesIfNeeded for every stored SettingCompany, with no filter on
        /// state.
        /// </summary>
        public void CreateAllDirectories()
        {
            var companyList = DBInvOne.GetAll<SettingCompany>();

            foreach (var settingCompany in companyList)
            {
                settingCompany.CreateAllDirectoriesIfNeeded();
            }
        }

        /// <summary>
        /// Finds the TaxOne Entidade for the database and business place, taking the first match.
        /// It then loads that entity's settings by ID, which throws when the entity has no
        /// SettingCompany.
        /// </summary>
        public SettingCompany GetCompany(string companyDb, int bplId)
        {
            var entity = (DBTaxOne.GetAll<Entidade>(new KeyValuePair<string, object>(Entidade.FieldsName.CompanyDb, companyDb), new KeyValuePair<string, object>(Entidade.FieldsName.BusinessPlaceId, bplId)).FirstOrDefault())
                         ?? throw new Exception("Nenhuma empresa encontrada com o banco de dados [{0}] e com a Id Multi-Filial [{1}]".Fmt(companyDb, bplId));

            return (GetSettingByCompanyId(entity.ID));
        }

        /// <summary>
        /// Objetivo: Retornar a lista de Entidade com a ID informada que possuem configuração de empresa (SettingCompany).
        /// </summary>
        public List<Entidade> FillEntityBySettingCompany(int entidadeId)
        {
            //Instanciando objeto principal
            var entidade = DBTaxOne.CreateObject<Entidade>();

            //Instanciando objeto da tabela filho (SettingCompany)
            var settingCompany = DBInvOne.CreateObject<SettingCompany>();

            //Instanciando a consulta
            var entidadeQuery = new TableQuery(entidade, false, "T0")
            {
                //Totalidade dos campos da tabela principal (Entidade)
                Fields = entidade.Collumns
            };

            //Relacionando Entidade e SettingCompany
            entidadeQuery.Joins.Add(new Join(new TableQuery(settingCompany, false, "T1"), new WhereCollection
                {
                    new QueryParam(settingCompany.Collumns[SettingCompany.FieldsName.CompanyId])
                    {
                        // Joins SettingCompany.CompanyId to Entidade.ID, so the result depends on
                        // the entity having a company configuration.
                        Value1Column = new QueryParam(entidade.Collumns[Entidade.FieldsName.ID])
                    }
                }
            ));

            //Cláusula where
            var ids = new List<int> { entidadeId };
            // The single id is wrapped in an array because the In condition takes a collection.
            entidadeQuery.Where.Add(new QueryParam(entidade.Collumns[Entidade.FieldsName.ID], eCondition.In, ids.ToArray()));

            // The order is by entity ID, so the returned list keeps the rows sorted by ID.
            entidadeQuery.OrderBy.Add(new OrderBy(new QueryParam(entidade.Collumns[Entidade.FieldsName.ID]), eOrder.Asc));

            //criando as instruções iniciais para uma consulta sql
            var queryBuild = SqlDialectFactory.Generator.GetSelectStatment(entidadeQuery);

            //executando comando sql e recuperando os dados em um data-table
            DataTable tblSettingCompanySeqCode = Connection.Instance.SqlServerQuery(queryBuild.Item1, queryBuild.Item2);

            // Non-empty CNPJ values are written back as their string form before the rows are
            // mapped into Entidade objects.
            foreach (DataRow linha in tblSettingCompanySeqCode.Rows)
            {
                if (!string.IsNullOrEmpty(linha[Entidade.FieldsName.CNPJ].To<string>()))
                    linha[Entidade.FieldsName.CNPJ] = linha[Entidade.FieldsName.CNPJ].To<string>();
            }

            //Preenchendo coleção Entidade com os dados do dataTable 
            return entidade.FillCollection<Entidade>(tblSettingCompanySeqCode.Rows);
        }
    }
}
