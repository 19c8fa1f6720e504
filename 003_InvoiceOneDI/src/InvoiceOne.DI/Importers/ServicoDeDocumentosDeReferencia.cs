/*
 * Links an incoming document to earlier documents, either as a return against a prior invoice, as
 * a sale tied to a sales order through NumAtCard, or as a list of NF-e references. Access keys are
 * first matched against Process records through ObterDocumentos, and only keys left unmatched are
 * searched in the company database tables. CHAVE_ACESSO holds the access-key column name and must
 * be set by ObterDocumentoDaDevolucao or CarregarReferencia before the SQL builders read it. A
 * matched document is passed to AtribuirDocumentoBase, which copies base type, entry, line, usage
 * and warehouse onto the new document's lines.
 */
using InvoiceOne.DI.Importers.Xmls;
using InvoiceOne.DI.Processes;
using InvoiceOne.DI.Settings;
using Nampula.DI;
using Nampula.DI.B1.Documents;
using Nampula.DI.B1.Helpers;
using System;
using System.Linq;
using TaxOne.DI;
using TaxOne.DI.Entidades;
using System.Collections.Generic;
using System.Data;
using TaxOne.DI.Helpers;
using TaxOne.Tipos;
using InvoiceOne.DI.Companies;

namespace InvoiceOne.DI.Importers
{
    public class ServicoDeDocumentosDeReferencia
    {
        /// <summary>
        /// Access-key column name, chosen from entidade.ConsiderarChaveAcessoTripleOne and pasted
        /// unquoted into SQL text by GetDocQuery, ObterDocumentoBaseSAP and the column read in
        /// CarregarDocSap.
        /// </summary>
        public string CHAVE_ACESSO { get; set; }

        /// <summary>
        /// When no base is found, ObterDocumentoDaDevolucao returns null and AtribuirDocumentoBase
        /// leaves the lines unchanged.
        /// </summary>
        public void PreencherDocDevolucao(Document doc, Entidade entidade,
            IXmlReference[] nFref, ReceiptSetting settingReceiv, DocReceived docReceived)
        {
            var docbase = ObterDocumentoDaDevolucao(doc, entidade, nFref);
            AtribuirDocumentoBase(doc, docbase, settingReceiv, docReceived);
        }

        /// <summary>
        /// Uses only the first reference. Returns null for a null or empty array or when no invoice
        /// matches; on a match it also appends one reference entry to doc.
        /// </summary>
        public Document ObterDocumentoDaDevolucao(Document doc, Entidade entidade,
            IXmlReference[] nFref)
        {
            if (nFref == null || !nFref.Any()) return null;

            var refe = nFref.First();

            CHAVE_ACESSO = entidade.ConsiderarChaveAcessoTripleOne ? "U_chaveacesso" : "U_ChaveAcesso";

            // The key is cut at fixed positions: 2 chars state code, 2 year, 2 month, 14 CNPJ, 2
            // model, 3 series, 9 number, 1 emission type. A non-empty key shorter than 35
            // characters makes Substring throw.
            var chaveAcesso = new ChaveDeAcessoNfe
            {
                chave = refe.refNFe,
                cUF = ObterItemChave(refe.refNFe, 0, 2),
                ano = ObterItemChave(refe.refNFe, 2, 2),
                mes = ObterItemChave(refe.refNFe, 4, 2),
                cnpj = ObterItemChave(refe.refNFe, 6, 14),
                mod = ObterItemChave(refe.refNFe, 20, 2),
                serie = ObterItemChave(refe.refNFe, 22, 3),
                nNF = ObterItemChave(refe.refNFe, 25, 9),
                tpEmis = ObterItemChave(refe.refNFe, 34, 1)
            };


            // Process records are tried first; their DocEntry is then loaded as an invoice.
            var documentos = ObterDocumentos(chaveAcesso.chave);
           
            if (documentos.Any())
            {
                var docTt = new Document(entidade.CompanyDb, eDocumentObjectType.oInvoices);
                if (docTt.GetByKey(documentos.First().DocEntry))
                {
                    docTt.FillLines(true);
                    // DocEntry and DocType of chaveAcesso are not filled anywhere in this method,
                    // so the reference entry is built from their initial values.
                    CarregarRefereciaDevolucao(doc, chaveAcesso);
                    return docTt;
                }
            }

            // Fallback when no Process record exists or its entry cannot be loaded: a direct
            // lookup in the invoice table.
            var documentoBase = ObterDocumentoBaseSAP(chaveAcesso, entidade);
                
            if (documentoBase == null) return null;
            CarregarRefereciaDevolucao(doc, chaveAcesso);

            return documentoBase;
        }

        /// <summary>
        /// Writes a single entry with LineNum 1. An entry with DocEntry above zero is typed rtEntry
        /// with RefDocNum 0; otherwise it is manual and RefDocNum comes from nNF.
        /// </summary>
        private void CarregarRefereciaDevolucao(Document doc, ChaveDeAcessoNfe chaveDeAcesso)
        {
            var linha = 1;
            doc.DocumentRefenceList.Add(new DocumentReferenceInformation
            {
                RefDocEntr = chaveDeAcesso.DocEntry,
                RefType = chaveDeAcesso.DocEntry > 0 ? eRefType.rtEntry : eRefType.rtManually,
                RefObjType = (eDocumentObjectType)chaveDeAcesso.DocType.To<int>(),
                LineNum = linha,
                AccessKey = chaveDeAcesso.chave,
                IssuerCNPJ = chaveDeAcesso.cnpj,
                IssuerCode = chaveDeAcesso.cUF,
                RefDocNum = chaveDeAcesso.DocEntry > 0 ? 0 : chaveDeAcesso.nNF.To<int>(),
            });
        }

        private void AtribuirDocumentoBase(Document doc, Document docbase, ReceiptSetting settingReceiv, DocReceived docReceived)
        {
            // Returns early when any line already has a base entry, so existing links are never
            // overwritten.
            if (docbase == null || doc.Lines.Any(c => c.BaseEntry > 0))
                return;

            var line = docbase.Lines.FirstOrDefault();
            var usage = line == null ? 0 : line.Usage;

            // The per-document flag wins whenever it is not null; for example, false there keeps
            // the order's usage even if the setting is true. Only a null flag falls back to the
            // setting.
            if (docReceived.NaoConsiderarUtilizacaoDoPedidoNaImportacao ?? settingReceiv.NaoConsiderarUtilizacaoDoPedido)
                usage = 0;

            foreach (var line1 in doc.Lines)
            {

                line1.BaseType = docbase.ObjType;
                line1.BaseEntry = docbase.DocEntry;
                if (usage > 0)
                    line1.Usage = usage;

                // A line matches only when item code, line total and quantity are all equal. The
                // first match wins, and unmatched lines still get BaseType and BaseEntry but no
                // BaseLine.
                var item = docbase.Lines.FirstOrDefault(c => c.ItemCode == line1.ItemCode && c.LineTotal == line1.LineTotal && c.Quantity == line1.Quantity);
                if (item != null)
                {
                    line1.BaseLine = item.LineNum;

                    if (settingReceiv.BaseWhsToDestination && !string.IsNullOrEmpty(item.WhsCode))
                        line1.WhsCode = item.WhsCode;
                }
            }
        }

        public void VincularPedidoVendaNaSaida(Entidade entidade,
            DocReceived docReceived, Document doc, ReceiptSetting settingReceiv)
        {

            if (string.IsNullOrEmpty(doc?.NumAtCard)) return;
            if (string.IsNullOrEmpty(doc.NumAtCard)) return;

            // Single quotes are doubled so NumAtCard stays inside the SQL literal; the scalar
            // takes the DocEntry of the first matching order.
            var query = "Select [DocEntry] from [" + entidade.CompanyDb + "]..[ORDR] where [NumAtCard] = '" + doc.NumAtCard.Replace("'", "''") + "'";
            query = query.ConvertSql();

            var entry = Connection.Instance.SqlExecuteScalar<int>(query);

            if (entry.IsZeroOrNull()) return;

            var objeto = (int)eDocumentObjectType.oOrders;

            var docBase = B1Helper.GetDocument(entry, (eDocumentObjectType)objeto, entidade.CompanyDb);

            if (docBase == null) return;

            docBase.FillLines(true);
            // Installments are loaded, but AtribuirDocumentoBase reads only the lines.
            docBase.FillInstallments();

            AtribuirDocumentoBase(doc, docBase, settingReceiv, docReceived);
        }

        /// <summary>
        /// The steps must run in this order: parse keys, match Process records, search the database
        /// for keys still unmatched, then write the references.
        /// </summary>
        public void CarregarReferencia(Document doc, Entidade entidade, IXmlReference[] nFref, CompanySource company)
        {
            CHAVE_ACESSO = entidade.ConsiderarChaveAcessoTripleOne ? "U_chaveacesso" : "U_ChaveAcesso";
            var chaveAcesso = new List<ChaveDeAcessoNfe>();
            var chaveDePesquisa = new List<string>();
            var chaveDePesquisaSap = new List<string>();
            CarregarChaveDeAcesso(chaveAcesso, chaveDePesquisa, nFref);
            CarregarDocProcess(chaveDePesquisa, chaveDePesquisaSap, chaveAcesso);
            CarregarDocSap(company, chaveDePesquisaSap, chaveAcesso);
            CarregarReferencia(doc, chaveAcesso);
        }

        private void CarregarReferencia(Document doc, List<ChaveDeAcessoNfe> chaveAcesso)
        {
            var linha = 1;
            foreach (var chave in chaveAcesso)
            {
                // Entries with an empty key are skipped, and linha grows only for added entries,
                // so LineNum stays contiguous from 1.
                if(string.IsNullOrEmpty(chave.chave))
                    continue;

                doc.DocumentRefenceList.Add(new DocumentReferenceInformation
                {
                    RefDocEntr = chave.DocEntry,
                    RefType = chave.DocEntry > 0 ? eRefType.rtEntry : eRefType.rtManually,
                    RefObjType = (eDocumentObjectType)chave.DocType.To<int>(),
                    LineNum = linha,
                    AccessKey = chave.chave,
                    IssuerCNPJ = chave.cnpj,
                    IssuerCode = chave.cUF,
                    RefDocNum = chave.DocEntry > 0 ? 0 : chave.nNF.To<int>(),
                });
                linha++;
            }
        }

        private void CarregarDocSap(CompanySource company, List<string> chaveDePesquisaSap, List<ChaveDeAcessoNfe> chaveAcesso)
        {

            if (!chaveDePesquisaSap.Any()) return;

            // One SELECT is built per DocObjType row and joined with UNION ALL. For suffixes INV
            // and RIN it reads [db]..[OINV] and [db]..[ORIN] with the same IN list.
            var docQueryType = DBInvOne.GetAll<DocObjType>();

            var query = string.Empty;
            var firstRow = true;
            var chaveDePesquisa = ObterChaveDePesquisa(chaveDePesquisaSap);

            foreach (var doc in docQueryType)
            {
                query += firstRow ? GetDocQuery(company.CompanyDb, doc, chaveDePesquisa) : "UNION ALL " + GetDocQuery(company.CompanyDb, doc, chaveDePesquisa);
                firstRow = false;
            }

            query = "SELECT * FROM (" + query + ") T0";

            query = query.ConvertSql();

            var select = Connection.Instance.SqlServerQuery(query);

            if (select.Rows.Count <= 0)
                return;

            var pedidos = select.AsEnumerable()
                .Select(item => new ChaveDeAcessoNfe
                {
                    DocEntry = item.Field<int>("DocEntry"),
                    DocNum = item.Field<int>("DocNum"),
                    DocType = item.Field<string>("ObjType"),
                    chave = item.IsNull(CHAVE_ACESSO) ? string.Empty : item.Field<string>(CHAVE_ACESSO)
                }).ToList();

            foreach (var chave in chaveAcesso)
            {
                // A key present in several tables takes the first row returned. Keys with no row
                // keep whatever CarregarDocProcess set.
                var pedido = pedidos.Where(c => c.chave == chave.chave).FirstOrDefault();
                if (pedido != null)
                {
                    chave.DocEntry = pedido.DocEntry;
                    chave.DocNum = pedido.DocNum;
                    chave.DocType = pedido.DocType.To<string>();
                }
            }
        }

        private void CarregarDocProcess(List<string> chaveDePesquisa, List<string> chaveDePesquisaSap, List<ChaveDeAcessoNfe> chaveAcesso)
        {
            // When no Process record matches, every key goes to the database search; otherwise
            // only the unmatched ones are added. DocNum is not filled on this path.
            var docs = ObterDocumentos(chaveDePesquisa.ToArray());

            if (!docs.Any())
            {
                chaveDePesquisaSap.AddRange(chaveAcesso.Select(c => c.chave));
                return;
            }

            foreach (var chave in chaveAcesso)
            {
                var docProccess = docs.Where(c => c.KeyNfe == chave.chave).FirstOrDefault();
                if(docProccess != null)
                {
                    chave.DocEntry = docProccess.DocEntry;
                    chave.DocType = docProccess.DocType.To<string>();
                }
                else
                {
                    chaveDePesquisaSap.Add(chave.chave);
                }
            }
        }

        private void CarregarChaveDeAcesso(List<ChaveDeAcessoNfe> chaveAcesso, List<string> chaveDePesquisa, IXmlReference[] nFref)
        {
            // Adds one entry per reference, in array order. A null or empty refNFe gives empty
            // parts instead of throwing.
            foreach (var refe in nFref)
            {
                chaveDePesquisa.Add(refe.refNFe);
                chaveAcesso.Add(new ChaveDeAcessoNfe
                {
                    chave = refe.refNFe,
                    cUF = ObterItemChave(refe.refNFe, 0, 2),
                    ano = ObterItemChave(refe.refNFe, 2, 2),
                    mes = ObterItemChave(refe.refNFe, 4, 2),
                    cnpj = ObterItemChave(refe.refNFe, 6, 14),
                    mod = ObterItemChave(refe.refNFe,20, 2),
                    serie = ObterItemChave(refe.refNFe, 22, 3),
                    nNF = ObterItemChave(refe.refNFe, 25, 9),
                    tpEmis = ObterItemChave(refe.refNFe, 34, 1)
                });
            }
        }

        /// <summary>
        /// Builds a quoted, comma-separated list with single quotes doubled. For example, A and B'C
        /// become 'A','B''C'. A null key becomes ''. The upper-bound test always holds inside the
        /// loop, so every key but the first gets a leading comma.
        /// </summary>
        private string ObterChaveDePesquisa(List<string> chaveDePesquisaSap)
        {
            var contadorDeLinha = 0;
            var chaveDePesquisa = string.Empty;
            foreach (var chave in chaveDePesquisaSap)
            {
                var chaveSegura = chave?.Replace("'", "''");
                if (contadorDeLinha > 0 && contadorDeLinha < chaveDePesquisaSap.Count())
                {
                    chaveDePesquisa = chaveDePesquisa + ",'" + chaveSegura + "'";
                }
                else
                    chaveDePesquisa = chaveDePesquisa + "'" + chaveSegura + "'";
                contadorDeLinha++;
            }
            return chaveDePesquisa;
        }

        private string GetDocQuery(string companyDb, DocObjType objTpe, string chaveDePesquisaSap)
        {
            // The table name is "O" plus the type's suffix, and the IN list is pasted as built by
            // ObterChaveDePesquisa.
            var query = "SELECT [DocEntry], [DocNum], [ObjType], [" + CHAVE_ACESSO + "] FROM [" + companyDb + "]..[O" + objTpe.TblSuffix + "] ";
            query += "WHERE [" + CHAVE_ACESSO + "] IN (" + chaveDePesquisaSap + ") ";

            return query;
        }

        /// <summary>
        /// Returns the Process records whose KeyNfe is in the given keys; params lets callers pass
        /// one key or an array.
        /// </summary>
        public List<Process> ObterDocumentos(params string[] chave)
        {
            var receiv = DBInvOne.CreateObject<Process>();
            var query = new TableQuery(receiv);

            query.Where.Add(new QueryParam(receiv.Collumns[Process.FieldsName.KeyNfe], eCondition.In, chave));
            return receiv.FillCollection<Process>(query).ToList();
        }

        /// <summary>
        /// The third argument is a length, not an end index: (6, 14) returns characters 6 through
        /// 19.
        /// </summary>
        private string ObterItemChave(string chaveNfe, int inicio, int fim)
        {
            return !string.IsNullOrEmpty(chaveNfe) ? chaveNfe.Substring(inicio, fim).To<string>() : string.Empty;
        }

        private Document ObterDocumentoBaseSAP(ChaveDeAcessoNfe chaveDePesquisa, Entidade entidade)
        {
            // Searches only the invoice table and takes the first DocEntry returned; zero or null
            // means no base.
            var query = "Select [DocEntry] from [" + entidade.CompanyDb + "]..[OINV] where [" + CHAVE_ACESSO + "] = '" + chaveDePesquisa.chave?.Replace("'", "''") + "'";
            query = query.ConvertSql();

            var entry = Connection.Instance.SqlExecuteScalar<int>(query);

            if (entry.IsZeroOrNull()) return null;

            var docTt = B1Helper.GetDocument(entry, eDocumentObjectType.oInvoices, entidade.CompanyDb);
            docTt.FillLines(true);

            return docTt;
        }
    }
}
