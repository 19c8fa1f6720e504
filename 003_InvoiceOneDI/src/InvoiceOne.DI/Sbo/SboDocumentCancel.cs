/*
 * Reverses SAP Business One marketing documents in one of two ways. One way asks the parent object
 * to create its own cancellation document. The other builds a return-type document whose lines
 * point back to each source line, copying batches, serials, expenses and withheld taxes. Cancel,
 * ViewXmlBomCancel and CancelarDfe each open a ConnTrans, register the company with
 * SboCompanyService, load the document through B1Helper and commit at the end. The ObjDev map
 * decides which document type reverses which, and DocWasCanceled uses SQL to check afterwards
 * whether such a reversal or a cancellation exists.
 */
namespace InvoiceOne.DI.Sbo
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using InvoiceOne.DI.Settings;
    using Nampula.DI;
    using Nampula.DI.B1;
    using Nampula.DI.B1.BatchNumbers;
    using Nampula.DI.B1.Documents;
    using Nampula.DI.B1.Helpers;
    using Nampula.DI.B1.Version;
    using SAPbobsCOM;
    using TaxOne.DI;
    using TaxOne.DI.Entidades;
    using TaxOne.DI.Sbo;
    using TaxOne.Tipos;
    using TaxOne.Tipos.Log;

    /// <summary>
    /// Keeps no instance state: every method works only on its arguments and on the shared
    /// SboCompanyService and Connection singletons.
    /// </summary>
    public class SboDocumentCancel
    {
        public static readonly ILog Log = LogFactory.GetLog<SboDocumentCancel>();

        /// <summary>
        /// Maps a source document type code to the type code of the document that reverses it, for
        /// example 13 to 14. Return-like types map to themselves (14 to 14, 16 to 16), so reversing
        /// a reversal builds one of the same type. Indexing with a type not listed here throws
        /// KeyNotFoundException in every caller.
        /// </summary>
        public static readonly Dictionary<int, int> ObjDev = new Dictionary<int, int>
        {
            { 13, 14 },
            { 15, 16 },
            { 16, 16 },
            { 18, 19 },
            { 19, 19 },
            { 20, 21 },
            { 14, 14 },
            { 21, 21 }
        };

        /// <summary>
        /// Returns the key of the last object added in the company, read through GetNewObjectKey
        /// after the commit.
        /// </summary>
        public int Cancel(SettingCompany pCompany, int pDocEntry, eDocumentObjectType pDocType, bool pIsChargeBack = false, bool cancelDfe = false)
        {
            using (var conn = new ConnTrans())
            {
                Log.InfoFormat("Cancelando o documento [{0}] Número [{1}] na Empresa [{2}] ", DocumentObjectType.GetName(pDocType), pDocEntry, pCompany.CompanyDb);

                // The company must be registered with SboCompanyService before the indexer below
                // can return it, so this registration has to stay first.
                var entidade = DBTaxOne.GetByKey<Entidade>(pCompany.CompanyId, "Empresa");
                SboCompanyService.Instance.AddCompany(entidade);

                var company = SboCompanyService.Instance[pCompany.CompanyDb];

                // The helper document is used to read fields and lines, and its GetByKey result
                // decides whether the document exists at all.
                var doc = B1Helper.GetDocument(pDocEntry, pDocType, pCompany.CompanyDb);

                if (!doc.GetByKey(pDocEntry))
                    throw new Exception("Não encontrado Documento [{0}], Número [{1}] na Empresa [{2}]".Fmt(DocumentObjectType.GetName(pDocType), pDocEntry, pCompany.CompanyDb));

                // Verifica se é para cancelar o doc atual, gerar um doc para cancelar (devolução) ou um estorno
                if ((!pIsChargeBack && ((SboVersion.WasCreatedInSap9(company.CompanyDB, pDocType, doc.DocEntry) && !pCompany.CancelDocumentByDevolution) || IsTypeOfDevolution(pDocType))) || cancelDfe)
                {
                    // SAP 9.0 NFE Precisa ser cancelado pelo Objeto Pai
                    var docParent = company.GetBusinessObject((BoObjectTypes)((int)pDocType)) as Documents;
                    // This branch runs unless pIsChargeBack is set, and then only when the
                    // document was created in SAP 9 and the company does not prefer devolution, or
                    // when the type is already a devolution type. cancelDfe forces this branch in
                    // every case. A fresh DI object is loaded because CreateCancellationDocument
                    // has to run on the parent object.
                    if (docParent.GetByKey(doc.DocEntry))
                    {
                        // A null result means SAP refused to build the cancellation, and the last
                        // DI error is reported.
                        Documents cancellation = docParent.CreateCancellationDocument();
                        if (cancellation == null)
                            throw new Exception("Erro na tentativa de cancelamento no SAP\n[{0}]-[{1}".Fmt(company.GetLastErrorCode(), company.GetLastErrorDescription()));

                        // Add returns a non-zero code on failure, and the last DI error code and
                        // description are then put into the exception.
                        if (cancellation.Add() != 0)
                            throw new Exception("Erro na tentativa de cancelamento no SAP\n[{0}]-[{1}".Fmt(company.GetLastErrorCode(), company.GetLastErrorDescription()));
                    }
                }
                else
                {
                    // upgrade lines info
                    doc.FillLines();
                    // Expenses, tax extension and installments are loaded here so that
                    // GetDocumentToCancel can copy the tax extension fields.
                    doc.FillExpenses();
                    doc.FillTaxExtension();
                    doc.FillInstallments();

                    // A closed document whose lines are all tax-only is reopened before it is
                    // reversed. TrueForAll returns true on an empty list, so a closed document
                    // with no lines is also reopened.
                    if (doc.DocStatus == eDocStatus.bost_Close)
                    {
                        // Se todas as linhas são somente imposto, o documento nesse caso deve ser reaberto para depois ser cancelado ou gerado o doc de estorno
                        if (doc.Lines.TrueForAll(c => c.TaxOnly == eYesNo.Yes))
                        {
                            ReopenDocument(company, pDocType, doc.DocEntry);
                        }
                    }


                    // Builds and adds the reversing document of the type that ObjDev gives for
                    // pDocType.
                    CancelDocument(pCompany, pDocType, doc, company, pIsChargeBack);

                    Log.InfoFormat("Documento foi cancelado");
                }

                // Commit runs only when no exception was thrown above. Otherwise leaving the using
                // block disposes the transaction without committing it.
                conn.Commit();

                return company.GetNewObjectKey().To<int>();
            }
        }

        /// <summary>
        /// Builds the same reversing document as CancelDocument but never calls Add, and returns
        /// its XML so it can be inspected. Unlike Cancel, it never reopens a document and never
        /// takes the parent-cancellation route.
        /// </summary>
        public string ViewXmlBomCancel(SettingCompany pCompany, int pDocEntry, eDocumentObjectType pDocType, bool pIsChargeBack = false, bool cancelDfe = false)
        {
            using (var conn = new ConnTrans())
            {
                Log.InfoFormat("Cancelando o documento [{0}] Número [{1}] na Empresa [{2}] ", DocumentObjectType.GetName(pDocType), pDocEntry, pCompany.CompanyDb);

                var entidade = DBTaxOne.GetByKey<Entidade>(pCompany.CompanyId, "Empresa");
                SboCompanyService.Instance.AddCompany(entidade);

                var company = SboCompanyService.Instance[pCompany.CompanyDb];

                var doc = B1Helper.GetDocument(pDocEntry, pDocType, pCompany.CompanyDb);

                if (!doc.GetByKey(pDocEntry))
                    throw new Exception("Não encontrado Documento [{0}], Número [{1}] na Empresa [{2}]".Fmt(DocumentObjectType.GetName(pDocType), pDocEntry, pCompany.CompanyDb));

                // upgrade lines info
                doc.FillLines();
                doc.FillExpenses();
                doc.FillTaxExtension();
                doc.FillInstallments();

                // Throws KeyNotFoundException when pDocType has no entry in ObjDev.
                var cancellation = GetDocumentToCancel(company, doc, (eDocumentObjectType)ObjDev[pDocType.To<int>()], pIsChargeBack);

                var seqCod = GetSeqCod(pCompany);

                // Only a non-zero sequence from settings replaces the one GetDocumentToCancel
                // chose.
                if (seqCod != 0)
                    cancellation.SequenceCode = seqCod;

                conn.Commit();

                return cancellation.GetAsXML();
            }
        }

        /// <summary>
        /// Always cancels through the parent object, whatever the SAP version or company settings.
        /// The caller passes the Entidade directly, so no settings lookup is needed.
        /// </summary>
        public int CancelarDfe(Entidade entidade, int pDocEntry, eDocumentObjectType pDocType)
        {
            using (var conn = new ConnTrans())
            {
                Log.InfoFormat("Cancelando o documento [{0}] Número [{1}] na Empresa [{2}] ", DocumentObjectType.GetName(pDocType), pDocEntry, entidade.CompanyDb);

                SboCompanyService.Instance.AddCompany(entidade);

                var company = SboCompanyService.Instance[entidade.CompanyDb];

                var doc = B1Helper.GetDocument(pDocEntry, pDocType, entidade.CompanyDb);

                if (!doc.GetByKey(pDocEntry))
                    throw new Exception("Não encontrado Documento [{0}], Número [{1}] na Empresa [{2}]".Fmt(DocumentObjectType.GetName(pDocType), pDocEntry, entidade.CompanyDb));

                var docParent = company.GetBusinessObject((BoObjectTypes)((int)pDocType)) as Documents;
                // When the key is not found, nothing is added and the method still commits and
                // returns GetNewObjectKey.
                if (docParent.GetByKey(doc.DocEntry))
                {
                    Documents cancellation = docParent.CreateCancellationDocument();
                    if (cancellation == null)
                        throw new Exception("Erro na tentativa de cancelamento no SAP\n[{0}]-[{1}".Fmt(company.GetLastErrorCode(), company.GetLastErrorDescription()));

                    if (cancellation.Add() != 0)
                        throw new Exception("Erro na tentativa de cancelamento no SAP\n[{0}]-[{1}".Fmt(company.GetLastErrorCode(), company.GetLastErrorDescription()));
                }

                conn.Commit();

                return company.GetNewObjectKey().To<int>();
            }
        }

        /// <summary>
        /// Returns 0 when the company does not generate charge-backs or when no matching row
        /// exists. Otherwise it returns the SeqCode of the first settings row for the company that
        /// is flagged SeqEstorno.
        /// </summary>
        private int GetSeqCod(SettingCompany pCompany)
        {
            if (!pCompany.NfeGenerateChargeBack)
            {
                return 0;
            }

            var list = new List<KeyValuePair<string, object>>
            {
                new KeyValuePair<string, object>(SettingCompanySeqCode.FieldsName.CompanyId, pCompany.CompanyId),
                new KeyValuePair<string, object>(SettingCompanySeqCode.FieldsName.SeqEstorno, true),
            };

            var seq = DBInvOne.GetAll<SettingCompanySeqCode>(list.ToArray()).FirstOrDefault();
            return seq?.SeqCode ?? 0;
        }

        /// <summary>
        /// Loads a fresh DI document and updates it with ReopenManuallyClosedOrCanceledDocument
        /// set. It throws if the document is missing or if Update returns a non-zero code.
        /// </summary>
        private void ReopenDocument(Company company, eDocumentObjectType docType, int docEntry)
        {
            var docParent = company.GetBusinessObject((BoObjectTypes)((int)docType)) as Documents;
            if (!docParent.GetByKey(docEntry))
            {
                throw new Exception("Não foi encontrado documento SAP [{0}] com tipo de objeto [{1}] na empresa [{2}]".Fmt(docEntry, docType.To<int>(), company.CompanyDB));
            }

            docParent.ReopenManuallyClosedOrCanceledDocument = BoYesNoEnum.tYES;
            if (docParent.Update() != 0)
            {
                throw new Exception("Erro na tentativa de reabrir o documento no SAP\n[{0}]-[{1}".Fmt(company.GetLastErrorCode(), company.GetLastErrorDescription()));
            }
        }

        /// <summary>
        /// GetDocumentToCancel already sets SequenceCode, to the source value for a charge-back or
        /// to 1 otherwise. The settings sequence overrides that only when it is non-zero.
        /// </summary>
        private void CancelDocument(SettingCompany pCompany, eDocumentObjectType pDocType, Document doc, Company company, bool pIsChargeBack = false)
        {
            var cancellation = GetDocumentToCancel(company, doc, (eDocumentObjectType)ObjDev[pDocType.To<int>()], pIsChargeBack);

            var seqCod = GetSeqCod(pCompany);

            if (seqCod != 0)
                cancellation.SequenceCode = seqCod;

            if (cancellation.Add() != 0)
                throw new Exception("Erro na tentativa de cancelamento no SAP\n[{0}]-[{1}".Fmt(company.GetLastErrorCode(), company.GetLastErrorDescription()));
        }

        /// <summary>
        /// Fills a new DI document of type pDocTo from pDoc without adding it. The caller decides
        /// whether to call Add or only read the XML.
        /// </summary>
        private Documents GetDocumentToCancel(Company sboCompany, Document pDoc, eDocumentObjectType pDocTo, bool pIsChargeBack = false)
        {
            var cancellation = sboCompany.GetBusinessObject((BoObjectTypes)((int)pDocTo)) as Documents;

            // A draft source needs DocObjectCode set so that the new document is created as the
            // target type.
            if (pDoc.ObjType == eDocumentObjectType.oDrafts)
                cancellation.DocObjectCode = (BoObjectTypes)((int)pDocTo);

            cancellation.CardCode = pDoc.CardCode;
            cancellation.CardName = pDoc.CardName;
            cancellation.PaymentMethod = pDoc.PeyMethod;
            cancellation.PaymentGroupCode = pDoc.GroupNum;
            cancellation.NumAtCard = pDoc.NumAtCard;
            // DocDate and TaxDate take the current time, while DocDueDate is copied from the
            // source.
            cancellation.DocDate = DateTime.Now;
            cancellation.DocDueDate = pDoc.DocDueDate;
            cancellation.TaxDate = DateTime.Now;
            cancellation.SalesPersonCode = pDoc.SlpCode;
            cancellation.TaxExtension.NFRef = pDoc.TaxExtension.NfRef;

            // A BPLId of 0 means no branch, so the branch is left unset.
            if (pDoc.BPLId != 0)
            {
                cancellation.BPL_IDAssignedToInvoice = pDoc.BPLId;
            }

            // A DI line collection already holds one empty row, so Add is called only before the
            // second and later rows. Two source lines therefore produce one Add call. The batch,
            // serial and expense loops below follow the same pattern.
            var addnew = true;

            foreach (var line in pDoc.Lines)
            {
                if (addnew)
                    addnew = false;
                else
                    cancellation.Lines.Add();

                // Base entry, line and type tie each new line to its source line.
                cancellation.Lines.BaseEntry = line.DocEntry;
                cancellation.Lines.BaseLine = line.LineNum;
                cancellation.Lines.BaseType = DocumentObjectType.ToInt32(line.ObjType);
                cancellation.Lines.ItemCode = line.ItemCode;
                cancellation.Lines.ItemDescription = line.Dscription;
                cancellation.Lines.Quantity = line.Quantity.To<double>();
                cancellation.Lines.AccountCode = line.AcctCode;
                // The invariant culture keeps the usage number free of local separators.
                cancellation.Lines.Usage = line.Usage.ToString(System.Globalization.CultureInfo.InvariantCulture);
                cancellation.Lines.TaxCode = line.TaxCode;
                cancellation.Lines.WarehouseCode = line.WhsCode;

                // The withheld-tax rows of this source line are read from the database, and the
                // line is marked WTLiable only when at least one row exists.
                var taxesRetidos = ObterImpostoRetido(line, sboCompany.CompanyDB);
                if (taxesRetidos.Any())
                {
                    cancellation.Lines.WTLiable = BoYesNoEnum.tYES;

                    foreach (var wTax in taxesRetidos)
                    {
                        cancellation.Lines.WithholdingTaxLines.WTCode = wTax.WTCode;
                        cancellation.Lines.WithholdingTaxLines.TaxableAmount = wTax.TaxbleAmnt.To<double>();
                        cancellation.Lines.WithholdingTaxLines.WTAmount = wTax.WTAmnt.To<double>();

                        cancellation.Lines.WithholdingTaxLines.Add();
                    }
                }

                var add = true;
                // Quotations take no batch numbers, so their batch list is replaced with an empty
                // one before the loop.
                if (pDoc.ObjType == eDocumentObjectType.oQuotations)
                {
                    line.BatchNumbes = new List<BatchNumber>();
                }

                foreach (var batchNumber in line.BatchNumbes)
                {
                    if (add)
                        add = false;
                    else
                        cancellation.Lines.BatchNumbers.Add();

                    // A batch with no expiry date (DateTime.MinValue) takes the database server
                    // date instead.
                    cancellation.Lines.BatchNumbers.ExpiryDate = batchNumber.ExpDate == DateTime.MinValue ? DataBaseAdapter.GetServerDate() : batchNumber.ExpDate;
                    cancellation.Lines.BatchNumbers.Quantity = batchNumber.Quantity.To<double>();
                    cancellation.Lines.BatchNumbers.BatchNumber = batchNumber.BatchNum;
                }

                add = true;
                foreach (var serial in line.SerialNumbers)
                {
                    if (add)
                        add = false;
                    else
                        cancellation.Lines.SerialNumbers.Add();

                    cancellation.Lines.SerialNumbers.SystemSerialNumber = serial.SystemSerialNumber;
                }

                add = true;
                foreach (var expense in GetLineExpenses(line))
                {
                    if (add)
                        add = false;
                    else
                        cancellation.Lines.Expenses.Add();

                    cancellation.Lines.Expenses.ExpenseCode = expense.ExpnsCode;
                    cancellation.Lines.Expenses.LineTotal = (double)expense.LineTotal;
                }
            }

            // Document-level expenses use the same first-row pattern on the header expense
            // collection.
            var addExpense = true;

            foreach (var expense in GetDocExpenses(pDoc))
            {
                if (addExpense)
                    addExpense = false;
                else
                    cancellation.Expenses.Add();

                cancellation.Expenses.TaxCode = expense.TaxCode;
                cancellation.Expenses.LineTotal = (double)expense.LineTotal;
                cancellation.Expenses.ExpenseCode = expense.ExpnsCode;
            }

            cancellation.Comments = pDoc.Comments;

            cancellation.TaxExtension.Incoterms = pDoc.TaxExtension.Incoterms;
            cancellation.TaxExtension.Vehicle = pDoc.TaxExtension.Vehicle;
            cancellation.TaxExtension.VehicleState = pDoc.TaxExtension.VidState;
            cancellation.TaxExtension.Carrier = pDoc.TaxExtension.Carrier;
            cancellation.TaxExtension.PackDescription = pDoc.TaxExtension.PackDesc;

            // A charge-back keeps the source sequence code. Any other case uses sequence 1.
            cancellation.SequenceCode = pIsChargeBack ? pDoc.SeqCode : 1;
            return cancellation;
        }

        /// <summary>
        /// Reads withheld-tax rows whose AbsEntry equals the line's DocEntry and whose Doc1LineNo
        /// equals its LineNum, in the table that DocumentWithholdingTax picks for the line's object
        /// type.
        /// </summary>
        private List<DocumentWithholdingTax> ObterImpostoRetido(Line line, string companyDb)
        {
            var table = new DocumentWithholdingTax(companyDb, line.ObjType);
            var query = new TableQuery(table);
            query.Where.Add(new QueryParam(table.Collumns[DocumentWithholdingTax.FieldsName.AbsEntry], line.DocEntry));
            query.Where.Add(new QueryParam(table.Collumns[DocumentWithholdingTax.FieldsName.Doc1LineNo], line.LineNum));
            return table.FillCollection<DocumentWithholdingTax>(query);
        }

        /// <summary>
        /// The table name is the type's table suffix followed by "3", so a suffix X reads table X3,
        /// filtered only by DocEntry.
        /// </summary>
        private List<DocumentAdditionalExpenses> GetDocExpenses(Document pDoc)
        {
            var table = new DocumentAdditionalExpenses
            {
                DBName = pDoc.DBName,
                TableName = "{0}3".Fmt(DocumentObjectType.GetTableNameSufix(pDoc.ObjType))
            };

            var query = new TableQuery(table);

            query.Where.Add(new QueryParam(table.Collumns[DocumentAdditionalExpenses.FieldsName.DocEntry], pDoc.DocEntry));

            return table.FillCollection<DocumentAdditionalExpenses>(query);
        }

        /// <summary>
        /// Reads the expense rows of one line, matched on both DocEntry and LineNum.
        /// </summary>
        private IEnumerable<LineFreightRow> GetLineExpenses(Line line)
        {
            var table = new LineFreightRow(line.DBName, line.ObjType);

            var query = new TableQuery(table);
            query.Where.Add(new QueryParam(table.Collumns[LineFreightRow.FieldsName.DocEntry], line.DocEntry));
            query.Where.Add(new QueryParam(table.Collumns[LineFreightRow.FieldsName.LineNum], line.LineNum));

            return table.FillCollection<LineFreightRow>(query);
        }

        /// <summary>
        /// Verificar se o documento foi cancelado no sap quando o evento foi cancelado
        /// </summary>
        internal bool DocWasCanceled(int docEntry, eDocumentObjectType documentObjectType, string companyDb)
        {
            // Throws KeyNotFoundException for a type that has no entry in ObjDev.
            var docType = documentObjectType.To<int>();
            var tipoEstorno = (eDocumentObjectType)ObjDev[docType];

            // The company name is placed inside quoted identifiers, so the quote character is
            // doubled: the double quote on HANA, the closing bracket on SQL Server. A null name
            // becomes empty.
            var dbName = Connection.Instance.IsHana
                ? (companyDb ?? string.Empty).Replace("\"", "\"\"")
                : (companyDb ?? string.Empty).Replace("]", "]]");

            // Looks in the header table O plus suffix and the line table suffix plus 1 of the
            // reversal type. It finds lines whose BaseType and BaseEntry point to this document,
            // on headers with SeqCode 1 or null. Max of BaseEntry, or 0 when nothing matches,
            // gives a positive value only if such a reversal exists.
            var retDv = Connection.Instance.SqlExecuteScalar<int>(
                string.Format(Connection.Instance.IsHana ?
                @"Select IfNull(Max(DV1.""BaseEntry""),0) From ""{0}"".""O{1}"" DV  Join ""{0}"".""{1}1"" DV1 ON DV1.""ObjType""=DV.""ObjType"" and DV1.""DocEntry""=DV.""DocEntry""  Where (DV.""SeqCode""=1 or DV.""SeqCode"" is NULL)    and DV1.""BaseType"" ={2}    and DV1.""BaseEntry""={3} " : @"
                Select
	                IsNull(Max(DV1.BaseEntry),0)
                 From	[{0}]..O{1} DV 
                    Join [{0}]..{1}1 DV1 ON DV1.ObjType=DV.ObjType and DV1.DocEntry=DV.DocEntry
                Where (DV.SeqCode=1 or DV.SeqCode is NULL)
                  and DV1.BaseType ={2}
                  and DV1.BaseEntry={3} ",
                dbName,
                DocumentObjectType.GetTableNameSufix(tipoEstorno),
                docType,
                docEntry));

            // Any matching reversal counts as cancelled, so the second query is skipped.
            if (retDv > 0)
            {
                return true;
            }

            // Verifica se o documento foi cancelado
            var results = Connection.Instance.SqlExecuteScalar<int>(
                string.Format(Connection.Instance.IsHana ?
                @" Select Count(""DocEntry"") From ""{0}"".""O{1}"" Dv1 Where  Dv1.""DocEntry"" = {2} And IfNull(Dv1.""DocStatus"",'') = 'C' And Dv1.""CANCELED"" = 'Y'" : @" Select Count(DocEntry) From [{0}]..O{1} Dv1 Where 
		            Dv1.DocEntry = {2} And IsNull(Dv1.DocStatus,'') = 'C' And Dv1.CANCELED = 'Y'",
                dbName,
                DocumentObjectType.GetTableNameSufix(documentObjectType),
                docEntry));

            // Counts headers of the original type with this DocEntry, DocStatus 'C' and CANCELED
            // 'Y'. Any count above 0 means the document itself was cancelled.
            return results > 0;
        }

        /// <summary>
        /// Checks the codes against the ObjDev values (14, 16, 19 and 21). A type counts as a
        /// devolution when some other type is reversed into it, whether or not it appears as a key.
        /// </summary>
        public bool IsTypeOfDevolution(eDocumentObjectType docTypeEnum)
        {
            return ObjDev.Values.Any(c => c == docTypeEnum.To<int>());
        }
    }
}
