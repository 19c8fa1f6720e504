/*
 * Builds an SAP Business One document from a received fiscal XML and its receipt record, and
 * handles cancellation events for such records. GetDocForImport first rejects canceled, imported
 * or summary-only records, then fills header data, numbering and fiscal model, transport, lines,
 * taxes, withholdings and references, calling the private helpers below in a fixed order. Lines
 * must exist before usage, tax info, withholdings and main usage are filled, and general
 * references must load before return references so duplicate keys can be merged. The partial
 * class's instance fields _dataVencimento, _dataLancRecebimento and _despesadDoDocumento carry
 * dates and expenses alongside the document.
 */
using Nampula.DI;
using Nampula.DI.B1;
using Nampula.DI.B1.BusinessPartners;
using Nampula.DI.B1.Documents;
using Nampula.DI.B1.Helpers;
using Nampula.DI.B1.WithholdingTaxes;
using SAPbobsCOM;
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Transactions;
using InvoiceOne.DI.Companies;
using InvoiceOne.DI.Importers.Infra;
using InvoiceOne.DI.Importers.Xmls;
using InvoiceOne.DI.Processes;
using TaxOne.DI.Entidades;
using TaxOne.Tipos;
using TaxOne.Tipos.Log;

namespace InvoiceOne.DI.Importers
{
    public partial class ImportService
    {
        /// <summary>
        /// Obtem o documento de Entrada do SAP atrávez dos dados do xml
        /// </summary>
        public Document GetDocForImport(DocReceived docReceived, ReceiptSetting settingReceiv, CompanySource company, IXml xmlProc, bool verificarItensDodPedido = false)
        {
            LOG.DebugFormat($"Inicio de Preparação do Doc {docReceived.Id} - {docReceived.KeyNfe}");

            // Canceled and already imported records are rejected before any SAP object is created.
            if (docReceived.IsCanceled()) throw new Exception("O documento selecionado já foi cancelado na Sefaz, Chave da Nfe [" + docReceived.KeyNfe + "].");
            if (docReceived.IsImported()) throw new Exception("O documento selecionado já foi importado, Chave da Nfe [" + docReceived.KeyNfe + "].");

            // A draft record always becomes oDrafts, whatever its own type. The record's real type
            // is put back on ObjType near the end, so the steps in between run with the draft
            // type.
            eDocumentObjectType docType = docReceived.IsDraft ? eDocumentObjectType.oDrafts : (eDocumentObjectType)docReceived.DocTypeId;
            Document doc = new Document(company.CompanyDb, docType);

            // A ResNfe400 XML carries no authorization XML, so the record cannot be imported.
            if (xmlProc.XmlType == XmlTypeEnum.ResNfe400) throw new Exception("O documento selecionado não contém o xml de autorização, Chave da Nfe [" + docReceived.KeyNfe + "].");

            doc.ObjType = docType;
            Receiver emitter = this.GetEmitterBy(docReceived);
            // The emitter's CardCode wins, and the record's CardCode is used only when the emitter
            // has none.
            doc.CardCode = string.IsNullOrEmpty(emitter.CardCode) ? docReceived.CardCode : emitter.CardCode;

            // Partner defaults and the two validations run only when a card code was resolved.
            // Either validation can throw, which aborts the whole build.
            if (!string.IsNullOrEmpty(doc.CardCode))
            {
                var businessPartner = B1Helper.GetBusinessPartner(doc.CardCode, company.CompanyDb);
                ValidarOIeDoPn(settingReceiv, company, xmlProc, businessPartner, docReceived);
                ValidarGrupoDoPnPorCfop(settingReceiv, xmlProc, businessPartner, docReceived);
                doc.SlpCode = businessPartner.SlpCode;
                doc.GroupNum = businessPartner.GroupNum;
                doc.PeyMethod = businessPartner.PymCode;
                doc.ShipToCode = businessPartner.ShipToDef;
                doc.PayToCode = businessPartner.BillToDef;
            }

            doc.CardName = docReceived.CardName;

            // A BPLId of 0 leaves the document's default branch, and a missing project code
            // becomes "0".
            if (company.BPLId != 0) doc.BPLId = company.BPLId;
            doc.Project = !string.IsNullOrWhiteSpace(company.PrjCode) ? company.PrjCode : "0";

            List<eDocumentObjectType> docsEntrada = new List<eDocumentObjectType>() { eDocumentObjectType.oCreditNotes, eDocumentObjectType.oReturns };
            eDocumentObjectType docTypeCode = (eDocumentObjectType)docReceived.DocTypeId;
            // For output records, credit notes and returns follow the IsDocDate flag like input
            // records, and every other type always takes the emission date. The due date comes
            // from the last billing installment and falls back to the emission date here, while
            // input records fall back to the server date. _dataVencimento is updated only when
            // billing data exists.
            if (docReceived.InOrOut == InOrOutEnum.Saida)
            {
                if (docsEntrada.Contains(docTypeCode))
                    doc.DocDate = docReceived.IsDocDate ? xmlProc.DhEmi : DataBaseAdapter.GetServerDate();
                else
                    doc.DocDate = xmlProc.DhEmi;

                if (!xmlProc.Cob.IsEmpty())
                {
                    var cob = xmlProc.Cob.LastOrDefault();
                    doc.DocDueDate = !string.IsNullOrEmpty(cob.dVenc) ? Convert.ToDateTime(cob.dVenc) : xmlProc.DhEmi;

                    _dataVencimento = doc.DocDueDate;
                }
            }
            else
            {
                doc.DocDate = docReceived.IsDocDate ? xmlProc.DhEmi : DataBaseAdapter.GetServerDate();

                if (!xmlProc.Cob.IsEmpty())
                {
                    var cob = xmlProc.Cob.LastOrDefault();
                    doc.DocDueDate = !string.IsNullOrEmpty(cob.dVenc) ? Convert.ToDateTime(cob.dVenc) : DataBaseAdapter.GetServerDate();

                    _dataVencimento = doc.DocDueDate;
                }
            }
            // TaxDate is always the XML emission date, whichever DocDate rule applied above.
            doc.TaxDate = xmlProc.DhEmi;
            doc.DocTotal = xmlProc.TotalNf;

            if (!settingReceiv.NaoEnviarObservacoesFiscais)
            {
                doc.Header = (xmlProc.InfAdFisco).SafeTrim();
                // The complementary info is capped at 4000 characters before trimming.
                doc.Footer = (xmlProc.InfCpl).MaxLength(4000).SafeTrim();
            }

            // Identical texts collapse through Distinct. Fiscal " A " and complementary "A" both
            // trim to "A", giving "A", while "A" and "B" give "A | B". The result is capped at 254
            // characters.
            if (settingReceiv.EnviarObservacoesParaComments)
            {
                var observations = new List<string>();
                if (!string.IsNullOrWhiteSpace(xmlProc.InfAdFisco)) observations.Add(xmlProc.InfAdFisco.Trim());
                if (!string.IsNullOrWhiteSpace(xmlProc.InfCpl)) observations.Add(xmlProc.InfCpl.Trim());
                doc.Comments = string.Join(" | ", observations.Distinct()).SafeTrim().MaxLength(254);
            }

            // For output records, SeqCode is -1 when the emitter matches a registered entity or
            // the type is a credit note or return, and -2 otherwise. Input records always get -2.
            // A DocDiEmiPropria record then forces -1 in every case.
            if (docReceived.InOrOut == InOrOutEnum.Saida)
            {
                if (ExisteEntidade(xmlProc))
                    doc.SeqCode = -1;
                else
                    doc.SeqCode = (docsEntrada.Contains(docTypeCode)) ? -1 : -2;

            }
            else
            {
                doc.SeqCode = -2;
            }

            if (docReceived.DocDiEmiPropria) doc.SeqCode = -1;


            doc.Serial = xmlProc.Serial;
            doc.SeriesStr = xmlProc.SeriesStr;

            // mod55 and mod57 come from enum names converted to int, while 99 and 46 are literal
            // values.
            var mod55 = ConvertExtentions.To<int>(EnumExtention.ParseEnumToString(Nfe200.ProcNfe.TMod.Item55));
            var mod57 = ConvertExtentions.To<int>(EnumExtention.ParseEnumToString(CTe.TModCT.Item57));
            var mod99 = 99;
            var mod46 = 46;

            doc.Model = eDocumentModelID.mod_NotaFiscalEletronica;

            // With HabilitarModeloFiscal on, the model is read from the configured mapping whose
            // ModelXml equals the XML model, and it throws when no mapping or AbsEntry exists.
            // Otherwise model 55 maps to mod_BillOfTrafficAndEntryTaxNota, 99 maps to enum value
            // 46, and 57 maps to mod_Service only when Modelo57 is set. Any other model falls to
            // mod_BillOfTraffic.
            if (settingReceiv.HabilitarModeloFiscal)
            {
                var modeloFiscal = settingReceiv.ModelosFiscais.FirstOrDefault(c => c.ModelXml.To<int>() == xmlProc.Model);
                if (modeloFiscal == null || string.IsNullOrEmpty(modeloFiscal.AbsEntry))
                    throw new Exception("Não encontrada configuração de Modelo Fiscal.\nAcesse as Configurações de recebimento, aba Modelos Fiscais para definir.");

                doc.Model = (eDocumentModelID)modeloFiscal.AbsEntry.To<int>();
            }
            else if (xmlProc.Model == mod55)
            {
                doc.Model = eDocumentModelID.mod_BillOfTrafficAndEntryTaxNota;
            }
            else if (xmlProc.Model == mod99)
            {
                doc.Model = (eDocumentModelID)mod46;
            }
            else if (settingReceiv.Modelo57 && xmlProc.Model == mod57)
            {
                doc.Model = eDocumentModelID.mod_Service;
            }
            else
            {
                doc.Model = eDocumentModelID.mod_BillOfTraffic;
            }

            // isCte depends on the chosen SAP model, not the XML type. A model 57 XML without
            // Modelo57, or any unmapped model, lands on mod_BillOfTraffic and counts here as well.
            bool isCte = doc.Model == eDocumentModelID.mod_BillOfTraffic || doc.Model == eDocumentModelID.mod_Service;
            if (settingReceiv.ConsiderarDataDoDocumento & isCte)
            {
                doc.DocDate = doc.TaxDate;
            }

            // Non-CT-e documents take ModFrete as text. CT-e documents take the code that
            // ObterIncoterms derives from the tomador role.
            doc.TaxExtension.Incoterms = !isCte ? xmlProc.ModFrete.ToString(CultureInfo.InvariantCulture) : ObterIncoterms(xmlProc);
            doc.TaxExtension.Carrier = ObterTransportadora(xmlProc, settingReceiv, doc);

            // A null Items list is treated as empty, and only the first TVeiculo item sets plate
            // and state before the loop stops.
            foreach (var item in xmlProc.Items ?? new object[0])
            {
                if (item.GetType() == typeof(Nfe400.TVeiculo))
                {
                    var veiculo = item as Nfe400.TVeiculo ?? new Nfe400.TVeiculo();
                    doc.TaxExtension.Vehicle = veiculo.placa;
                    doc.TaxExtension.VidState = veiculo.UF.ToString();
                    break;
                }
            }

            // Only the first volume is used, and its description is capped at 10 characters. NoSU
            // is set only when nVol parses as an int, so "12" gives 12 while "12A" leaves it
            // unset.
            if (!xmlProc.Vol.IsEmpty())
            {
                var volume = xmlProc.Vol.First();
                doc.TaxExtension.QoP = volume.qVol;
                doc.TaxExtension.PackDesc = volume.esp.MaxLength(10);
                doc.TaxExtension.Brand = volume.marca;

                int noSU;
                if (int.TryParse(volume.nVol, out noSU))
                    doc.TaxExtension.NoSU = noSU;

                if (!settingReceiv.NaoAtribuirPesoLiquidoEPesoBruto)
                {
                    doc.TaxExtension.NetWeight = volume.PesoL;
                    doc.TaxExtension.GrsWeight = volume.PesoB;
                }
            }

            PreencherPesoDaCargaCte(doc, xmlProc, settingReceiv, isCte);

            // The lines built here feed every later step that reads doc.Lines.
            doc.Lines = GetLinesBy(docReceived, verificarItensDodPedido).Cast<Line>().ToList();

            // The record's branch replaces the company's only when it is non-zero and
            // AtualizarEntidadePorDocBase is on.
            if (!docReceived.BPLId.IsZeroOrNull())
            {
                if (settingReceiv.AtualizarEntidadePorDocBase)
                    doc.BPLId = docReceived.BPLId;
            }

            // This runs after the CT-e date rule, so a set _dataLancRecebimento overrides DocDate
            // last.
            if (settingReceiv.ConsiderarDtLancRecebimento && _dataLancRecebimento > DateTime.MinValue)
            {
                doc.DocDate = _dataLancRecebimento;
            }

            PreencherCamposDeUsuarios(settingReceiv, docReceived, xmlProc, doc);

            // This runs before SetTaxInfo, so the tax info sees the partner usage that was just
            // filled in.
            PreencherUtilizacaoDoParceiro(doc, company);

            // Tax info is set only with a card code and only when every line has an ItemCode. A
            // single blank ItemCode skips tax info for all lines.
            if (!string.IsNullOrWhiteSpace(doc.CardCode))
            {
                if (!doc.Lines.Any(c => string.IsNullOrWhiteSpace(c.ItemCode)))
                {
                    foreach (var line in doc.Lines)
                        SetTaxInfo(doc, line, company, settingReceiv, docReceived);
                }
            }

            CarregarRetencoes(doc, xmlProc, settingReceiv, docReceived);
            CarregarRetencoesNfe(doc, xmlProc, settingReceiv, docReceived);

            // The record's real type is restored here, after the draft type was used above.
            // PreencherListaDeReferenciaDevolucao's credit-note check therefore sees the real
            // type, even for drafts.
            doc.ObjType = (eDocumentObjectType)docReceived.DocTypeId;

            // With no lines, MainUsage takes the Usage default of a new Line.
            var firstLine = doc.Lines.FirstOrDefault() ?? new Line();
            doc.TaxExtension.MainUsage = firstLine.Usage.ToString();
            doc.JrnlMemo = ObterObservacaoDoDiario(doc, settingReceiv);

            PreencherListaDeAdiantamentos(settingReceiv, company, doc);

            PreencherDespesasAdicionaisDoDocumento(doc);

            PreenchrListaDeParcelas(settingReceiv, company, doc, docReceived, xmlProc, false);

            // Return references run second because they reuse and deduplicate the list filled
            // here.
            PreencherListaDeReferencia(settingReceiv, xmlProc, doc, company, docReceived);

            PreencherListaDeReferenciaDevolucao(settingReceiv, xmlProc, doc, company, docReceived);

            LOG.DebugFormat($"Inicio de Preparação do Doc {docReceived.Id} - {docReceived.KeyNfe}");
            return doc;
        }

        /// <summary>
        /// Lines with no usage and no base document take the partner's main usage. A usage code of
        /// 0 means none is defined, and the lines are left untouched.
        /// </summary>
        private void PreencherUtilizacaoDoParceiro(Document doc, CompanySource company)
        {
            if (string.IsNullOrWhiteSpace(doc.CardCode))
                return;

            var lines = doc.Lines.Where(c => c.Usage == 0 && c.BaseEntry == 0).ToList();

            if (!lines.Any())
                return;

            var usageCode = _partnerService.ObterUsoPrincipal(company.CompanyDb, doc.CardCode);
            if (usageCode == 0)
                return;

            foreach (var line in lines)
                line.Usage = usageCode;
        }

        /// <summary>
        /// Expenses are replaced only when the instance field holds items; otherwise the document
        /// keeps what it had.
        /// </summary>
        private void PreencherDespesasAdicionaisDoDocumento(Document doc)
        {
            if (!_despesadDoDocumento.IsEmpty())
            {
                doc.Expenses = _despesadDoDocumento;
            }
        }

        /// <summary>
        /// When enabled, the reference list is reset and then loaded from the XML's NFref entries.
        /// Failures are logged and not rethrown, so the document is still returned with whatever
        /// the list holds.
        /// </summary>
        private void PreencherListaDeReferencia(ReceiptSetting setting, IXml xml, Document doc, CompanySource company,
            DocReceived docReceived)
        {
            if (!setting.ConsiderarDocumentoDeReferencia) return;

            doc.DocumentRefenceList = new List<DocumentReferenceInformation>();
            try
            {
                var company2 = _companyService.ObterEntidade(docReceived.CompanyId);

                _servicoDeDocumentosDeReferencia.CarregarReferencia(doc, company2, xml.NFref, company);

            }
            catch (Exception e)
            {
                LOG.ErrorFormat(
                    $"Erro ao inserir documetos de referência do Doc {docReceived.Id} - {docReceived.KeyNfe}. Erro: {e.Message}");
            }
        }

        /// <summary>
        /// Runs only for non-CT-e credit notes with UsarChaveAcessoRefNfSaida on, and it extends
        /// any list already loaded. Errors are logged, not rethrown.
        /// </summary>
        private void PreencherListaDeReferenciaDevolucao(ReceiptSetting settingReceiv, IXml xmlProc, Document doc,
            CompanySource company, DocReceived docReceived)
        {
            if (docReceived.XmlTypeEnum.IsCte() || !settingReceiv.UsarChaveAcessoRefNfSaida ||
                (doc.ObjType != eDocumentObjectType.oCreditNotes))
                return;

            doc.DocumentRefenceList = doc.DocumentRefenceList ?? new List<DocumentReferenceInformation>();
            try
            {
                var company2 = _companyService.ObterEntidade(docReceived.CompanyId);

                _servicoDeDocumentosDeReferencia.PreencherDocDevolucao(doc, company2, xmlProc.NFref, settingReceiv, docReceived);

                // mantém uma referência por chave de acesso: a da devolução pode repetir uma já carregada por PreencherListaDeReferencia
                doc.DocumentRefenceList = doc.DocumentRefenceList.GroupBy(c => c.AccessKey).Select(c => c.First()).ToList();

            }
            catch (Exception e)
            {
                LOG.ErrorFormat(
                    $"Erro ao inserir documentos de referência do Doc {docReceived.Id} - {docReceived.KeyNfe}, Erro: {e.Message}");
            }
        }

        /// <summary>
        /// Links a sales order only to non-CT-e invoices with both flags on and with no line
        /// already tied to a base document. Failures are logged and swallowed.
        /// </summary>
        private void PreencherPedidoVenda(ReceiptSetting settingReceiv, Document doc, DocReceived docReceived)
        {
            if (docReceived.XmlTypeEnum.IsCte() ||
                !settingReceiv.AtribuirDocBaseTagXTexto ||
                !settingReceiv.NroRefClienteVendas ||
                doc.ObjType != eDocumentObjectType.oInvoices)
                return;

            if (doc.Lines.Any(c => c.BaseEntry > 0))
                return;

            try
            {
                var company2 = _companyService.ObterEntidade(docReceived.CompanyId);
                _servicoDeDocumentosDeReferencia.VincularPedidoVendaNaSaida(company2, docReceived, doc, settingReceiv);

            }
            catch (Exception e)
            {
                LOG.ErrorFormat(
                    $"Erro ao vincular o pedido de venda ao Doc de destino {docReceived.Id} - {docReceived.KeyNfe}, Erro: {e.Message}");
            }
        }

        /// <summary>
        /// Looks up the emitter by CNPJ, or by CPF when the CNPJ is empty, together with its state
        /// registration. It returns true whenever the lookup yields a non-null entity.
        /// </summary>
        private bool ExisteEntidade(IXml xmlProc)
        {
            string cpfCnpj = string.IsNullOrEmpty(xmlProc.EmitterCnpj) ? xmlProc.EmitterCpf : xmlProc.EmitterCnpj;
            string ie = xmlProc.EmitterIe;

            var parametrosDeConsulta = new ParametrosDeConsultaEntidade
            {
                CpfCnpj = cpfCnpj,
                InscricaoEstadual = ie
            };

            if (_companyService.ObterEntidadePorCpfCnpjIe(parametrosDeConsulta) != null)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Applies only to model "99" records whose XML has RetTrib. Each line receives its own
        /// full withholding list, computed against the document total.
        /// </summary>
        private void CarregarRetencoes(Document doc, IXml xmlProc, ReceiptSetting settingReceiv, DocReceived docReceived)
        {
            if (docReceived.Modelo != "99" || xmlProc.RetTrib == null)
                return;

            foreach (var line in doc.Lines)
                CarregarImposto(line, xmlProc, settingReceiv, docReceived, doc.DocTotal);
        }

        /// <summary>
        /// For model "55", an informed RetTrib only marks the first line as withholding-liable, and
        /// no amounts are set.
        /// </summary>
        private void CarregarRetencoesNfe(Document doc, IXml xmlProc, ReceiptSetting settingReceiv, DocReceived docReceived)
        {
            if (docReceived.Modelo != "55")
                return;

            var xmlRetTrib = xmlProc.RetTrib;
            if (xmlRetTrib == null || !xmlRetTrib.Informado) { return; }

            var line = doc.Lines.FirstOrDefault();
            if (line == null)
            {
                return;
            }

            line.WtLiable = eYesNo.tYES;
        }

        /// <summary>
        /// The line's withholding list is replaced, never appended. For each of ISS, PIS, COFINS,
        /// CSLL, IRRF and INSS with a positive amount, the rate is amount / docTotal * 100, so ISS
        /// 50 on a total of 1000 gives 5. That rate selects the configured code, and the entry uses
        /// docTotal as its taxable amount. An amount with no matching code is skipped, and a zero
        /// docTotal with a positive amount throws DivideByZeroException.
        /// </summary>
        private void CarregarImposto(Line line, IXml xmlProc, ReceiptSetting receiptSetting, DocReceived docReceived, decimal docTotal)
        {
            var retTrib = xmlProc.RetTrib;

            line.WithholdingTaxes = new List<DocumentWithholdingTax>();

            if (xmlProc.ValorIssRet > 0)
            {
                decimal taxRate = xmlProc.ValorIssRet / docTotal * 100;
                var tipoImposto = ObterImposto(receiptSetting.EntityId, taxRate, docReceived.IsOutput, WtTypeEnum.Iss);
                if (!string.IsNullOrEmpty(tipoImposto.TaxCode))
                {
                    var wt = new DocumentWithholdingTax { WTCode = tipoImposto.TaxCode, TaxbleAmnt = docTotal, WTAmnt = xmlProc.ValorIssRet };
                    line.WithholdingTaxes.Add(wt);
                }
            }

            if (retTrib.vRetPIS > 0)
            {
                decimal taxRate = retTrib.vRetPIS / docTotal * 100;
                var tipoImposto = ObterImposto(receiptSetting.EntityId, taxRate, docReceived.IsOutput, WtTypeEnum.Pis);
                if (!string.IsNullOrEmpty(tipoImposto.TaxCode))
                {
                    var wt = new DocumentWithholdingTax { WTCode = tipoImposto.TaxCode, TaxbleAmnt = docTotal, WTAmnt = retTrib.vRetPIS };
                    line.WithholdingTaxes.Add(wt);
                }
            }

            if (retTrib.vRetCOFINS > 0)
            {
                decimal taxRate = retTrib.vRetCOFINS / docTotal * 100;
                var tipoImposto = ObterImposto(receiptSetting.EntityId, taxRate, docReceived.IsOutput, WtTypeEnum.Cofins);
                if (!string.IsNullOrEmpty(tipoImposto.TaxCode))
                {
                    var wt = new DocumentWithholdingTax { WTCode = tipoImposto.TaxCode, TaxbleAmnt = docTotal, WTAmnt = retTrib.vRetCOFINS };
                    line.WithholdingTaxes.Add(wt);
                }
            }

            if (retTrib.vRetCSLL > 0)
            {
                decimal taxRate = retTrib.vRetCSLL / docTotal * 100;
                var tipoImposto = ObterImposto(receiptSetting.EntityId, taxRate, docReceived.IsOutput, WtTypeEnum.Csll);
                if (!string.IsNullOrEmpty(tipoImposto.TaxCode))
                {
                    var wt = new DocumentWithholdingTax { WTCode = tipoImposto.TaxCode, TaxbleAmnt = docTotal, WTAmnt = retTrib.vRetCSLL };
                    line.WithholdingTaxes.Add(wt);
                }
            }

            if (retTrib.vIRRF > 0)
            {
                decimal taxRate = retTrib.vIRRF / docTotal * 100;
                var tipoImposto = ObterImposto(receiptSetting.EntityId, taxRate, docReceived.IsOutput, WtTypeEnum.Irrf);
                if (!string.IsNullOrEmpty(tipoImposto.TaxCode))
                {
                    var wt = new DocumentWithholdingTax { WTCode = tipoImposto.TaxCode, TaxbleAmnt = docTotal, WTAmnt = retTrib.vIRRF };
                    line.WithholdingTaxes.Add(wt);
                }
            }

            if (retTrib.vRetPrev > 0)
            {
                decimal taxRate = retTrib.vRetPrev / docTotal * 100;
                var tipoImposto = ObterImposto(receiptSetting.EntityId, taxRate, docReceived.IsOutput, WtTypeEnum.Inss);
                if (!string.IsNullOrEmpty(tipoImposto.TaxCode))
                {
                    var wt = new DocumentWithholdingTax { WTCode = tipoImposto.TaxCode, TaxbleAmnt = docTotal, WTAmnt = retTrib.vRetPrev };
                    line.WithholdingTaxes.Add(wt);
                }
            }
        }

        /// <summary>
        /// Filters settings by entity, direction, withholding flag and type, then matches the rate
        /// after rounding both sides to 2 decimals. Math.Round here uses banker's rounding, so
        /// 4.6499 gives 4.65 and matches a setting of 4.65, while 4.645 gives 4.64. With no match
        /// it returns an empty setting whose blank TaxCode callers check.
        /// </summary>
        private static TaxReceiptSetting ObterImposto(int entityId, decimal taxRate, bool isOutPut, WtTypeEnum wtType)
        {
            var obj = DBInvOne.CreateObject<TaxReceiptSetting>();
            var query = new TableQuery(obj, false);
            query.Where.Add(
                new QueryParam(obj.Collumns[TaxReceiptSetting.FieldsName.EntityId], entityId));
            query.Where.Add(
                new QueryParam(obj.Collumns[TaxReceiptSetting.FieldsName.InOrOut], isOutPut));
            query.Where.Add(
               new QueryParam(obj.Collumns[TaxReceiptSetting.FieldsName.IsWithholdingTax], true));
            query.Where.Add(
               new QueryParam(obj.Collumns[TaxReceiptSetting.FieldsName.WtType], wtType.To<int>()));

            List<TaxReceiptSetting> recordSet = obj.FillCollection<TaxReceiptSetting>(query, null);
            if (!recordSet.Any())
            {
                return new TaxReceiptSetting();
            }

            return recordSet.FirstOrDefault(c => Math.Round(c.TaxRate,2) == Math.Round(taxRate,2)) ?? new TaxReceiptSetting();
        }


        /// <summary>
        /// Processa o evento de cancelamento de nfe
        /// </summary>
        public void CancelarPorEvento(string fileName, InOrOutEnum inOrOut, bool moverArquivo = false)
        {
            // Starts as an empty object so the catch block can read Id even when lookup fails.
            DocReceived docReceived = DBInvOne.CreateObject<DocReceived>();
            try
            {
                var eventoCancelamento = _fileService.Read(fileName);

                var xml = _xmlService.GetXml(eventoCancelamento);

                docReceived = ObterDocPorEvento(xml, inOrOut);
                // A record with no SAP DocEntry is only marked canceled in the add-on and logged
                // in history. Its file moves to the cancel folder even when moverArquivo is false.
                if (docReceived.DocEntry == 0)
                {
                    _servicoDeCancelamentoDfe.AtualizarStatus(docReceived, true);
                    _histStore.AddHistoricBy(docReceived.Id, "Documento Cancelado no Add-On porém não encontrado no SAP", DocReceivedStatusEnum.Canceled);
                    _fileService.MoveToCancel(fileName);
                    return;
                }

                docReceived.SefazId = "101";

                // Files are moved after an SAP cancellation only when moverArquivo is set, to the
                // error folder on failure and to the cancel folder on success.
                var success = _servicoDeCancelamentoDfe.CancelarNfeNoSap(docReceived, true);
                if (moverArquivo)
                {
                    if (!success)
                        _fileService.MoveToErrorCancel(fileName);
                    else
                        _fileService.MoveToCancel(fileName);
                }
            }
            catch (Exception e)
            {
                // Any exception moves the file to the error folder regardless of moverArquivo.
                // History is written only when a record was actually found, meaning Id is greater
                // than 0.
                _fileService.MoveToErrorCancel(fileName);
                var erroEvento = "Erro ao processar o evento de cancelamento: " + e.Message;
                if (docReceived.Id > 0) _histStore.AddHistoricBy(docReceived.Id, erroEvento, DocReceivedStatusEnum.None);
            }
        }

        /// <summary>
        /// A non-CT-e XML falls back to ModFrete. For a CT-e, a sender or recipient tomador gives
        /// "1", a receiver or shipper tomador gives "2", and any other case gives "1".
        /// </summary>
        private string ObterIncoterms(IXml xmlProc)
        {
            var cte = xmlProc as IXmlCte;
            if (cte == null) return xmlProc.ModFrete.ToString(CultureInfo.InvariantCulture);

            if (cte.IsTomadorRemetente || cte.IsTomadorDestinatario)
                return "1";

            if (cte.IsTomadorRecebedor || cte.IsTomadorExpeditor)
                return "2";

            return "1";
        }

        /// <summary>
        /// When enabled, the partner's TaxId1 is stripped of formatting and compared with the XML
        /// state registration. Leading zeros and case are ignored, so "0123" and "123" match, and
        /// any other difference throws and aborts the build.
        /// </summary>
        private static void ValidarOIeDoPn(ReceiptSetting settingReceiv, CompanySource company, IXml xmlProc, BusinessPartner partner, DocReceived docReceived)
        {
            if (!settingReceiv.ValidarIeDoPn)
                return;

            var ieDoPn = B1Helper.GetBusinessPartnerFiscalId(partner.CardCode, company.CompanyDb).TaxId1.RemoverFormatacao().SafeTrim();
            var ieDoXml = ObterIeDoXml(xmlProc, docReceived);

            if (string.Equals(ieDoPn.SafeTrimStart('0'), ieDoXml.SafeTrimStart('0'), StringComparison.InvariantCultureIgnoreCase))
                return;

            throw new Exception("Inscrição estadual do emitente deve ser a mesma do parceiro do SAP [" + partner.CardCode + "] IE do Parceiro [" + ieDoPn + "] o IE do XML [" + ieDoXml + "]");
        }
    }
}
