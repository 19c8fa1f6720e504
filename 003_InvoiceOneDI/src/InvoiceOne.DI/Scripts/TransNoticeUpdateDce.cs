/*
 * Rewrites the TransNotice procedure of a company database so it calls TransNoticeDce in the
 * add-on database, between DCe markers. Update picks the add-on database (the company database
 * when EhBancoCCC accepts it, otherwise DBInvOne) and then the HANA or SQL Server builder. Both
 * builders delegate the reading, replacing and executing to the shared AlterProcedure instance.
 * Exists checks for the start marker.
 */
using Nampula.DI;
using System.Text;
using TaxOne.DI.Helpers;

namespace InvoiceOne.DI.Scripts
{
    public class TransNoticeUpdateDce
    {
        private readonly AlterProcedure _alterProcedure = new AlterProcedure();

        /// <summary>
        /// Start Text 
        /// </summary>
        private const string StartText = "--Start DCe";

        /// <summary>
        /// End Text 
        /// </summary>
        private const string EndText = "--End DCe";

        /// <summary>
        /// Exists the Text DCe
        /// </summary>
        /// <param name="companyDb"></param>
        /// <returns></returns>
        public bool Exists(string companyDb)
        {
            return _alterProcedure.Exists(PROC_NAME, companyDb, StartText);
        }

        /// <summary>
        /// Update the Transnotice to the DCe
        /// </summary>
        /// <param name="companyDb"></param>
        public void Update(string companyDb)
        {
            string dbAddon = companyDb;
            // Same choice as the BPe updater: the literal DBInvOne is used for company databases
            // that EhBancoCCC rejects.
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
            // db_dce receives the running schema and becomes the first argument of the call.
            text.AppendLine("SELECT CURRENT_SCHEMA INTO db_dce FROM DUMMY;");
            text.AppendFormat(@"Call ""{0}""." + @"""" + @"TransNoticeDce"" " + '\n', dbAddon);
            text.AppendLine("	(:db_dce, :object_type, :transaction_type, :num_of_cols_in_key");
            text.AppendLine("	,:list_of_key_cols_tab_del, :list_of_cols_val_tab_del);");
            text.AppendLine("\n");

            // Declares db_dce before UpdateProc inserts the block that assigns it.
            _alterProcedure.AddVariablesToHanaProcedure(PROC_NAME, companyDb, "db_dce nvarchar(128)");

            _alterProcedure.UpdateProc(PROC_NAME, companyDb, StartText, EndText, text);      
        }

        /// <summary>
        /// Atualiza a Stored Procedure.
        /// </summary>
        public void UpdateSqlServer(string companyDb, string dbAddon)
        {
            StringBuilder text = new StringBuilder();
            // The SQL Server block declares its own variable, so no separate declaration step is
            // needed.
            text.AppendLine("declare @dbDce nvarchar(128)");
            text.AppendLine("SET @dbDce = db_Name()");
            text.AppendFormat(@"EXECUTE [{0}]..[TransNoticeDce] " + '\n', dbAddon);
            text.AppendLine("	@dbDce, @object_type, @transaction_type, @num_of_cols_in_key");
            text.AppendLine("	,@list_of_key_cols_tab_del, @list_of_cols_val_tab_del");
            text.AppendLine("\n");
            _alterProcedure.UpdateProc(PROC_NAME, companyDb, StartText, EndText, text);  
        }

        /// <summary>
        /// Nome da Procedure que será atualizada "TransNotice".
        /// </summary>
        private static readonly string PROC_NAME = AlterProcedure.SpNames.TransNotice;
    }
}
