/*
 * Copies an in-memory Document model into an SAP Business One DI API Documents object, adds it to
 * the company database and returns the new document's key. AddSboDoc connects for the given
 * company id, loads the matching Entidade and gets a document or draft object for the model's
 * object type. It then hands that object to FillDoc, which sets header, tax-extension and bill-to
 * address fields and calls PreencherLinha once per line for links, cost centers, quantities,
 * prices, tax codes, batches, serials, expenses and withholding taxes. User fields are set through
 * IncluirCampoDeUsuário before Add, and the COM document is released in a finally block whatever
 * the outcome.
 */
using Nampula.DI;
using Nampula.DI.B1.BatchNumbers;
using Nampula.DI.B1.Documents;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.InteropServices;
using TaxOne.DI;
using TaxOne.DI.Entidades;
using TaxOne.DI.Impostos;
using TaxOne.DI.Sbo;
using TaxOne.Tipos;
using TaxOne.Tipos.Log;
using SAPbobsCOM;
using InvoiceOne.DI.Transferencia.Modelo;
using InvoiceOne.DI.Exceptions;
using InvoiceOne.DI.Processes;


namespace InvoiceOne.DI.Transferencia
{
    /// <summary>
    /// Holds no instance state, so one instance can serve several calls; each AddSboDoc call builds
    /// and releases its own DI document object.
    /// </summary>
    public class InfraSbo
    {
        /// <summary>
        /// One logger shared by all instances, used by AddSboDoc for its progress messages.
        /// </summary>
        private static readonly ILog Log = LogFactory.GetLog<InfraSbo>();
        /// <summary>
        /// Builds and adds one document for companyId and returns the key from GetNewObjectKey
        /// converted to int; filial and transferenciaDoc are read inside the try, so a null for
        /// either throws there and the document is still released.
        /// </summary>
        public int AddSboDoc(Document document, int companyId, bool isDraft, TransferenciaDocFilial filial, TransferenciaDoc transferenciaDoc)
        {
            var sboCompany = companyId.Connect();

            var entity = DBTaxOne.GetByKey<Entidade>(companyId);

            Documents sboDoc = null;
            try
            {
                // The object type enum is converted to its int code and passed with isDraft to
                // GetSboDoc, which picks the DI object that will be filled.
                sboDoc = sboCompany.GetSboDoc(document.ObjType.To<int>(), isDraft);

                // FillDoc runs before the user fields are set, and all of it happens before Add,
                // because Add sends whatever state the object holds at that moment.
                FillDoc(sboDoc, document, entity);
                Log.Debug(sboCompany.CompanyDB);
                Log.InfoFormat("Tentando incluir documento no SAP [{0}] Chave de NFE [{1}]", sboCompany.CompanyDB);

                // ConfOrder is stored as the text "Sim" or "Não", not as a boolean.
                var conferencia = filial.Confere ? "Sim" : "Não";
                IncluirCampoDeUsuário(sboDoc.UserFields, "ConfOrder", conferencia);

                // The goods type is written only when it is not Vazio, converted to string by
                // To<string>.
                if (transferenciaDoc.TipoMercadoria != eTipoMercadoria.Vazio)
                {
                    IncluirCampoDeUsuário(sboDoc.UserFields, "tipoproduto", transferenciaDoc.TipoMercadoria.To<string>());
                }

                if (!string.IsNullOrEmpty(filial.NomeFantasia))
                {
                    IncluirCampoDeUsuário(sboDoc.UserFields, "nomefantasia", filial.NomeFantasia);
                }

                // A nonzero return from Add means failure; the code and message are then read from
                // the company through GetLastErrorCode and ThrowLastError.
                if (sboDoc.Add() != 0)
                {
                    int companyErrorCode = sboCompany.GetLastErrorCode();

                    // Error -2038 is raised as ExceptionSapDi carrying the code with the message
                    // "Lock de registro", so callers can tell it apart from the generic error
                    // thrown by ThrowLastError.
                    if (-2038 == companyErrorCode)
                    {
                        throw new ExceptionSapDi(companyErrorCode, "Lock de registro");
                    }

                    sboCompany.ThrowLastError("Erro ao tentar inserir o documento no SAP.");
                }

                // The new key is read right after a successful Add, before any other operation on
                // the same company connection.
                var docKey = sboCompany.GetNewObjectKey();
                Log.InfoFormat("Fim da Inserção do Documento no banco do SAP");
                return docKey.To<int>();

            }
            finally
            {
                // Runs on success and on any exception; only the document object is released here,
                // not the company connection.
                if (sboDoc != null)
                    Marshal.FinalReleaseComObject(sboDoc);
            }
        }
        /// <summary>
        /// Writes value to the user field named "U_" plus userField; a null value is skipped. A
        /// COMException is rethrown with a message asking to restart SAP, any other exception with
        /// a message to check that the field exists, and both keep the original as inner exception.
        /// </summary>
        private void IncluirCampoDeUsuário(UserFields userFields, string userField, object value)
        {
            try
            {
                if (value != null)
                {
                    userFields.Fields.Item($"U_{userField}").Value = value;
                }
            }
            catch (COMException ex)
            {
                throw new Exception($"Erro ao tentar atribuir o campo [{userField}] é possível que o campo tenha sido criado recentemente. Por favor, reinicie o SAP.", ex);
            }
            catch (Exception ex)
            {

                throw new Exception($"Erro ao tentar atribuir o campo [{userField}] verifique se o campo de usuário existe.", ex);
            }
        }
        /// <summary>
        /// Looks up the IPI and ICMS tax category ids once per document and passes them to
        /// PreencherLinha for every line.
        /// </summary>
        private static void FillDoc(Documents sboDoc, Document doc, Entidade entity)
        {
            var categoriesForIpi = NfTaxCategoryService.GetNotaFiscalCategoryId(TipoImpostoEnum.IPI, entity.ID);
            var categoriesForIcms = NfTaxCategoryService.GetNotaFiscalCategoryId(TipoImpostoEnum.ICMS, entity.ID);

            sboDoc.CardCode = doc.CardCode;
            sboDoc.CardName = doc.CardName;
            sboDoc.PaymentMethod = doc.PeyMethod;
            // Zero in GroupNum, SlpCode or BPLId counts as not set, so the DI defaults stay in
            // place.
            if (doc.GroupNum != 0)
                sboDoc.PaymentGroupCode = doc.GroupNum;

            sboDoc.DocDate = doc.DocDate;
            sboDoc.DocDueDate = doc.DocDueDate;
            sboDoc.TaxDate = doc.TaxDate;
            if (doc.SlpCode != 0)
                sboDoc.SalesPersonCode = doc.SlpCode;

            sboDoc.TaxExtension.NFRef = doc.TaxExtension.NfRef;

            if (doc.BPLId != 0)
                sboDoc.BPL_IDAssignedToInvoice = doc.BPLId;

            // Both an empty project and "0" mean no project; PreencherLinha applies the same rule
            // to each line.
            if (!string.IsNullOrEmpty(doc.Project) && doc.Project != "0")
                sboDoc.Project = doc.Project;

            // DI line collections start with one empty entry, so the first item fills it and each
            // later item calls Add first; three input lines give two Add calls.
            var first = true;

            foreach (var item in doc.Lines)
            {
                if (first)
                    first = false;
                else
                    sboDoc.Lines.Add();

                PreencherLinha(sboDoc, doc, entity, item, categoriesForIpi, categoriesForIcms);
            }

            first = true;
            // Same first-item pattern for down payments; each entry only carries its DocEntry.
            foreach (var item in doc.DownPaymentsToDraw)
            {
                if (first)
                    first = false;
                else
                    sboDoc.DownPaymentsToDraw.Add();

                sboDoc.DownPaymentsToDraw.DocEntry = item.DocEntry;
            }

            // Comments are checked with IsNullOrEmpty, so whitespace-only text passes and becomes
            // an empty string after Trim.
            if (!string.IsNullOrEmpty(doc.Comments))
                sboDoc.Comments = doc.Comments.Trim();

            if (!string.IsNullOrWhiteSpace(doc.Header))
                sboDoc.OpeningRemarks = doc.Header;

            if (!string.IsNullOrWhiteSpace(doc.Footer))
                sboDoc.ClosingRemarks = doc.Footer;


            // The sequence fields are copied without checks; Model goes through int and then an
            // invariant string, so a model converting to 55 becomes "55".
            sboDoc.SequenceCode = doc.SeqCode;
            sboDoc.SequenceSerial = doc.Serial;
            sboDoc.SeriesString = doc.SeriesStr;
            sboDoc.SubSeriesString = doc.SubStr;
            sboDoc.SequenceModel = doc.Model.To<int>().ToString(CultureInfo.InvariantCulture);

            if (!string.IsNullOrWhiteSpace(doc.TaxExtension.Brand))
                sboDoc.TaxExtension.Brand = doc.TaxExtension.Brand;

            if (!string.IsNullOrWhiteSpace(doc.TaxExtension.Carrier))
                sboDoc.TaxExtension.Carrier = doc.TaxExtension.Carrier;

            if (!string.IsNullOrWhiteSpace(doc.TaxExtension.Incoterms))
                sboDoc.TaxExtension.Incoterms = doc.TaxExtension.Incoterms;

            if (!string.IsNullOrWhiteSpace(doc.TaxExtension.Vehicle))
                sboDoc.TaxExtension.Vehicle = doc.TaxExtension.Vehicle;

            if (!string.IsNullOrWhiteSpace(doc.TaxExtension.VidState))
                sboDoc.TaxExtension.VehicleState = doc.TaxExtension.VidState;

            if (!string.IsNullOrWhiteSpace(doc.TaxExtension.Carrier))
                sboDoc.TaxExtension.Carrier = doc.TaxExtension.Carrier;

            if (!string.IsNullOrWhiteSpace(doc.TaxExtension.PackDesc))
                sboDoc.TaxExtension.PackDescription = doc.TaxExtension.PackDesc;

            if (!string.IsNullOrWhiteSpace(doc.TaxExtension.QoP))
                sboDoc.TaxExtension.PackQuantity = doc.TaxExtension.QoP.To<int>();

            if (doc.TaxExtension.NoSU != 0)
                sboDoc.TaxExtension.ShipUnitNo = doc.TaxExtension.NoSU;

            if (doc.TaxExtension.NetWeight != 0)
                sboDoc.TaxExtension.NetWeight = doc.TaxExtension.NetWeight.To<double>();

            if (doc.TaxExtension.GrsWeight != 0)
                sboDoc.TaxExtension.GrossWeight = doc.TaxExtension.GrsWeight.To<double>();

            // The bill-to address parts come from the model's TaxExtension but are written to the
            // DI document's AddressExtension.
            if (!string.IsNullOrWhiteSpace(doc.TaxExtension.AddrTypeB))
                sboDoc.AddressExtension.BillToAddressType = doc.TaxExtension.AddrTypeB;

            if (!string.IsNullOrWhiteSpace(doc.TaxExtension.BlockB))
                sboDoc.AddressExtension.BillToBlock = doc.TaxExtension.BlockB;

            if (!string.IsNullOrWhiteSpace(doc.TaxExtension.BuildingB))
                sboDoc.AddressExtension.BillToBuilding = doc.TaxExtension.BuildingB;

            if (!string.IsNullOrWhiteSpace(doc.TaxExtension.CityB))
                sboDoc.AddressExtension.BillToCity = doc.TaxExtension.CityB;

            if (!string.IsNullOrWhiteSpace(doc.TaxExtension.CountryB))
                sboDoc.AddressExtension.BillToCountry = doc.TaxExtension.CountryB;

            if (!string.IsNullOrWhiteSpace(doc.TaxExtension.CountyB))
                sboDoc.AddressExtension.BillToCounty = doc.TaxExtension.CountyB;

            if (!string.IsNullOrWhiteSpace(doc.TaxExtension.StateB))
                sboDoc.AddressExtension.BillToState = doc.TaxExtension.StateB;

            if (!string.IsNullOrWhiteSpace(doc.TaxExtension.StreetB))
                sboDoc.AddressExtension.BillToStreet = doc.TaxExtension.StreetB;

            if (!string.IsNullOrWhiteSpace(doc.TaxExtension.StreetNoB))
                sboDoc.AddressExtension.BillToStreetNo = doc.TaxExtension.StreetNoB;

            if (!string.IsNullOrWhiteSpace(doc.TaxExtension.ZipCodeB))
                sboDoc.AddressExtension.BillToZipCode = doc.TaxExtension.ZipCodeB;

            if (!string.IsNullOrWhiteSpace(doc.JrnlMemo))
                sboDoc.JournalMemo = doc.JrnlMemo.MaxLength(50);

            // MainUsage is written only when its invariant string is not blank and it converts to
            // a nonzero int.
            if (doc.TaxExtension.MainUsage.ToString(CultureInfo.InvariantCulture).Trim() != string.Empty && doc.TaxExtension.MainUsage.To<int>() != 0)
                sboDoc.TaxExtension.MainUsage = doc.TaxExtension.MainUsage.To<int>();
        }
        /// <summary>
        /// Writes into whichever line sboDoc.Lines is currently positioned on; FillDoc does that
        /// positioning before each call.
        /// </summary>
        private static void PreencherLinha(Documents sboDoc, Document doc, Entidade entity, Line line, List<int> categoriesForIpi, List<int> categoriesForIcms)
        {
            // Base document fields are set only when the line has a base type other than
            // dot_Empty.
            if (line.BaseType != eDocumentObjectType.dot_Empty)
            {
                sboDoc.Lines.BaseEntry = line.BaseEntry;
                sboDoc.Lines.BaseLine = line.BaseLine;
                sboDoc.Lines.BaseType = line.BaseType.To<int>();
            }

            if (!string.IsNullOrEmpty(doc.Project) && doc.Project != "0")
                sboDoc.Lines.ProjectCode = doc.Project;

            if (!string.IsNullOrWhiteSpace(line.OcrCode))
                sboDoc.Lines.CostingCode = line.OcrCode;

            if (!string.IsNullOrWhiteSpace(line.OcrCode2))
                sboDoc.Lines.CostingCode2 = line.OcrCode2;

            if (!string.IsNullOrWhiteSpace(line.OcrCode3))
                sboDoc.Lines.CostingCode3 = line.OcrCode3;

            if (!string.IsNullOrWhiteSpace(line.OcrCode4))
                sboDoc.Lines.CostingCode4 = line.OcrCode4;

            if (!string.IsNullOrWhiteSpace(line.OcrCode5))
                sboDoc.Lines.CostingCode5 = line.OcrCode5;

            sboDoc.Lines.ItemCode = line.ItemCode;
            sboDoc.Lines.ItemDescription = line.Dscription;
            sboDoc.Lines.Quantity = line.Quantity.To<double>();
            // The agreement number is forced to 0 on every line.
            sboDoc.Lines.AgreementNo = 0;

            // UoMEntry takes precedence; NumPerMsr is used only without one, so UomEntry 0 and
            // NumPerMsr 12 give UnitsOfMeasurment 12.
            if (line.UomEntry > 0)
                sboDoc.Lines.UoMEntry = line.UomEntry;

            if (line.UomEntry <= 0 && line.NumPerMsr > 0)
                sboDoc.Lines.UnitsOfMeasurment = line.NumPerMsr.To<double>();

            if (!string.IsNullOrWhiteSpace(line.AcctCode))
                sboDoc.Lines.AccountCode = line.AcctCode;

            // Usage is written as an invariant string and only when it is nonzero.
            if (line.Usage.ToString(CultureInfo.InvariantCulture).Trim() != string.Empty && line.Usage != 0)
                sboDoc.Lines.Usage = line.Usage.ToString(CultureInfo.InvariantCulture);

            if (!string.IsNullOrWhiteSpace(line.WhsCode))
                sboDoc.Lines.WarehouseCode = line.WhsCode;

            //Preço
            sboDoc.Lines.UnitPrice = line.PriceBefDi.To<double>();
            // UnitPrice comes from PriceBefDi and LineTotal from the model's own total, both
            // converted to double.
            sboDoc.Lines.LineTotal = line.LineTotal.To<double>();

            //Impostos
            if (!string.IsNullOrWhiteSpace(line.CSTCode))
                sboDoc.Lines.CSTCode = line.CSTCode;

            if (!string.IsNullOrWhiteSpace(line.CSTfCOFINS))
                sboDoc.Lines.CSTforCOFINS = line.CSTfCOFINS;

            if (!string.IsNullOrWhiteSpace(line.CSTfIPI))
                sboDoc.Lines.CSTforIPI = line.CSTfIPI;

            if (!string.IsNullOrWhiteSpace(line.CSTfPIS))
                sboDoc.Lines.CSTforPIS = line.CSTfPIS;

            var first = true;

            // For quotations the batch list is replaced with an empty one, so no batches are
            // written; for other types the list is used as it is.
            if (doc.ObjType == eDocumentObjectType.dot_Quotations)
                line.BatchNumbes = new List<BatchNumber>();

            foreach (var item in line.BatchNumbes)
            {
                if (first)
                    first = false;
                else sboDoc.Lines.BatchNumbers.Add();

                // A DateTime.MinValue expiry or production date is replaced by the server date
                // from DataBaseAdapter.GetServerDate.
                sboDoc.Lines.BatchNumbers.ExpiryDate = item.ExpDate == DateTime.MinValue ? DataBaseAdapter.GetServerDate() : item.ExpDate;
                sboDoc.Lines.BatchNumbers.ManufacturingDate = item.PrdDate == DateTime.MinValue ? DataBaseAdapter.GetServerDate() : item.PrdDate;
                sboDoc.Lines.BatchNumbers.Quantity = item.Quantity.To<double>();
                sboDoc.Lines.BatchNumbers.BatchNumber = item.BatchNum;

            }

            first = true;

            // A null serial list becomes empty, so the loop below is skipped; each serial only
            // sets SystemSerialNumber.
            if (line.SerialNumbers == null)
                line.SerialNumbers = new List<LineSerialNumber>();

            foreach (var item in line.SerialNumbers)
            {
                if (first)
                    first = false;
                else
                    sboDoc.Lines.SerialNumbers.Add();

                sboDoc.Lines.SerialNumbers.SystemSerialNumber = item.SystemSerialNumber;
            }

            // A new list is used so the tax-derived expenses added below do not end up in
            // line.AdditionalExpenses.
            var lines = new List<DocumentLinesAdditionalExpenses>();
            lines.AddRange(line.AdditionalExpenses);

            if (entity.DespesaAdicionalIPI > 0)
            {
                // Each tax amount with TaxSum above 0 whose staType is an IPI category becomes one
                // expense with that sum and the entity's IPI expense code; amounts of 10 and 0
                // give a single expense of 10.
                var addIPI = line.TaxAmounts.Where(v => v.TaxSum > 0 && categoriesForIpi.Contains(v.staType))
                    .Select(docTaxAmount => new DocumentLinesAdditionalExpenses() { BaseGroup = -1, LineTotal = docTaxAmount.TaxSum, ExpnsCode = entity.DespesaAdicionalIPI })
                    .ToList();

                lines.AddRange(addIPI);
            }

            // ICMS expenses need both the IsDespesaAdicionalICMS flag and a positive expense code.
            if (entity.IsDespesaAdicionalICMS && entity.DespesaAdicionalICMS > 0)
            {
                var addIcms = line.TaxAmounts.Where(c => c.TaxSum > 0 && categoriesForIcms.Contains(c.staType))
                    .Select(docTaxAmount => new DocumentLinesAdditionalExpenses() { BaseGroup = -1, LineTotal = docTaxAmount.TaxSum, ExpnsCode = entity.DespesaAdicionalICMS })
                    .ToList();

                lines.AddRange(addIcms);
            }

            var firstLine = true;

            // The limit applies to the combined list, so two own expenses plus two IPI expenses
            // throw before any expense is written to the line.
            if (lines.Count > 3)
            {
                throw new Exception("A DI API do SAP não permite mais de 3 Despesas Adicionais na linha do documento.");
            }

            foreach (var item in lines)
            {
                if (firstLine)
                    firstLine = false;
                else
                    sboDoc.Lines.Expenses.Add();

                sboDoc.Lines.Expenses.LineTotal = item.LineTotal.To<double>();
                sboDoc.Lines.Expenses.ExpenseCode = item.ExpnsCode;
            }

            // WTLiable is set only when the line has withholding taxes; unlike the other
            // collections, Add is called after each entry is filled.
            if (line.WithholdingTaxes.Any())
            {
                sboDoc.Lines.WTLiable = BoYesNoEnum.tYES;

                foreach (var taxBill in line.WithholdingTaxes)
                {
                    sboDoc.Lines.WithholdingTaxLines.WTCode = taxBill.WTCode;
                    sboDoc.Lines.WithholdingTaxLines.TaxableAmount = taxBill.TaxbleAmnt.To<double>();
                    sboDoc.Lines.WithholdingTaxLines.WTAmount = taxBill.WTAmnt.To<double>();
                    sboDoc.Lines.WithholdingTaxLines.Add();
                }
            }
        }
    }
}
