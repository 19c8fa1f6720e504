/*
 * Rewrites the TransNotice procedure of a company database so it calls TransNoticeBpe in the
 * add-on database, bracketed by BPe markers. Update chooses the add-on database: the company
 * database itself when AuxiliarConexaoBanco.EhBancoCCC accepts it, otherwise the literal DBInvOne.
 * It then picks the HANA or SQL Server builder. The builders hand their block to UpdateProc.
 * UpdateProc reads the current definition through GetSpText, drops any earlier BPe block and
 * inserts the new one ahead of the procedure's return select. Exec then runs the result as ALTER
 * against the company database inside a transaction.
 */
using Nampula.DI;
using System;
using System.Data;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using TaxOne.DI.Helpers;

namespace InvoiceOne.DI.Scripts
{
    public class TransNoticeUpdateBpe
    {
        private readonly AlterProcedure _alterProcedure = new AlterProcedure();

        /// <summary>
        /// Start Text Bpe 
        /// </summary>
        private const string StartText = "--Start BPe";

        /// <summary>
        /// End Text Bpe
        /// </summary>
        private const string EndText = "--End BPe";

        /// <summary>
        /// Exists the Text BPe
        /// </summary>
        /// <param name="companyDb"></param>
        /// <returns></returns>
        public bool Exists(string companyDb)
        {
            // Only the start marker is looked for.
            return _alterProcedure.Exists(PROC_NAME, companyDb, StartText);
        }

        /// <summary>
        /// Update the Transnotice to the BPe
        /// </summary>
        /// <param name="companyDb"></param>
        public void Update(string companyDb)
        {
            string dbAddon = companyDb;
            // Example: for a company database that EhBancoCCC rejects, the calls target DBInvOne;
            // for one it accepts, they target the company database itself.
            if (!AuxiliarConexaoBanco.EhBancoCCC(companyDb))
            {
                dbAddon = "DBInvOne";
            }

            if (Connection.Instance.IsHana)
            {
                UpdateHana(companyDb, dbAddon);
            }
            else
            {
                UpdateSqlServer(companyDb, dbAddon);
            }
        }

        /// <summary>
        /// Atualiza a Stored Procedure.
        /// </summary>
        /// <param name="companyDb"></param>
        /// <param name="dbAddon"></param>
        public void UpdateHana(string companyDb, string dbAddon)
        {
            StringBuilder text = new StringBuilder();
            text.AppendLine();
            text.AppendLine("SELECT CURRENT_SCHEMA INTO db_bpe FROM DUMMY;");
            // Always schema-qualified, even when dbAddon equals companyDb.
            text.AppendFormat(@"Call ""{0}""." + @"""" + @"TransNoticeBpe"" " + '\n', dbAddon);
            text.AppendLine("	(:db_bpe, :object_type, :transaction_type, :num_of_cols_in_key");
            text.AppendLine("	,:list_of_key_cols_tab_del, :list_of_cols_val_tab_del);");
            text.AppendLine("\n");

            // Runs before UpdateProc, which reads the procedure text afresh and so works on
            // whatever this call left in place.
            _alterProcedure.AddVariablesToHanaProcedure(PROC_NAME, companyDb, "db_bpe nvarchar(128)");

            UpdateProc(PROC_NAME, companyDb, StartText, EndText, text);
        }

        /// <summary>
        /// Atualiza a Stored Procedure.
        /// </summary>
        public void UpdateSqlServer(string companyDb, string dbAddon)
        {
            StringBuilder text = new StringBuilder();
            text.AppendLine("declare @dbBpe nvarchar(128)");
            text.AppendLine("SET @dbBpe = db_Name()");
            text.AppendFormat(@"EXECUTE [{0}]..[TransNoticeBpe] " + '\n', dbAddon);
            text.AppendLine("	@dbBpe, @object_type, @transaction_type, @num_of_cols_in_key");
            text.AppendLine("	,@list_of_key_cols_tab_del, @list_of_cols_val_tab_del");
            text.AppendLine("\n");
            UpdateProc(PROC_NAME, companyDb, StartText, EndText, text);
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

            // Removes a previous block so repeated runs replace it rather than stack copies.
            // Example: start at 100 and end at 300, with the 9-character "--End BPe", removes 209
            // characters from 100, taking both markers.
            if (spText.Contains(start))
            {
                int startText = spText.IndexOf(start, StringComparison.Ordinal);
                int endText = spText.IndexOf(end, StringComparison.Ordinal);
                spText = spText.Remove(startText, (endText - startText) + end.Length);
            }

            // This is the preferred anchor. When it is absent, the platform-specific select of
            // :error or @error is used; if neither is found, nothing is executed and the exception
            // below is raised.
            int returnIdx = spText.IndexOf("-- Select the return values", StringComparison.Ordinal);

            if (returnIdx < 0)
            {
                if (Connection.Instance.IsHana)
                    returnIdx = spText.IndexOf("select :error, :error_message" + " FROM dummy;", StringComparison.Ordinal);
                else
                    returnIdx = spText.IndexOf("select @error, @error_message", StringComparison.Ordinal);

                if (returnIdx < 0)
                {
                    // Also reached when GetSpText returned empty text because the lookup failed.
                    throw new Exception("Não encontrado o fim da procedure.");
                }
            }

            // The block becomes start marker, newline, block text, end marker. Insert and Append
            // also change the caller's StringBuilder.
            textBuilder = textBuilder.Insert(0, start + '\n').Append(end);

            // Inserted at returnIdx - 1, one character ahead of the anchor.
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
            // Remembered so the finally block can restore the connection's database after the
            // switch below.
            var oldDatabase = conn.ConnectionParameter.Database;
            try
            {
                using (var tx = TransManager.GetTrans())
                {
                    conn.ConnectionParameter.Database = companyDb;

                    // The fetched definition is a CREATE statement. This case-insensitive replace
                    // turns every CREATE PROC, including the start of CREATE PROCEDURE, into ALTER
                    // PROC, so the existing procedure is redefined.
                    text = Regex.Replace(text, "CREATE PROC", "ALTER PROC", RegexOptions.IgnoreCase);

                    conn.SqlServerExecute(text);
                    // Marks the transaction complete only after execution returns without
                    // throwing.
                    tx.Complete();
                }
            }
            finally
            {
                // Runs even when execution throws, so later calls on the shared connection use the
                // original database.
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

            // On failure an empty builder is returned, which UpdateProc then rejects for lacking
            // an anchor.
            if (!sp.Execute(true))
            {
                return spText;
            }

            // sp_helptext returns the definition split over rows; appending the Text column of
            // each row in order rebuilds it.
            foreach (DataRow row in sp.Result.Rows)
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

            foreach (DataRow row in sp.Result.Rows)
            {
                // Concatenates the CreationStatement column of every returned row.
                spText.Append(row[sp_GetObjectDefinition.FieldsNameResult.CreationStatement]);
            }
            return spText;
        }

        /// <summary>
        /// Nome da Procedure que será atualizada "TransNotice".
        /// </summary>
        private static readonly string PROC_NAME = AlterProcedure.SpNames.TransNotice;
    }
}
