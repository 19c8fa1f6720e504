/*
 * Reads texts and fiscal extras for a business document, running one stored procedure per method.
 * Each method creates its procedure object with DBInvOne.CreateObject and fills it with the
 * document's database name, its object type as an int, the table suffix that DocumentObjectType
 * derives from that type, and DocEntry. It then hands the pair from SqlQueryGenerator.GetExecute
 * to Connection.Instance.Query, as its first and last arguments, together with a row mapper. The
 * string getters keep only the first value and turn a missing result into an empty string. The
 * class holds no state of its own; its methods share only the Connection singleton.
 */
using Nampula.DI.B1.Documents;
using Nampula.DI;
using Nampula.DI.Extentiosn;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using TaxOne.Tipos;

namespace InvoiceOne.DI.Scripts
{
    public class CommentService
    {
        /// <summary>
        /// Fills one NotaFiscalAgropecuario from the GetProdAgro result. Each run of the callback
        /// overwrites the same six properties, so with several rows the last row wins. With no rows
        /// the object comes back with its default values rather than null.
        /// </summary>
        public NotaFiscalAgropecuario GetProdAgro(Document pDoc) 
        {
            var prodAgroObj = DBInvOne.CreateObject<GetProdAgro>();
            prodAgroObj.CompanyDb = pDoc.DBName;
            prodAgroObj.ObjId = pDoc.ObjType.To<int>();
            // The suffix is derived from ObjType, so the same DocEntry under another object type
            // sends a different suffix to the procedure.
            prodAgroObj.TblSuffix = DocumentObjectType.GetTableNameSufix(pDoc.ObjType);
            prodAgroObj.DocEntry = pDoc.DocEntry;

            var execute = Connection.Instance.SqlQueryGenerator.GetExecute(prodAgroObj);

            var prodAgro = new NotaFiscalAgropecuario();

            Connection.Instance.Query(
                execute.Item1,
                reader =>
                {
                    // Values are read by column name, so renaming a column in the procedure's
                    // result breaks this mapping.
                    prodAgro.NumeroReceituario = reader.Field<string>("NumeroReceituario");
                    prodAgro.CpfRespTec = reader.Field<string>("CpfRespTec");
                    prodAgro.TipoGuia = reader.Field<string>("TipoGuia");
                    prodAgro.UfGuia = reader.Field<string>("UfGuia");
                    prodAgro.SerieGuia = reader.Field<string>("SerieGuia");
                    prodAgro.NumeroGuia = reader.Field<string>("NumeroGuia");
                }, 
                execute.Item2);

            return prodAgro;

        }

        /// <summary>
        /// Returns the first column of the first row from GetAutXml. When the query yields no
        /// value, FirstOrDefault gives null and the caller gets an empty string instead.
        /// </summary>
        public string GetAutXml(Document pDoc) 
        {
            var getAutXml = DBInvOne.CreateObject<GetAutXml>();
            getAutXml.CompanyDb = pDoc.DBName;
            getAutXml.ObjId = pDoc.ObjType.To<int>();
            getAutXml.TblSuffix = DocumentObjectType.GetTableNameSufix(pDoc.ObjType);
            getAutXml.DocEntry = pDoc.DocEntry;

            var execute = Connection.Instance.SqlQueryGenerator.GetExecute(getAutXml);

            return Connection.Instance.Query(
                             execute.Item1,
                             reader => reader.GetString(0),
                             execute.Item2
            ).FirstOrDefault() ?? string.Empty;
        }

        /// <summary>
        /// Same pattern as GetAutXml, using GetCommentDoc; the overload taking a Line further down
        /// reads the comment of a single line instead.
        /// </summary>
        public string GetComment(Document pDoc) 
        {
            var getComment = DBInvOne.CreateObject<GetCommentDoc>();
            getComment.CompanyDb = pDoc.DBName;
            getComment.ObjId = pDoc.ObjType.To<int>();
            getComment.TblSuffix = DocumentObjectType.GetTableNameSufix(pDoc.ObjType);
            getComment.DocEntry = pDoc.DocEntry;

            var execute = Connection.Instance.SqlQueryGenerator.GetExecute(getComment);

            return Connection.Instance.Query(
                             execute.Item1,
                             reader => reader.GetString(0),
                             execute.Item2
            ).FirstOrDefault() ?? string.Empty;
        }

        /// <summary>
        /// Same pattern as GetComment(Document); only the procedure type, GetCommentTax, differs.
        /// </summary>
        public string GetCommentTax(Document pDoc)
        {
            var getCommentTax = DBInvOne.CreateObject<GetCommentTax>();
            getCommentTax.CompanyDb = pDoc.DBName;
            getCommentTax.ObjId = pDoc.ObjType.To<int>();
            getCommentTax.TblSuffix = DocumentObjectType.GetTableNameSufix(pDoc.ObjType);
            getCommentTax.DocEntry = pDoc.DocEntry;

            var execute = Connection.Instance.SqlQueryGenerator.GetExecute(getCommentTax);

            return Connection.Instance.Query(
                             execute.Item1,
                             reader => reader.GetString(0),
                             execute.Item2
            ).FirstOrDefault() ?? string.Empty;
        }

        /// <summary>
        /// Line-level variant: besides the header keys it sends LineNum, so the procedure can
        /// answer for one line of the document.
        /// </summary>
        public string GetComment(Line pLine)
        {
            var getComment = DBInvOne.CreateObject<GetCommentLine>();
            getComment.CompanyDb = pLine.DBName;
            getComment.ObjId = pLine.ObjType.To<int>();
            getComment.TblSuffix = DocumentObjectType.GetTableNameSufix(pLine.ObjType);
            getComment.DocEntry = pLine.DocEntry;
            getComment.LineNum = pLine.LineNum;

            var execute = Connection.Instance.SqlQueryGenerator.GetExecute(getComment);

            return Connection.Instance.Query(
                             execute.Item1,
                             reader => reader.GetString(0),
                             execute.Item2
            ).FirstOrDefault() ?? string.Empty;
        }

        /// <summary>
        /// Builds the ten column-name pairs that GetContObs looks for, numbered 1 to 10 in that
        /// order.
        /// </summary>
        public List<Tuple<string, string>> GetListColumnsObsCont()
        {
            var listColumns = new List<Tuple<string, string>>();

            Enumerable.Range(1, 10)
                .ToList().
                ForEach(num =>  listColumns.Add(GetTupleColumnObsCont(num)));

            return listColumns;
        }

        public Tuple<string, string> GetTupleColumnObsCont(int numColumn)
        {
            // Column 1 gets no number: 1 gives ("xCampo", "xTexto"), 2 gives ("xCampo2",
            // "xTexto2"), 10 gives ("xCampo10", "xTexto10").
            var valueToConcat = numColumn > 1 ? $"{numColumn}" : string.Empty;

            return new Tuple<string, string>($"xCampo{valueToConcat}", $"xTexto{valueToConcat}");
        }

        /// <summary>
        /// Turns the GetObsCont result into pairs of field and text values. For each row, every one
        /// of the ten name pairs present in the result adds one tuple, ordered by row and then by
        /// column number. Values are read as strings and may be null.
        /// </summary>
        public List<Tuple<string, string>> GetContObs(Document pDoc)
        {
            var colunmsObsCont = GetListColumnsObsCont();

            var contObs = DBInvOne.CreateObject<GetObsCont>();
            contObs.CompanyDb = pDoc.DBName;
            contObs.ObjId = pDoc.ObjType.To<int>();
            contObs.TblSuffix = DocumentObjectType.GetTableNameSufix(pDoc.ObjType);
            contObs.DocEntry = pDoc.DocEntry;

            var execute = Connection.Instance.SqlQueryGenerator.GetExecute(contObs);

            var returnListColumns = new List<Tuple<string, string>>();

            Connection.Instance.Query(
                execute.Item1,
                reader => {
                    foreach (var columns in colunmsObsCont)
                    {
                        // Both names must exist. A result with xCampo3 but no xTexto3 adds nothing
                        // for 3, and a pair absent from the result is skipped instead of throwing.
                        if (reader.HasColumn(columns.Item1) && reader.HasColumn(columns.Item2))
                        {
                            returnListColumns.Add(new Tuple<string, string>(reader.Field<string>(columns.Item1), reader.Field<string>(columns.Item2)));
                        }
                    }
                },
                execute.Item2);

            return returnListColumns;
        }

        /// <summary>
        /// Maps each GetProcRef row to (nProc, indProc) and keeps only the pairs whose nProc is not
        /// empty.
        /// </summary>
        public List<Tuple<string, string>> ObterProcRefContribuinte(Document pDoc)
        {
            var documetoProc = DBInvOne.CreateObject<GetProcRef>();
            documetoProc.CompanyDb = pDoc.DBName;
            documetoProc.ObjId = pDoc.ObjType.To<int>();
            documetoProc.TblSuffix = DocumentObjectType.GetTableNameSufix(pDoc.ObjType);
            documetoProc.DocEntry = pDoc.DocEntry;

            var execute = Connection.Instance.SqlQueryGenerator.GetExecute(documetoProc);

            var retorLisOrel = Connection.Instance.Query(
                    execute.Item1,
                    reader =>
                    {
                        if (reader.HasColumn("nProc") && reader.HasColumn("indProc"))
                        {
                            return new Tuple<string, string>(reader.Field<string>("nProc"), reader.Field<string>("indProc"));
                        }

                        // A row lacking either column becomes an empty pair, which the filter on
                        // the return line removes.
                        return new Tuple<string, string>(string.Empty, string.Empty);
                    },
                    execute.Item2);

            // Drops pairs with a null or empty nProc even when indProc holds a value, so the list
            // can come back empty.
            return retorLisOrel.Where(c => !string.IsNullOrEmpty(c.Item1)).ToList();
        }
    }
}
