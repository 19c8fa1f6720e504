/*
 * Keeps one e-mail template, named by TemplateNameApi and flagged IsDefaultInvent, matched to the
 * built-in bodies supplied by TemplateEmail. InsertOrUpdateTemplateApi first deletes an unnamed
 * flagged template. It then rewrites the named template when any body differs or the
 * correction-letter body is empty, and adds the template when none exists. Separate methods check
 * a body column's type in the schema catalog and widen the TemplateEmail columns on HANA or SQL
 * Server. Identifiers and literals are escaped before being interpolated into the SQL.
 */
using System;
using Nampula.DI;
using System.Collections.Generic;
using System.Linq;
using InvoiceOne.DI;
using InvoiceOne.DI.Settings;
using TaxOne.Dominio.Arquivos;

namespace InvoiceOne.DI.Email
{
    public class TemplateEmailNfeService
    {
        private const string TypeColumnTemplateEmailSql = "NVARCHAR(MAX)";
        /// <summary>
        /// The HANA type name that VerifyUpdateFieldTemplate compares against, case-insensitively.
        /// </summary>
        private const string TypeColumnTemplateEmailHana = "nclob";
        /// <summary>
        /// The braced tokens are stored literally as part of the template titles.
        /// </summary>
        private const string titleEmail = "Autorizada NF-e {NumeroNfe} Série {SerieNfe} emitida por {EmiRazaoSocial}";
        private const string titleEmailEvent = "{Evento} Registrada - NF-e - Nro {NumeroNfe} - Série {SerieNfe} Emitida por {EmiRazaoSocial} ";
        private const string titleEmailEventCce = "Carta de Correção Registrada - NF-e - Nro {NumeroNfe} - Série {SerieNfe} Emitida por {EmiRazaoSocial} ";
        private const string TemplateNameApi = "Template Padrão API";

        /// <summary>
        /// A true result means a template already existed, whether or not it was refreshed, so a
        /// template is added only when none was found.
        /// </summary>
        public void InsertOrUpdateTemplateApi()
        {
            if (VerifyValueDefaultTemplateEmail())
            {
                return;
            }

            AddTemplateApi();
        }

        private static string GetTemplateApiEvent()
        {
            return TemplateEmail.GetTemplateDefaultApi(true);
        }

        private static string GetTemplateApiEventCce()
        {
            return TemplateEmail.GetTemplateDefaultApiCce();
        }

        private static string GetTemplateApi()
        {
            return TemplateEmail.GetTemplateDefaultApi(false);
        }

        /// <summary>
        /// IsDefaultInvent is set to true and the name to TemplateNameApi, so the next
        /// VerifyValueDefaultTemplateEmail lookup finds this record.
        /// </summary>
        private void AddTemplateApi()
        {
            var templateEmail = DBInvOne.CreateObject<TemplateEmail>();
            templateEmail.TemplateName = TemplateNameApi;
            templateEmail.TitleEmail = titleEmail;
            templateEmail.TitleEmailEvent = titleEmailEvent;
            templateEmail.TitleEmailEventCce = titleEmailEventCce;
            templateEmail.BodyEmail = GetTemplateApi();
            templateEmail.BodyEmailEvent = GetTemplateApiEvent();
            templateEmail.BodyEmailEventCce = GetTemplateApiEventCce();
            templateEmail.IsDefault = false;
            templateEmail.IsDefaultInvent = true;
            templateEmail.DataAdicao = DateTime.Now;
            templateEmail.Add();
        }

        private bool VerifyValueDefaultTemplateEmail()
        {
            // Runs before the lookup. FirstOrDefault picks at most one flagged template with an
            // empty name, so several such rows take several calls to clear.
            DeleteOldLayout();

            var templateApi = DBInvOne.GetAll<TemplateEmail>(
                new KeyValuePair<string, object>(TemplateEmail.FieldsName.IsDefaultInvent, true),
                new KeyValuePair<string, object>(TemplateEmail.FieldsName.TemplateName, TemplateNameApi))?.FirstOrDefault();

            return CompareTemplateApi(templateApi);
        }

        private void DeleteOldLayout()
        {
            var layoutOld = DBInvOne.GetAll<TemplateEmail>(new KeyValuePair<string, object>(TemplateEmail.FieldsName.IsDefaultInvent, true))?.FirstOrDefault(x => string.IsNullOrEmpty(x.TemplateName));

            if (layoutOld == null)
            {
                return;
            }

            layoutOld.Remove();
        }

        /// <summary>
        /// Returns true for any existing template. The result means "exists", not "up to date".
        /// </summary>
        private bool CompareTemplateApi(TemplateEmail template)
        {
            if (template == null)
            {
                return false;
            }

            // Equality is judged by HashServiceComparer on content. An empty correction-letter
            // body alone is enough to force a rewrite.
            var result =
                string.IsNullOrEmpty(template.BodyEmailEventCce) ||
                !HashServiceComparer.CompareHashBetweenContent(template.BodyEmail, GetTemplateApi()) ||
                !HashServiceComparer.CompareHashBetweenContent(template.BodyEmailEvent, GetTemplateApiEvent()) ||
                !HashServiceComparer.CompareHashBetweenContent(template.BodyEmailEventCce, GetTemplateApiEventCce());

            if (result)
            {
                UpdateTemplate(template);
            }

            return true;
        }

        /// <summary>
        /// Overwrites all titles and bodies and resets DataAdicao, which replaces any local edits
        /// to this template.
        /// </summary>
        private void UpdateTemplate(TemplateEmail template)
        {
            template.TemplateName = TemplateNameApi;
            template.TitleEmail = titleEmail;
            template.TitleEmailEvent = titleEmailEvent;
            template.TitleEmailEventCce = titleEmailEventCce;
            template.BodyEmail = GetTemplateApi();
            template.BodyEmailEvent = GetTemplateApiEvent();
            template.BodyEmailEventCce = GetTemplateApiEventCce();
            template.DataAdicao = DateTime.Now;
            template.IsDefaultInvent = true;
            template.Update();
        }

        /// <summary>
        /// Only the BodyEmail column is checked, yet both BodyEmail and BodyEmailEvent are altered,
        /// so the event column is assumed to match it. The correction-letter column is handled by
        /// ChangeDataTypeBodyCceTemplateApi.
        /// </summary>
        public void ChangeDataTypeBodyTemplateApi(string companyDB)
        {
            if (VerifyUpdateFieldTemplate(companyDB))
            {
                return;
            }

            string sql;

            if (Connection.Instance.IsHana)
            {
                // Only HANA checks that the table exists. On SQL Server the ALTER runs without
                // that check.
                if (!Connection.Instance.ExistsTable(companyDB, "TemplateEmail"))
                {
                    return;
                }

                sql = $"ALTER TABLE \"{EscapeHanaIdentifier(companyDB)}\".\"TemplateEmail\" ALTER (\"BodyEmail\" nclob )";
                Connection.Instance.SqlServerExecute(sql);

                sql = $"ALTER TABLE \"{EscapeHanaIdentifier(companyDB)}\".\"TemplateEmail\" ALTER (\"BodyEmailEvent\" nclob )";
                Connection.Instance.SqlServerExecute(sql);
                return;
            }

            // The statement is built as a quoted string and run through exec, which is why the
            // database name is escaped for both brackets and single quotes.
            sql = $@"Declare @Sql nvarchar(max);
			        
			            Set @Sql = 'alter table [{EscapeSqlServerIdentifier(companyDB)}]..[TemplateEmail] alter column [BodyEmail] NVARCHAR(MAX) NULL' exec(@Sql);";

            Connection.Instance.SqlServerExecute(sql);

            sql = $@"Declare @Sql nvarchar(max);
			        
			            Set @Sql = 'alter table [{EscapeSqlServerIdentifier(companyDB)}]..[TemplateEmail] alter column [BodyEmailEvent] NVARCHAR(MAX) NULL' exec(@Sql);";

            Connection.Instance.SqlServerExecute(sql);
        }

        public void ChangeDataTypeBodyCceTemplateApi(string companyDB)
        {
            if (VerifyUpdateFieldTemplate(companyDB, TemplateEmail.FieldsName.BodyEmailEventCce))
            {
                return;
            }

            string sql;

            if (Connection.Instance.IsHana)
            {
                if (!Connection.Instance.ExistsTable(companyDB, "TemplateEmail"))
                {
                    return;
                }

                sql = $"ALTER TABLE \"{EscapeHanaIdentifier(companyDB)}\".\"TemplateEmail\" ALTER (\"BodyEmailEventCce\" nclob )";
                Connection.Instance.SqlServerExecute(sql);
                return;
            }

            sql = $@"Declare @Sql nvarchar(max);

			            Set @Sql = 'alter table [{EscapeSqlServerIdentifier(companyDB)}]..[TemplateEmail] alter column [BodyEmailEventCce] NVARCHAR(MAX) NULL' exec(@Sql);";

            Connection.Instance.SqlServerExecute(sql);
        }

        /// <summary>
        /// On SQL Server, CHARACTER_MAXIMUM_LENGTH is -1 for NVARCHAR(MAX). On HANA, DATA_TYPE_NAME
        /// must equal "nclob". A missing column returns null, which yields false on both databases,
        /// so the caller goes on to alter the column.
        /// </summary>
        public bool VerifyUpdateFieldTemplate(string companyDb, string columnName = "BodyEmail")
        {
            var sql = Connection.Instance.IsHana
                ? $"SELECT DATA_TYPE_NAME FROM SYS.TABLE_COLUMNS WHERE TABLE_NAME = 'TemplateEmail' AND COLUMN_NAME = '{EscapeLiteral(columnName)}' AND SCHEMA_NAME = '{EscapeLiteral(companyDb)}'"
                : $"SELECT CHARACTER_MAXIMUM_LENGTH  FROM INFORMATION_SCHEMA.COLUMNS WHERE TABLE_NAME = 'TemplateEmail' AND COLUMN_NAME = '{EscapeLiteral(columnName)}' and TABLE_CATALOG = '{EscapeLiteral(companyDb)}'";

            var result = Connection.Instance.SqlExecuteScalar<string>(sql);

            if (!Connection.Instance.IsHana)
            {
                return result == "-1";
            }

            // Wrapping the comparison in decimal.Compare against 0 is the same as testing whether
            // string.Compare returned 0.
            return decimal.Compare(string.Compare(result, TypeColumnTemplateEmailHana, StringComparison.OrdinalIgnoreCase), 0) == 0;
        }

        private static string EscapeLiteral(string value)
        {
            // Doubles single quotes for use inside a SQL string literal. A null input stays null.
            return value?.Replace("'", "''");
        }

        private static string EscapeHanaIdentifier(string value)
        {
            // Doubles double quotes for use inside a quoted HANA identifier.
            return value?.Replace("\"", "\"\"");
        }

        private static string EscapeSqlServerIdentifier(string value)
        {
            // Doubles ] for a bracketed identifier and ' because the name also sits inside the
            // quoted exec string.
            return value?.Replace("]", "]]").Replace("'", "''");
        }
    }
}
