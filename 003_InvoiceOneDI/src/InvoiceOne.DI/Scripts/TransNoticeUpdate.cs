/*
 * Rewrites the TransNotice procedure of a company database so it calls TransNoticeNfe and then
 * UpdateStatusDocReceived. Both calls receive the name of the database the procedure runs in, plus
 * the notification parameters. Update picks the HANA or SQL Server builder from the connection.
 * Each builder assembles its block in a StringBuilder and hands it to AlterProcedure.UpdateProc
 * with the InvoiceOne start and end markers; Exists looks for the start marker. When the company
 * database is the add-on database itself the calls are unqualified; otherwise they are prefixed
 * with the add-on database name.
 */
using Nampula.DI;
using System;
using System.Text;

namespace InvoiceOne.DI.Scripts
{
    public class TransNoticeUpdate
    {
        /// <summary>
        /// Shared by all methods; it does the reading and rewriting of the procedure text.
        /// </summary>
        private readonly AlterProcedure _altProc = new AlterProcedure();

        /// <summary>
        /// Nome da Procedure que será atualizada "TransNotice".
        /// </summary>
        private static readonly string PROC_NAME = AlterProcedure.SpNames.TransNotice;

        /// <summary>
        ///  Start Text
        /// </summary>
        private const string StartText = "--Start InvoiceOne";

        /// <summary>
        ///  End Text
        /// </summary>
        private const string EndText = "--End InvoiceOne";

        /// <summary>
        /// True when AlterProcedure finds the StartText marker in TransNotice, the same marker
        /// Update writes.
        /// </summary>
        public bool Exists(string pCompanyDb)
        {
            return _altProc.Exists(PROC_NAME, pCompanyDb, StartText);
        }

        public void Update(string pCompanyDb)
        {
            if (Connection.Instance.IsHana)
            {
                UpdateHana(pCompanyDb);
            }
            else
            {
                UpdateSql(pCompanyDb);
            }
        }
        
        public void UpdateHana(string pCompanyDb)
        {
            StringBuilder text = new StringBuilder();

            var addon = new DBInvOne();
            var dbNameInv = addon.DataBaseName;
            // Compared case-insensitively. With add-on database "ADDON" and company "addon", the
            // calls stay unqualified; with company "COMP", they become "ADDON"."TransNoticeNfe".
            var usesInvSchemma = dbNameInv.Equals(pCompanyDb, StringComparison.CurrentCultureIgnoreCase);

            text.AppendLine();
            // Stores the schema running the procedure in db_invname, which is passed as the first
            // argument to both calls.
            text.AppendLine("SELECT CURRENT_SCHEMA INTO db_invname FROM DUMMY;");
            if (usesInvSchemma)
            {
                // The format string has no placeholder, so AppendFormat emits it unchanged.
                text.AppendFormat(@"Call " + @"""" + @"TransNoticeNfe"" " + '\n');
            }
            else
            {
                text.AppendFormat(@"Call ""{0}""." + @"""" + @"TransNoticeNfe"" " + '\n', dbNameInv);
            }

            text.AppendLine("	(:db_invname, :object_type, :transaction_type, :num_of_cols_in_key");
            text.AppendLine("	,:list_of_key_cols_tab_del, :list_of_cols_val_tab_del);");
            // Separates the two calls with blank lines.
            text.AppendLine("\n");
            if (usesInvSchemma)
            {
                text.AppendFormat(@"Call " + @"""" + @"UpdateStatusDocReceived"" " + '\n');
            }
            else
            {
                text.AppendFormat(@"Call ""{0}""." + @"""" + @"UpdateStatusDocReceived"" " + '\n', dbNameInv);
            }
            text.AppendLine("	(:db_invname, :object_type, :transaction_type, :num_of_cols_in_key");
            text.AppendLine("	,:list_of_key_cols_tab_del, :list_of_cols_val_tab_del);");

            // Declares db_invname in the procedure before the block that uses it is inserted.
            _altProc.AddVariablesToHanaProcedure(PROC_NAME, pCompanyDb, "db_invname nvarchar(128)");
            _altProc.UpdateProc(PROC_NAME, pCompanyDb, StartText, EndText, text);
        }

        public void UpdateSql(string pCompanyDb)
        {
            StringBuilder text = new StringBuilder();

            var addon = new DBInvOne();
            var dbNameInv = addon.DataBaseName;
            var usesInvSchemma = dbNameInv.Equals(pCompanyDb, StringComparison.CurrentCultureIgnoreCase);

            // db_Name() gives the database the procedure runs in, the SQL Server counterpart of
            // CURRENT_SCHEMA in the HANA block.
            text.AppendLine("declare @dbNameInv nvarchar(128)");
            text.AppendLine("SET @dbNameInv = db_Name()");
            if (usesInvSchemma)
            {
                text.AppendFormat(@"EXECUTE [TransNoticeNfe] " + '\n');
            }
            else
            {
                // The empty schema in [db]..[proc] resolves to that database's default schema.
                text.AppendFormat(@"EXECUTE [{0}]..[TransNoticeNfe] " + '\n', dbNameInv);
            }

            text.AppendLine("	@dbNameInv, @object_type, @transaction_type, @num_of_cols_in_key");
            text.AppendLine("	,@list_of_key_cols_tab_del, @list_of_cols_val_tab_del");
            text.AppendLine("\n");
            if (usesInvSchemma)
            {
                text.AppendFormat(@"EXECUTE [UpdateStatusDocReceived] " + '\n');
            }
            else
            {
                text.AppendFormat(@"EXECUTE [{0}]..[UpdateStatusDocReceived] " + '\n', dbNameInv);
            }
            text.AppendLine("	@dbNameInv, @object_type, @transaction_type, @num_of_cols_in_key");
            text.AppendLine("	,@list_of_key_cols_tab_del, @list_of_cols_val_tab_del");
            // Unlike the HANA path, no variable is added first, because the declare line is part
            // of the block itself.
            _altProc.UpdateProc(PROC_NAME, pCompanyDb, StartText, EndText, text);
        }
    }
}
