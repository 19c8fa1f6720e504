/*
 * Rewrites the TransNotice procedure of a company database so it calls TransNoticeNfcom, between
 * NFCom markers. Update ignores a null or empty database name and otherwise picks the HANA or SQL
 * Server builder. Both builders qualify the call with the add-on database name unless the company
 * database is the add-on database. Unlike the other updaters, this class keeps its own copies of
 * variable insertion, block replacement, execution and text retrieval. The HANA path runs
 * AddVariablesToHanaProcedure and then UpdateProc, each reading the current procedure text and
 * executing an ALTER against the company database.
 */
using Nampula.DI;
using System;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace InvoiceOne.DI.Scripts
{
    public class TransNoticeUpdateNFCom
    {
        /// <summary>
        /// Only Exists goes through this instance; the updates use the class's own methods.
        /// </summary>
        private readonly AlterProcedure _alterProcedure = new AlterProcedure();

        /// <summary>
        /// Nome da Procedure que será atualizada "TransNotice".
        /// </summary>
        private static readonly string PROC_NAME = AlterProcedure.SpNames.TransNotice;

        /// <summary>
        /// Start Text 
        /// </summary>
        private const string StartText = "--Start NFCom";

        /// <summary>
        /// End Text 
        /// </summary>
        private const string EndText = "--End NFCom";

        /// <summary>
        /// Exists the Text NFCom
        /// </summary>
        /// <param name="companyDb"></param>
        /// <returns></returns>
        public bool Exists(string companyDb)
        {
            return _alterProcedure.Exists(PROC_NAME, companyDb, StartText);
        }

        /// <summary>
        /// Update the Transnotice to the NFCom
        /// </summary>
        /// <param name="companyDb"></param>
        public void Update(string companyDb)
        {
            // A null or empty name changes nothing and raises no exception.
            if (string.IsNullOrEmpty(companyDb))
                return;

            if (Connection.Instance.IsHana)
            {
                this.UpdateHana(companyDb);
            }
            else
            {
                this.UpdateSqlServer(companyDb);
            }
        }

        /// <summary>
        /// Atualiza a Stored Procedure.
        /// </summary>
        public void UpdateHana(string companyDb)
        {
            var addOnDb = new DBInvOne();
            var addonName = addOnDb.DataBaseName;

            // A case-insensitive match on the add-on database name decides whether the call needs
            // a qualifier.
            bool nfcomDbIsAddon = addonName.Equals(companyDb, StringComparison.CurrentCultureIgnoreCase);

            var text = new StringBuilder();
            text.AppendLine();
            text.AppendLine("SELECT CURRENT_SCHEMA INTO db_nfcom FROM DUMMY;");
            // With add-on name "ADDON" and a different company database, the line reads CALL
            // "ADDON"."TransNoticeNfcom"; when the names match, the prefix is empty and the call
            // is unqualified.
            text.AppendFormat("CALL {0}\"TransNoticeNfcom\" \n", nfcomDbIsAddon ? string.Empty : $"\"{addonName}\".");
            text.AppendLine("	(:db_nfcom, :object_type, :transaction_type, :num_of_cols_in_key");
            text.AppendLine("	,:list_of_key_cols_tab_del, :list_of_cols_val_tab_del);");
            text.AppendLine("\n");

            // Executed before UpdateProc, so the refetched text already declares db_nfcom.
            AddVariablesToHanaProcedure(PROC_NAME, companyDb, "db_nfcom nvarchar(128)");

            UpdateProc(PROC_NAME, companyDb, StartText, EndText, text);                       
        }

        /// <summary>
        /// Atualiza a Stored Procedure.
        /// </summary>
        public void UpdateSqlServer(string companyDb)
        {
            var addOnDb = new DBInvOne();
            var addonName = addOnDb.DataBaseName;

            bool nfcomDbIsAddon = addonName.Equals(companyDb, StringComparison.CurrentCultureIgnoreCase);

            var text = new StringBuilder();
            text.AppendLine("DECLARE @dbNFCom NVARCHAR(128)");
            text.AppendLine("SET @dbNFCom = DB_NAME()");
            // Yields EXECUTE [ADDON]..TransNoticeNfcom for a different database, or EXECUTE
            // TransNoticeNfcom when the names match.
            text.AppendFormat("EXECUTE {0}TransNoticeNfcom \n", nfcomDbIsAddon ? string.Empty : $"[{addonName}]..");
            text.AppendLine("	@dbNFCom, @object_type, @transaction_type, @num_of_cols_in_key");
            text.AppendLine("	,@list_of_key_cols_tab_del, @list_of_cols_val_tab_del");
            text.AppendLine("\n");
            UpdateProc(PROC_NAME, companyDb, StartText, EndText, text);
        }

        /// <summary>
        /// Adds each given declaration that is not already in the procedure text, compared as a
        /// case-insensitive substring, ahead of the first "begin", then executes the changed
        /// definition. When all declarations are present, nothing is executed.
        /// </summary>
        public void AddVariablesToHanaProcedure(string storeProcedureName, string companyDb, params string[] variablesDefinition)
        {
            string sp = GetSpText(storeProcedureName, companyDb).ToString();

            var notContainVariables = variablesDefinition.Where(c => sp.IndexOf(c, StringComparison.CurrentCultureIgnoreCase) < 0);

            if (notContainVariables.Any())
            {
                var beginIndex = sp.IndexOf("begin", StringComparison.CurrentCultureIgnoreCase);

                // Example: with the one definition "db_nfcom nvarchar(128)" missing, the text
                // "db_nfcom nvarchar(128);" plus a newline is placed right before the first
                // "begin", matched case-insensitively.
                sp = sp.Insert(beginIndex, string.Join(";" + Environment.NewLine, notContainVariables) + ";" + Environment.NewLine);
                Exec(sp, companyDb);
            }
        }

        /// <summary>
        /// Atualiza o script da <see cref="StoredProcedure"/>, inserindo o bloco texto antes do retorno da procedure.
        /// </summary>
        /// <param name="storedProcedure">Nome da <see cref="StoredProcedure"/>.</param>
        /// <param name="companyDb">Nome do Banco de dados da empresa.</param>
        /// <param name="start">Texto de inicio.</param>
        /// <param name="end">texto do fim.</param>
        /// <param name="textBuilder"> Texto que será incluido descrevendo a variável e seu valor. </param>
        public void UpdateProc(string storedProcedure, string companyDb, string start, string end, StringBuilder textBuilder)
        {
            string spText = GetSpText(storedProcedure, companyDb).ToString();

            // Drops a previous NFCom block, markers included, so rerunning replaces it rather than
            // duplicating it.
            if (spText.Contains(start))
            {
                int startText = spText.IndexOf(start, StringComparison.Ordinal);
                int endText = spText.IndexOf(end, StringComparison.Ordinal);
                spText = spText.Remove(startText, (endText - startText) + end.Length);
            }

            // Anchors are searched in order: the return-values comment, then the platform's error
            // select. If neither is found, an exception is thrown before anything runs.
            int returnIdx = spText.IndexOf("-- Select the return values", StringComparison.Ordinal);

            if (returnIdx < 0)
            {
                if (Connection.Instance.IsHana)
                    returnIdx = spText.IndexOf("select :error, :error_message" + " FROM dummy;", StringComparison.Ordinal);
                else
                    returnIdx = spText.IndexOf("select @error, @error_message", StringComparison.Ordinal);

                if (returnIdx < 0)
                {
                    throw new Exception("Não encontrado o fim da procedure.");
                }
            }

            textBuilder = textBuilder.Insert(0, start + '\n').Append(end);

            // The marked block lands one character ahead of the anchor.
            spText = spText.Insert(returnIdx - 1, textBuilder.ToString());

            Exec(spText, companyDb);
        }

        /// <summary>
        /// Executa o SQL.
        /// </summary>
        /// <param name="text"> Script que será executado </param>
        /// <param name="companyDb"> Nome do Banco de dados da empresa </param>
        private void Exec(string text, string companyDb)
        {
            var conn = Connection.Instance;
            var oldDatabase = conn.ConnectionParameter.Database;
            try
            {
                using (var tx = TransManager.GetTrans())
                {
                    conn.ConnectionParameter.Database = companyDb;

                    // Turns the retrieved CREATE definition into ALTER PROC (also matching the
                    // start of CREATE PROCEDURE), so the existing procedure is replaced.
                    text = Regex.Replace(text, "CREATE PROC", "ALTER PROC", RegexOptions.IgnoreCase);

                    conn.SqlServerExecute(text);
                    tx.Complete();
                }
            }
            finally
            {
                // Restores the connection's database whether or not execution threw.
                conn.ConnectionParameter.Database = oldDatabase;
            }
        }

        private static StringBuilder GetSpText(string procedureName, string pCompanyDb)
        {
            return Connection.Instance.IsHana ? GetSpTextHana(procedureName, pCompanyDb) : GetSpTextSql(procedureName, pCompanyDb);
        }

        private static StringBuilder GetSpTextSql(string procedureName, string pCompanyDb)
        {
            var spText = new StringBuilder();
            var sp = new sp_HelpText { ObjName = procedureName, DbName = pCompanyDb };

            // An empty builder on failure makes UpdateProc throw for lack of an anchor.
            if (!sp.Execute(true))
            {
                return spText;
            }

            foreach (System.Data.DataRow row in sp.Result.Rows)
            {
                spText.Append(row[sp_HelpText.FieldsNameResult.Text]);
            }
            return spText;
        }

        private static StringBuilder GetSpTextHana(string procedureName, string pCompanyDb)
        {
            var spText = new StringBuilder();
            var sp = new sp_GetObjectDefinition { DbName = pCompanyDb, ObjName = procedureName };

            if (!sp.Execute(true))
            {
                return spText;
            }

            foreach (System.Data.DataRow row in sp.Result.Rows)
            {
                // The HANA definition is rebuilt from the CreationStatement column of the returned
                // rows.
                spText.Append(row[sp_GetObjectDefinition.FieldsNameResult.CreationStatement]);
            }

            return spText;
        }
    }
}
