/*
 * Checks an incoming document against every active restriction rule for its company and object
 * type before it is inserted. VerificarRestricao loads the rules, and only if any exist does it
 * copy the document's header, line usages and installment fields into connection-local temporary
 * tables, all under a fixed placeholder DocEntry. Each rule's SQL then runs against those tables
 * in ascending Ordernacao. The first rule whose query does not return 1 stamps its ID and rule
 * type onto the received document and adds a history record, after which VerificarRestricao saves
 * the document, commits the transaction and throws. When every rule passes, both restriction
 * fields are reset to zero.
 */
using InvoiceOne.DI.Importers.DFe.Restricao;
using SAPbobsCOM;
using System;
using System.Data.SqlClient;
using System.Linq;
using System.Runtime.InteropServices;
using TaxOne.DI.Sbo;
using TaxOne.Tipos;

namespace InvoiceOne.DI.Importers.Infra
{
    public class RestricaoService
    {
        /// <summary>
        /// Token looked for inside rule queries and replaced with the placeholder DocEntry before
        /// the query runs.
        /// </summary>
        protected static readonly string _docEntryParam = "@DocEntry";
        /// <summary>
        /// Every row written to the temporary tables uses this DocEntry, and it is substituted into
        /// rule queries, so rules see the pending document as entry 1.
        /// </summary>
        private const string DOC_ENTRY_TEMPORARIO = "1";

        /// <summary>
        /// True when the lookup for this entity and object type yields at least one active rule.
        /// </summary>
        public bool PossuiRestricaoAtiva(int entidade, int tipoDocumento)
        {
            return DBInvOne
                .CreateObject<Restricao>()
                .ObterRestricoesAtivas(entidade, tipoDocumento)
                .Any();
        }

        /// <summary>
        /// A non-blank argument starting with "Serviço" returns true at once; a null, blank or
        /// non-matching argument falls back to the current connection's user name, tested the same
        /// way.
        /// </summary>
        public static bool EhInclusaoAutomatica(string usuario = null)
        {
            if (!string.IsNullOrWhiteSpace(usuario) &&
                usuario.StartsWith("Serviço"))
                return true;

            return Nampula.DI.Connection
                .Instance.ConnectionParameter.UserName
                .StartsWith("Serviço");
        }

        public void VerificarRestricao(
            DocReceived docReceived,
            Documents document,
            SAPbobsCOM.Company sboCompany,
            ConnTrans trans)
        {
            var restricoesAtivas = DBInvOne
                .CreateObject<Restricao>()
                .ObterRestricoesAtivas(docReceived.CompanyId, (int)document.DocObjectCode);

            // With no active rules nothing is checked and the temporary tables are not built.
            if (!restricoesAtivas.Any())
                return;

            // On failure, ValidoParaInserir has already set StatusRestricao and TipoRestricao on
            // docReceived and added the history record.
            if (!new RestricaoService().ValidoParaInserir(docReceived, sboCompany, document))
            {
                // The document and the transaction are saved before throwing, so the restriction
                // status is stored even though the exception follows.
                docReceived.Update();
                trans.Commit();

                // StatusRestricao now holds the failed rule's ID, which is used to load its
                // description for the message.
                var restricao = DBInvOne.GetByKey<Restricao>(docReceived.StatusRestricao);

                throw new Exception(
                    $"Documento com restrição!\n{restricao.ID} - {restricao.Descricao}");
            }
        }

        private bool ValidoParaInserir(
            DocReceived docReceived,
            SAPbobsCOM.Company company,
            Documents document)
        {
            // The temporary tables must be filled before the rules run, because rule queries read
            // from them.
            CriarDocumentoTemporario(company, document);
            return ExecutarScriptsDeRestricao(
                DOC_ENTRY_TEMPORARIO,
                docReceived,
                company,
                (int)document.DocObjectCode);
        }

        private void CriarDocumentoTemporario(ICompany sboCompany, Documents document)
        {
            try
            {
                // Each check counts the entries for the table name on the current connection; a
                // count above zero means the table already exists.
                var existeTabela =
                    ExisteTabela(sboCompany,
                    "SELECT COUNT(*) FROM M_TEMPORARY_TABLES WHERE TABLE_NAME = '#TX_DOC_DFE' AND Connection_ID=CURRENT_CONNECTION;");

                var existeTabela1 =
                    ExisteTabela(sboCompany,
                    "SELECT COUNT(*) FROM M_TEMPORARY_TABLES WHERE TABLE_NAME = '#TX_DOC_DFE1' AND Connection_ID=CURRENT_CONNECTION;");

                var existeTabela6 =
                    ExisteTabela(sboCompany,
                    "SELECT COUNT(*) FROM M_TEMPORARY_TABLES WHERE TABLE_NAME = '#TX_DOC_DFE6' AND Connection_ID=CURRENT_CONNECTION;");

                // Existing tables are emptied so that rows left by a previous document on the same
                // connection cannot reach the rule queries.
                if (existeTabela) Executar(sboCompany, "DELETE FROM #TX_DOC_DFE;");
                if (existeTabela1) Executar(sboCompany, "DELETE FROM #TX_DOC_DFE1;");
                if (existeTabela6) Executar(sboCompany, "DELETE FROM #TX_DOC_DFE6;");

                if (!existeTabela)
                    Executar(sboCompany,
                    "CREATE LOCAL TEMPORARY TABLE #TX_DOC_DFE (\"DocEntry\" int, \"ObjType\" int, \"CardCode\" nvarchar(100), \"AtcEntry\" int, \"DocDate\" DateTime, \"DocDueDate\" DateTime);");

                if (!existeTabela1)
                    Executar(sboCompany,
                    "CREATE LOCAL TEMPORARY TABLE #TX_DOC_DFE1 (\"DocEntry\" int, \"ObjType\" int, \"Usage\" int);");

                if (!existeTabela6)
                    Executar(sboCompany,
                    "CREATE LOCAL TEMPORARY TABLE #TX_DOC_DFE6 (\"DocEntry\" int, \"ObjType\" int, \"U_LinhaDigitavel\" nvarchar(400));");

                // Single header row; CardCode is quote-escaped and both dates use the sortable "s"
                // format, which is written inside quotes.
                Executar(sboCompany,
                    $"INSERT INTO #TX_DOC_DFE (\"DocEntry\", \"ObjType\", \"CardCode\", \"AtcEntry\", \"DocDate\", \"DocDueDate\") " +
                    $"VALUES ({DOC_ENTRY_TEMPORARIO}, {Convert.ToInt32(document.DocObjectCode)}, '{EscaparTexto(document.CardCode)}', {document.AttachmentEntry}, '{document.DocDate:s}', '{document.DocDueDate:s}');");

                for (var i = 0; i < document.Lines.Count; i++)
                {
                    // Moves the line cursor so that Lines.Usage reads line i; each document line
                    // yields one row.
                    document.Lines.SetCurrentLine(i);
                    Executar(sboCompany,
                        $"INSERT INTO #TX_DOC_DFE1 (\"DocEntry\", \"ObjType\", \"Usage\") " +
                        $"VALUES ({DOC_ENTRY_TEMPORARIO}, {Convert.ToInt32(document.DocObjectCode)}, {Convert.ToInt32(document.Lines.Usage)});");
                }

                PreencherParcelasTemporarias(sboCompany, document);
            }
            catch (Exception ex)
            {
                // Any failure while building or filling the tables is rethrown with this prefix
                // and the original message.
                throw new Exception("Erro ao criar tabelas temporárias. " + ex.Message);
            }
        }

        private void PreencherParcelasTemporarias(ICompany sboCompany, Documents document)
        {
            try
            {
                // With no installments, #TX_DOC_DFE6 stays empty for this document.
                if (document.NumberOfInstallments <= 0)
                    return;

                for (int i = 0; i < document.Installments.Count; i++)
                {
                    document.Installments.SetCurrentLine(i);

                    // A missing or unreadable field gives an empty string, which is written as ''.
                    string linhaDigitavel = ObterValorCampoUsuario(
                        document.Installments.UserFields,
                        "U_LinhaDigitavel");

                    Executar(sboCompany,
                        $"INSERT INTO #TX_DOC_DFE6 (\"DocEntry\", \"ObjType\", \"U_LinhaDigitavel\") " +
                        $"VALUES ({DOC_ENTRY_TEMPORARIO}, {Convert.ToInt32(document.DocObjectCode)}, '{EscaparTexto(linhaDigitavel)}');");
                }
            }
            catch (Exception)
            { /* ignorado */ }
        }

        /// <summary>
        /// Doubles single quotes so the value fits inside a quoted SQL literal, for example D'Água
        /// becomes D''Água; null stays null and renders as nothing in the interpolated string.
        /// </summary>
        private static string EscaparTexto(string valor)
        {
            return valor?.Replace("'", "''");
        }

        /// <summary>
        /// Both a null Value and a failing field lookup fall back to an empty string.
        /// </summary>
        private static string ObterValorCampoUsuario(UserFields userFields, string fieldName)
        {
            try
            {
                return userFields.Fields.Item(fieldName).Value?.ToString() ?? string.Empty;
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Runs a statement whose result is not read. A SqlException is rethrown as
        /// InvalidOperationException with the script text, and the recordset COM object is released
        /// in finally.
        /// </summary>
        private void Executar(ICompany sboCompany, string script)
        {
            var recordSet = (Recordset)sboCompany.GetBusinessObject(BoObjectTypes.BoRecordset);

            try
            {
                using (var sqlCommand = new SqlCommand(script))
                    recordSet.DoQuery(script);
            }
            catch (SqlException ex)
            {
                throw new InvalidOperationException(
                    "Ocorreu um erro ao tentar executar o script. " + script + " \nDetalhes:" + ex.Message);
            }
            finally
            {
                if (Marshal.IsComObject(recordSet))
                    Marshal.FinalReleaseComObject(recordSet);
            }
        }

        /// <summary>
        /// Reads the first column of the result as an int and reports whether it is greater than
        /// zero.
        /// </summary>
        private bool ExisteTabela(ICompany sboCompany, string script)
        {
            var recordSet = (Recordset)sboCompany.GetBusinessObject(BoObjectTypes.BoRecordset);

            try
            {
                using (var sqlCommand = new SqlCommand(script))
                {
                    recordSet.DoQuery(script);
                    return recordSet.Fields.Item(0).Value.To<int>() > 0;
                }
            }
            catch (SqlException ex)
            {
                throw new InvalidOperationException(
                    "Ocorreu um erro ao tentar executar o script. " + script + " \nDetalhes:" + ex.Message);
            }
            finally
            {
                if (Marshal.IsComObject(recordSet))
                    Marshal.FinalReleaseComObject(recordSet);
            }
        }

        private bool ExecutarScriptsDeRestricao(
            string docEntry,
            DocReceived docReceived,
            SAPbobsCOM.Company sboCompany,
            int objType)
        {
            return VerificarSeTodasRestricoesForamAprovadas(docEntry, docReceived, sboCompany, objType);
        }

        /// <summary>
        /// Rules run in ascending Ordernacao. The first failure stops the loop, so later rules are
        /// not run and only that rule is recorded.
        /// </summary>
        private bool VerificarSeTodasRestricoesForamAprovadas(
            string docEntry,
            DocReceived docReceived,
            SAPbobsCOM.Company sboCompany,
            int objType)
        {
            foreach (var restricao in DBInvOne
                .CreateObject<Restricao>()
                .ObterRestricoesAtivas(docReceived.CompanyId, objType)
                .OrderBy(c => c.Ordernacao))
            {
                var script = restricao.Query;

                if (!ExecutarScript(script, docEntry, sboCompany))
                {
                    AdicionarSubStatusDocReceived(restricao, docReceived);
                    AdicionarHistoricoDeRestricao(restricao, docReceived.Id);
                    return false;
                }
            }

            LimparSubStatusDocReceived(docReceived);
            return true;
        }

        /// <summary>
        /// Zero in both fields marks the document as free of restrictions.
        /// </summary>
        private void LimparSubStatusDocReceived(DocReceived docReceived)
        {
            docReceived.StatusRestricao = 0;
            docReceived.TipoRestricao = 0;
        }

        /// <summary>
        /// Records which rule blocked the document; VerificarRestricao later loads the rule back by
        /// this ID.
        /// </summary>
        private void AdicionarSubStatusDocReceived(Restricao restricao, DocReceived docReceived)
        {
            docReceived.StatusRestricao = restricao.ID;
            docReceived.TipoRestricao = restricao.TipoRegra;
        }

        private void AdicionarHistoricoDeRestricao(Restricao restricao, int docReceivedId)
        {
            // Each failure adds one history entry, stamped with local time and the rule's
            // description, ID and type.
            var historico = DBInvOne.CreateObject<RestricaoHistorico>();
            historico.Motivo = restricao.Descricao;
            historico.DocReceivedID = docReceivedId;
            historico.RestricaoID = restricao.ID;
            historico.TipoRegra = restricao.TipoRegra;
            historico.DataDeAdicao = DateTime.Now;

            historico.Add();
        }

        private bool ExecutarScript(string script, string docEntry, SAPbobsCOM.Company sboCompany)
        {
            try
            {
                var recordSet = (Recordset)sboCompany.GetBusinessObject(BoObjectTypes.BoRecordset);

                using (var sqlCommand = new SqlCommand(script))
                {
                    // Rules refer to the header table through the {TipoDocumento} token, which
                    // points them at #TX_DOC_DFE.
                    script = script.Replace("{TipoDocumento}", "#TX_DOC_DFE");

                    if (script.IndexOf(_docEntryParam, StringComparison.Ordinal) > 0)
                    {
                        // For example, "WHERE DocEntry = @DocEntry" becomes "WHERE DocEntry = 1",
                        // matching the rows written earlier.
                        script = script.Replace(_docEntryParam, docEntry);
                        sqlCommand.Parameters.Add(
                            new SqlParameter(_docEntryParam, docEntry));
                    }

                    recordSet.DoQuery(script);

                    // A rule passes only when the first column of the first row equals 1; values
                    // such as 0 or 2 count as failures.
                    return recordSet.Fields.Item(0).Value.To<int>() == 1;
                }
            }
            catch (SqlException ex)
            {
                throw new InvalidOperationException(
                    $"Ocorreu um erro ao tentar executar o script. \nDetalhes:{ex.Message}");
            }
        }
    }
}
