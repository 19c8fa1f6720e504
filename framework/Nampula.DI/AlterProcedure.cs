/*
 * Edits a stored procedure in a company database by reading its creation text, changing the string
 * and running it again with CREATE PROC turned into ALTER PROC. GetText chooses the reader by
 * dialect and returns an empty string when the read fails. Exists, AddVariablesToHanaProcedure and
 * UpdateProc all start from GetText. The two editing methods hand the new text to Execute, which
 * switches the connection's database for the run.
 */
using System;
using System.Data;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace Nampula.DI
{
    /// <summary>Altera no lugar uma procedure de um banco de empresa: blocos de texto entre marcadores, variáveis do HANA.</summary>
    public class AlterProcedure
    {
        public struct SpNames
        {
            public static readonly string TransNotice = "SBO_SP_TransactionNotification";
        }

        /// <summary>O texto da procedure contém pText.</summary>
        public bool Exists(string pProcedure, string pCompanyDb, string pText)
        {
            // An empty procedure text never matches, while an empty pText always counts as present
            // because IndexOf returns 0 for it.
            return GetText(pProcedure, pCompanyDb).IndexOf(pText, StringComparison.Ordinal) >= 0;
        }

        /// <summary>HANA: declara as variáveis que a procedure ainda não tem (antes do seu BEGIN).</summary>
        public void AddVariablesToHanaProcedure(string pProcedure, string pCompanyDb, params string[] pVariables)
        {
            var text = GetText(pProcedure, pCompanyDb);
            // The search is case-insensitive and covers the whole text, so a declaration is
            // skipped whenever its string appears anywhere in the procedure.
            var missing = pVariables.Where(v => text.IndexOf(v, StringComparison.CurrentCultureIgnoreCase) < 0).ToList();
            if (missing.Count == 0)
                return;
            var begin = text.IndexOf("begin", StringComparison.CurrentCultureIgnoreCase);
            if (begin < 0)
                return;
            // Each missing declaration ends with a semicolon and a newline, so "a int" and "b int"
            // become "a int;" and "b int;" on their own lines. They go right before the first
            // "begin", matched in any case.
            text = text.Insert(begin, string.Join(";" + Environment.NewLine, missing) + ";" + Environment.NewLine);
            Execute(text, pCompanyDb);
        }

        /// <summary>Põe pText entre pStart e pEnd logo antes de a procedure retornar seus valores, substituindo o bloco
        /// escrito ali antes.</summary>
        public void UpdateProc(string pProcedure, string pCompanyDb, string pStart, string pEnd, StringBuilder pText)
        {
            var text = GetText(pProcedure, pCompanyDb);
            var start = text.IndexOf(pStart, StringComparison.Ordinal);
            // Everything from pStart through the end of pEnd is removed, so repeated calls replace
            // the previous block instead of stacking copies.
            if (start >= 0)
            {
                var end = text.IndexOf(pEnd, start, StringComparison.Ordinal);
                text = text.Remove(start, end - start + pEnd.Length);
            }

            var returnAt = text.IndexOf("-- Select the return values", StringComparison.Ordinal);
            // When the "-- Select the return values" comment is absent, the dialect's own final
            // select of the error variables marks the return point.
            if (returnAt < 0)
                returnAt = text.IndexOf(Connection.Instance.IsHana ? "select :error, :error_message FROM dummy;" : "select @error, @error_message", StringComparison.Ordinal);
            if (returnAt < 0)
                throw new Exception($"Não encontrado o fim da procedure {pProcedure}.");

            var block = new StringBuilder(pText.ToString()).Insert(0, pStart + '\n').Append(pEnd);
            // The block is pStart, a newline, pText and pEnd, with nothing after pEnd. It is
            // inserted one character before the return marker.
            text = text.Insert(returnAt - 1, block.ToString());
            Execute(text, pCompanyDb);
        }

        static string GetText(string pProcedure, string pCompanyDb)
        {
            var text = new StringBuilder();
            if (Connection.Instance.IsHana)
            {
                var sp = new sp_GetObjectDefinition { DbName = pCompanyDb, ObjName = pProcedure };
                if (sp.Execute(true))
                    foreach (DataRow row in sp.Result.Rows)
                        text.Append(row[sp_GetObjectDefinition.FieldsNameResult.CreationStatement]);
            }
            else
            {
                var sp = new sp_HelpText { DbName = pCompanyDb, ObjName = pProcedure };
                if (sp.Execute(true))
                    foreach (DataRow row in sp.Result.Rows)
                        text.Append(row[sp_HelpText.FieldsNameResult.Text]);
            }
            return text.ToString();
        }

        /// <summary>Executa o script de criação alterado como ALTER no banco da empresa.</summary>
        static void Execute(string pText, string pCompanyDb)
        {
            var conn = Connection.Instance;
            var oldDatabase = conn.ConnectionParameter.Database;
            try
            {
                // The database name is set on the shared Connection.Instance parameters and
                // restored in finally, even when the ALTER fails.
                conn.ConnectionParameter.Database = pCompanyDb;
                using (var trans = TransManager.GetTrans())
                {
                    // The case-insensitive replacement also turns CREATE PROCEDURE into ALTER
                    // PROCEDURE. trans.Complete runs only after the statement has succeeded.
                    conn.SqlServerExecute(Regex.Replace(pText, "CREATE PROC", "ALTER PROC", RegexOptions.IgnoreCase));
                    trans.Complete();
                }
            }
            finally
            {
                conn.ConnectionParameter.Database = oldDatabase;
            }
        }
    }
}
