/*
 * Reads and writes the records tied to one document, keyed by company id, object type and
 * DocEntry. Each Save method first fetches the current row through its Get counterpart. It then
 * returns, removes, adds or updates that row, depending on whether the input is empty and whether
 * a row already exists. Process changes go through Process.Update, ProcessService.UpdateStatus, or
 * a raw SQL update on the document header table. Entity lists are either filtered to enabled
 * business places, when the company has multiple branches, or returned unfiltered.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using InvoiceOne.DI.Events;
using InvoiceOne.DI.Settings;
using Nampula.DI.B1.Documents;
using Nampula.DI.B1.Helpers;
using TaxOne.DI.Entidades;
using TaxOne.Tipos;
using TaxOne.Tipos.Log;
using Nampula.DI.SqlDialects;
using Nampula.DI;
using Nampula.DI.Extentiosn;
using TaxOne.DI;

namespace InvoiceOne.DI.Processes
{
    public class DocumentFormService
    {
        private readonly ILog _log = LogFactory.GetLog<DocumentFormService>();

        /// <summary>
        /// Filters on all three keys and returns the first match, or null when there is none; any
        /// rows after the first are ignored.
        /// </summary>
        public DocTaxComp GetDocTaxComp(int docEntry, SettingCompany company, eDocumentObjectType docType)
        {
            return DBInvOne.GetAll<DocTaxComp>(new KeyValuePair<string, object>(DocTaxComp.FieldsName.CompanyId, company.CompanyId),
                new KeyValuePair<string, object>(DocTaxComp.FieldsName.ObjType, docType),
                new KeyValuePair<string, object>(DocTaxComp.FieldsName.DocEntry, docEntry)).FirstOrDefault();
        }

        /// <summary>
        /// Does nothing when the document has no process, when docStatus is 0, or when the process
        /// already has that status. For example, a process at status 3 with docStatus 3 returns
        /// without an update. Otherwise the int is cast to ProcessStatusEnum and sent with a fixed
        /// manual-change message.
        /// </summary>
        public void SaveDocStatus(int docEntry, SettingCompany company, eDocumentObjectType docType, int docStatus)
        {
            var process = GetProcess(docEntry, company, docType);
            if (process == null || docStatus == 0 || process.StatusId == docStatus)
            {
                return;
            }

            var processService = new ProcessService();
            processService.UpdateStatus(process.BatchId, (ProcessStatusEnum)docStatus, "Alteração de Status Manual", true);
        }


        /// <summary>
        /// A docEntryRef of 0 means no reference: an existing row is removed and no new row is
        /// created. Any nonzero docEntryRef adds a row with both reference values or overwrites
        /// them on the existing row. Only docEntryRef decides the branch; docObjRef is stored as
        /// given.
        /// </summary>
        public void SaveDocTax(int pDocEntry, SettingCompany company, eDocumentObjectType docType, int docObjRef, int docEntryRef)
        {
            var docTaxInv = GetDocTaxComp(pDocEntry, company, docType);

            if (docEntryRef == 0 && docTaxInv == null)
            {
                return;
            }

            if (docEntryRef == 0 && docTaxInv != null)
            {
                docTaxInv.Remove();
                return;
            }

            if (docTaxInv == null)
            {
                docTaxInv = DBInvOne.CreateObject<DocTaxComp>();
                docTaxInv.CompanyId = company.CompanyId;
                docTaxInv.DocEntry = pDocEntry;
                docTaxInv.ObjType = Convert.ToInt32(docType);
                docTaxInv.DocEntryRef = docEntryRef;
                docTaxInv.DocObjRef = docObjRef;
                docTaxInv.Add();
                return;
            }

            docTaxInv.DocEntryRef = docEntryRef;
            docTaxInv.DocObjRef = docObjRef;
            docTaxInv.Update();
        }

        public void SaveDestinoOperacao(Process process, int destinoOperacao, SettingCompany company)
        {
            if (process == null)
            {
                return;
            }

            // Rereads the process by BatchId, so the comparison and the update use the stored
            // values rather than the caller's instance. The header table is touched only when
            // DestinoOperacao actually changes.
            var processBd = DBInvOne.GetByKey<Process>(process.BatchId);

            if (processBd.DestinoOperacao == destinoOperacao)
            {
                return;
            }

            processBd.DestinoOperacao = destinoOperacao;
            processBd.Update();

            AtualizarCampoDeUsuario(processBd, company);
        }

        /// <summary>
        /// Builds the header table name from the dialect generator as "O" plus the suffix for the
        /// process's DocType, then sets U_TX_DestOp on the row with the matching DocEntry. Both
        /// values are written into the SQL text as quoted literals.
        /// </summary>
        private void AtualizarCampoDeUsuario(Process process, SettingCompany company)
        {
            try
            {
                var generator = SqlDialectFactory.Generator;
                var tabela = DocumentObjectType.GetTableNameSufix((eDocumentObjectType)process.DocType);
                var tableName = generator.MakeFullTableName(company.CompanyDb, $"O{tabela}");

                var sql = $"Update {tableName} " +
                          $"Set {generator.SetQuote("U_TX_DestOp")} = '{process.DestinoOperacao}' " +
                          $"Where {generator.SetQuote("DocEntry")} = '{process.DocEntry}' ";

                Connection.Instance.SqlServerExecute(sql);
            }
            catch (Exception e)
            {
                _log.Error($"Erro ao atualizar o campo de usuário [U_TX_DestOp], verifique se o campo de usuário existe.\n {e.Message}", e);
            }
        }

        /// <summary>
        /// Returns without change when DocEntry is 0 or the process is null. Otherwise it
        /// overwrites the delivery address and pickup entity id on the passed process and saves it.
        /// </summary>
        public void CreateOrUpdateProcess(int pDocEntry, SettingCompany company, eDocumentObjectType docType, Process process, string keyNfeField, string enderecoEntregaField, int entidadeRetiradaId)
        {
            if (pDocEntry == 0 || process == null)
            {
                return;
            }

            process.DeliveryAddres = enderecoEntregaField;
            process.EntidadeRetiradaId = entidadeRetiradaId;
            process.Update();
        }

        /// <summary>
        /// Adds one history row for the process's BatchId in the company's environment, with a
        /// fixed message about a manually added key.
        /// </summary>
        private void AddProcessHist(Process process, SettingCompany company)
        {
            var processHist = DBInvOne.CreateObject<ProcessHist>();
            processHist.EnviromentId = company.EnviromentId;
            processHist.BatchId = process.BatchId;
            processHist.Hist = "Chave adicionada manualmente na tela de documento de marketing do SAP";
            processHist.Add();
        }

        /// <summary>
        /// Filters Exporter rows using DocTaxComp's field-name constants for company, object type
        /// and DocEntry, and returns the first match or null.
        /// </summary>
        public Exporter GetExporter(int pDocEntry, SettingCompany company, eDocumentObjectType docType)
        {
            return DBInvOne.GetAll<Exporter>(new KeyValuePair<string, object>(DocTaxComp.FieldsName.CompanyId, company.CompanyId),
                new KeyValuePair<string, object>(DocTaxComp.FieldsName.ObjType, docType),
                new KeyValuePair<string, object>(DocTaxComp.FieldsName.DocEntry, pDocEntry)).FirstOrDefault();
        }

        /// <summary>
        /// A blank place and a blank placeState (null, empty or whitespace) together mean clear: an
        /// existing row is removed, or nothing happens if there is none. If either one has text,
        /// the row is created or overwritten with all three values. For example, a blank place with
        /// placeState "SP" keeps the row. A custOffice value alone never keeps a row.
        /// </summary>
        public void SaveExporter(int pDocEntry, SettingCompany company, eDocumentObjectType docType, string place, string placeState, string custOffice)
        {
            var exporter = GetExporter(pDocEntry, company, docType);

            if (string.IsNullOrWhiteSpace(place) && string.IsNullOrWhiteSpace(placeState) && exporter == null)
                return;

            if (string.IsNullOrWhiteSpace(place) && string.IsNullOrWhiteSpace(placeState) && exporter != null)
            {
                exporter.Remove();
                return;
            }

            if (exporter == null)
            {
                exporter = DBInvOne.CreateObject<Exporter>();
                exporter.CompanyId = company.CompanyId;
                exporter.DocEntry = pDocEntry;
                exporter.ObjType = Convert.ToInt32(docType);
                exporter.Place = place;
                exporter.PlaceState = placeState;
                exporter.CustOffice = custOffice;
                exporter.Add();
                return;
            }

            exporter.Place = place;
            exporter.PlaceState = placeState;
            exporter.CustOffice = custOffice;
            exporter.Update();
        }

        /// <summary>
        /// DocType is matched on the absolute value of docType's int, so a negative enum value
        /// finds the process stored under the positive number.
        /// </summary>
        public Process GetProcess(int pDocEntry, SettingCompany company, eDocumentObjectType docType)
        {
            return DBInvOne.GetAllWithoutNoLock<Process>(new KeyValuePair<string, object>(Process.FieldsName.CompanyId, company.CompanyId),
                new KeyValuePair<string, object>(Process.FieldsName.DocEntry, pDocEntry), new KeyValuePair<string, object>(Process.FieldsName.DocType, Math.Abs(Convert.ToInt32(docType)))).FirstOrDefault();
        }

        /// <summary>
        /// Multi-branch companies get only entities linked to enabled business places. Other
        /// companies get every entity from the tax database.
        /// </summary>
        public List<Entidade> GetEntidades(string companyDb)
        {
            return EhMultiFilial(companyDb)?
                CarregarEntidades(companyDb): 
                DBTaxOne.GetAll<Entidade>().ToList();
        }

        /// <summary>
        /// Joins entities (T0) to the company's business places (T1) on BusinessPlaceId = BPLId and
        /// keeps rows whose Disabled value is "N".
        /// </summary>
        private List<Entidade> CarregarEntidades(string companyDb)
        {
            var entidade = DBTaxOne.CreateObject<Entidade>();
            var businessPlace = new BusinessPlace(companyDb);
            var queryEntidades = new TableQuery(entidade, true, "T0");
            var queryBusinessPlace = new TableQuery(businessPlace, false, "T1");

            // Disabled is added to the select list so the fill callback can read it from the
            // reader.
            queryEntidades.Fields.Add(new TableAdapterField(businessPlace.Collumns[BusinessPlace.FieldsName.Disabled]));
            queryEntidades.Joins.Add(new Join(queryBusinessPlace,
                  new WhereCollection(new QueryParam(entidade.Collumns[Entidade.FieldsName.BusinessPlaceId])
                  {
                      Value1Column = new QueryParam(businessPlace.Collumns[BusinessPlace.FieldsName.BPLId])
                  })));
            queryEntidades.Where.Add(new QueryParam(businessPlace.Collumns[BusinessPlace.FieldsName.Disabled], "N"));

            // For each row, the callback attaches the Disabled value to the entity as an extra
            // column.
            return entidade.FillCollection<Entidade>(queryEntidades, (reader, entidades) =>
            {
                var disabledField = new TableAdapterField(businessPlace.Collumns[BusinessPlace.FieldsName.Disabled])
                {
                    Value = reader.Field<string>(BusinessPlace.FieldsName.Disabled)
                };

                entidades.Collumns.Add(disabledField);

            }).ToList();
        }

        private bool EhMultiFilial(string companyDb)
        {
            // True only when the company database's administration settings have MltpBrnchs set to
            // Yes.
            return B1Helper.GetAdministration(companyDb).MltpBrnchs == Nampula.DI.B1.eYesNo.Yes;
        }
    }
}
