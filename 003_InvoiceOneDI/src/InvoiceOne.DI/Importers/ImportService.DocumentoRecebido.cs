/*
 * Builds, saves and enriches received fiscal-document records (DocReceived) from parsed XML. AddBy
 * is the entry point: when a summary record (ResNfe400) with the same key already exists,
 * AtualizarXmlAutorizado upgrades it with the full XML and returns it. Otherwise AddBy copies
 * header, partner, freight, carrier and CT-e data into a new record, inserts it, tries to link an
 * existing marketing document, stores CT-e references and freight components, and, for folder
 * imports, attaches the XML and PDF. The insert must come before every step that keys rows or
 * history on the record Id. AtualizarDocRef backfills references for stored records, and
 * ObterLinhasDoXmlComVerificacao turns the XML item details into import lines.
 */
using InvoiceOne.DI.Companies;
using InvoiceOne.DI.Impressao;
using InvoiceOne.DI.Importers.DFe;
using InvoiceOne.DI.Importers.Infra;
using InvoiceOne.DI.Importers.Xmls;
using InvoiceOne.DI.Importers.Xmls.CTeOS300;
using InvoiceOne.DI.Processes;
using InvoiceOne.DI.Settings;
using Nampula.DI;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using TaxOne.Tipos;
using TaxOne.Tipos.Log;

namespace InvoiceOne.DI.Importers
{
    public partial class ImportService
    {
        /// <summary>
        /// One PDF printing service is shared by every ImportService instance; SalvarPdfNoDisco
        /// uses it to render and write the PDF file.
        /// </summary>
        private static readonly ServicoDeImpressaoPdf SERVICO_DE_IMPRESSAO = new ServicoDeImpressaoPdf();

        /// <summary>
        /// Returns the existing record when the key matches a stored summary. Otherwise it returns
        /// whatever UpdateStatusIfParterNotFound yields for the newly inserted record. Defaults to
        /// the folder source, which also moves, attaches and archives files.
        /// </summary>
        private DocReceived AddBy(string fileName, ReceiptSettingCfop receiptSettingCfop, IXml xml, CompanySource company, string xmlString, InOrOutEnum inOrOut, string xmlSemFormat, ImportSourceEnum origem = ImportSourceEnum.Pasta)
        {
            var setting = GetRecepitSettingOrEmpty(company.Id);
            var docReceived = DBInvOne.CreateObject<DocReceived>();
            // The lookup uses both the access key and the environment, with tpAmb converted to
            // short, so the same key in the other environment is not treated as existing.
            var documentoExistente = ObterDocumentoPorChave(xml, xml.TpAmb.To<short>());
            // Only an existing record that has a key and is still of summary type takes the update
            // path. Any other existing record with the same key falls through, and a new record is
            // built.
            if (!string.IsNullOrEmpty(documentoExistente.KeyNfe) && documentoExistente.XmlTypeEnum == XmlTypeEnum.ResNfe400)
            {
                AtualizarXmlAutorizado(documentoExistente, xml, xmlSemFormat, company, receiptSettingCfop, inOrOut);
                return documentoExistente;
            }
            // Stores the compressed unformatted XML (xmlSemFormat). xmlString is used only for the
            // tag lookups further down.
            docReceived.XmlFile = xmlSemFormat.ZipStr();
            docReceived.KeyNfe = xml.ChNFe;
            docReceived.DateReceived = xml.DhEmi;
            docReceived.DocDateReceived = xml.DhRecbto;
            docReceived.IsDocDate = receiptSettingCfop.IsDocDate;
            // Only tpAmb "1" maps to production. Any other value, including an empty one, is
            // stored as homologation.
            docReceived.EnvironmentEnum = xml.TpAmb == "1" ? ProcessEnviromentEnum.Production : ProcessEnviromentEnum.Homologation;
            docReceived.SefazId = xml.Stat;
            docReceived.ProtocolNumber = xml.Prot;
            docReceived.IsOutput = inOrOut == InOrOutEnum.Saida;
            // For output documents, when the general setting says the company is the emitter, the
            // emitter IE is kept. In every other case the destination IE is kept.
            docReceived.IeDest = (docReceived.IsOutput && IsGeneralSettingEmitter() ? xml.EmitterIe : xml.DestIe);
            docReceived.Serial = xml.Nf;
            docReceived.Serie = xml.SeriesStr;
            docReceived.ImportSource = origem;
            docReceived.Modelo = xml.Model.To<string>();
            docReceived.CompanyId = company.Id;
            // InfAdFisco and InfCpl are trimmed, exact duplicates are dropped, and the rest are
            // joined with " | " and capped at 4000 characters. For example, "A" and "A" become
            // "A", while "A" and "B" become "A | B".
            var comments = new List<string>();
            if (!string.IsNullOrWhiteSpace(xml.InfAdFisco))
            {
                comments.Add(xml.InfAdFisco.Trim());
            }
            if (!string.IsNullOrWhiteSpace(xml.InfCpl))
            {
                comments.Add(xml.InfCpl.Trim());
            }
            docReceived.Comments = string.Join(" | ", comments.Distinct()).MaxLength(4000).Trim();
            docReceived.XmlTypeEnum = xml.XmlType;
            docReceived.DocTotal = xml.TotalNf;
            docReceived.CodigoLayout = xml.CodigoLayout.MaxLength(100);
            docReceived.CodeCte = GetIfExistTagForCte(xmlString, company, xml, setting);

            // Only folder imports move the source file. This happens before the attachment step
            // below, which records fileName as given.
            if (origem == ImportSourceEnum.Pasta)
            {
                MoveFileIfExists(fileName, docReceived.KeyNfe, company.Id, xml);
            }

            docReceived.DocTypeId = receiptSettingCfop.DocType.To<int>();
            // NfeDI400 documents are always drafts, whatever the CFOP setting says.
            docReceived.IsDraft = xml.XmlType == XmlTypeEnum.NfeDI400 || receiptSettingCfop.Draft;
            var receiver = GetEmitterBy(docReceived);
            // A record counts as import/export when the XML is NfeDI400 or the registered
            // partner's state is "EX". The comparison ignores case because of ToUpperInvariant.
            var isExemptIndicator = xml.XmlType == XmlTypeEnum.NfeDI400 || receiver.State.ToUpperInvariant().Equals("EX");
            // The partner decides which registered tax id is used: TaxId0 when UseCnpj() is true,
            // otherwise TaxId4.
            docReceived.TaxId = receiver.UseCnpj() ? receiver.TaxId0 : receiver.TaxId4;
            docReceived.ImportOrExport = isExemptIndicator;
            // Import/export records take the registered partner name. Other records take the
            // emitter name from the XML.
            docReceived.CardName = docReceived.ImportOrExport ? receiver.CardName : xml.EmitterName;
            docReceived.IbgeCode = xml.EmittercMun.To<int>();
            docReceived.NatOp = string.IsNullOrEmpty(xml.NatOp) ? string.Empty : xml.NatOp.MaxLength(100);
            docReceived.LocalPrestacaoNfse = ObterLocalPrestacaoDoXml(xmlString);
            docReceived.EnvioConfirmacaoAuto = true;
            docReceived.UFEmitente = xml?.EmitterUf;
            // Model "99" (the NFSe prefix in ObterPrefixoModelo) leaves Cfop unset.
            if (docReceived.Modelo != "99")
            {
                docReceived.Cfop = xml.Cfop;
            }
            
            // Only the first volume's net and gross weights are kept. Any further volumes are
            // ignored.
            if (!xml.Vol.IsEmpty())
            {
                var vol = xml.Vol.FirstOrDefault();
                docReceived.VolPesoL = vol.PesoL;
                docReceived.VolPesoB = vol.PesoB;
            }

            AtualizarParceioDoXml(docReceived, xml);

            // CT-e and CT-e OS XMLs both carry start and end municipality codes. If an XML
            // implements both interfaces, the second block's values win.
            if (xml is IXmlCte xmlCte && XmlTypeExtentions.IsCte(xmlCte.XmlType))
            {
                docReceived.IbgeCodeMuniIni = xmlCte.IbgeCodeMuniIni;
                docReceived.IbgeCodeMuniFim = xmlCte.IbgeCodeMuniFim;
            }

            if (xml is IXmlCteOs xmlCteOs && XmlTypeExtentions.IsCte(xmlCteOs.XmlType))
            {
                docReceived.IbgeCodeMuniIni = xmlCteOs.IbgeCodeMuniIni;
                docReceived.IbgeCodeMuniFim = xmlCteOs.IbgeCodeMuniFim;
            }

            // These helpers only fill properties. Nothing reaches storage until Add below.
            PreencherDataDeVencimento(xml, docReceived);
            PreencherModalidadeDoFrete(xml, docReceived);
            PreencherValorDoFrete(xml, docReceived);
            PreencherTransportadoraDoXml(xml, docReceived);
            PreencherTomadorDestinatarioEValorCargaAverbacaoDoCte(xml, docReceived);

            // This insert must run before the steps that follow, which key the link, references,
            // expenses, attachments and status history on docReceived.Id.
            docReceived.Add();

            // IncludeDocument is set after the first insert, so it is stored only by a later
            // update of the record.
            docReceived.IncludeDocument = DeveInserirDocumento(docReceived, setting);

            var docReceivedStatus = DocReceivedStatusEnum.Received;

            // When a matching document is found, its number and entry are copied and the status
            // becomes Imported. Otherwise the status stays Received.
            var (vinculou, statusAtualizado) = VincularDocumentoExistente(company, setting, docReceived, docReceivedStatus);

            SaveDocReferenced(docReceived, xml, setting);

            // XML and PDF attachments and AdicionaNumNFDI run only for folder imports.
            if (origem == ImportSourceEnum.Pasta)
            {
                SalvarXmlNoDisco(docReceived, fileName, setting);
                SalvarPdfNoDisco(docReceived, setting);
                AdicionaNumNFDI(xml, company.Id);
            }

            this.UpdateStatus(docReceived, statusAtualizado, "O documento xml recebido com sucesso.");

            // The exporter code is passed on only when the general setting enables partner search
            // by that code. Otherwise an empty string is passed.
            var codExportador = GeneralSetting.GetSettingCurrent().ProcuraroPnPeloCodExportador ? xml.CodigoExportador : string.Empty;
            return this.UpdateStatusIfParterNotFound(company, docReceived, inOrOut, codExportador, true, vinculou);
        }

        /// <summary>
        /// Does nothing when the per-CFOP existence check is off, or when the lookup returns
        /// DocEntry &lt;= 0. On a hit it copies DocNum, DocEntry, partner code and name, and
        /// posting date onto the record, and reports Imported as the new status.
        /// </summary>
        private (bool vinculou, DocReceivedStatusEnum statusAtulizado) VincularDocumentoExistente(CompanySource company, ReceiptSetting setting, DocReceived docReceived, DocReceivedStatusEnum statusAtual)
        {
            if (NaoValidarExistenciaDeDocumentoDeMarketing(setting))
            {
                return (false, statusAtual);
            }

            var documento = _docService.ObterDocumentoIdPorChave(docReceived, company);
            if (documento.DocEntry <= 0)
            {
                return (false, statusAtual);
            }

            docReceived.DocNum = documento.DocNum;
            docReceived.DocEntry = documento.DocEntry;
            docReceived.CardCode = documento.CardCode;
            docReceived.CardName = documento.CardName;
            docReceived.DataDeLancamentoSap = documento.DocDate;

            return (true, DocReceivedStatusEnum.Imported);
        }

        /// <summary>
        /// Returns the inverse of ValidExistDocPorCfop, so true means the existence check is
        /// skipped.
        /// </summary>
        private static bool NaoValidarExistenciaDeDocumentoDeMarketing(ReceiptSetting setting)
        {
            var validarPorCfop = setting.ValidExistDocPorCfop;
            return !validarPorCfop;
        }

        /// <summary>
        /// Min compares the dVenc values as strings, so it picks the lowest text, which for
        /// yyyy-MM-dd values is also the earliest date. If that text does not parse as a date,
        /// DataDeVencimento is left unchanged.
        /// </summary>
        private static void PreencherDataDeVencimento(IXml xml, DocReceived docReceived)
        {
            if (xml.Cob != null && xml.Cob.Any())
            {
                var vencimento = xml.Cob.Min(c => c.dVenc);
                System.DateTime dVenc;
                if (System.DateTime.TryParse(vencimento, out dVenc))
                {
                    docReceived.DataDeVencimento = dVenc;
                }
            }
        }

        private static void PreencherModalidadeDoFrete(IXml xml, DocReceived docReceived)
        {
            if (xml == null || docReceived == null)
            {
                return;
            }

            // Builds code plus description. ModFrete 1 with description "X" gives "1 - X". When no
            // TipoFrete matches, the result is "1 - " because the null description adds nothing.
            var descricaoTipoFrete = ObterDescricaoTipoFrete(xml.ModFrete);
            docReceived.ModalidadeFrete = $"{xml.ModFrete}{descricaoTipoFrete}";
        }

        private static string ObterDescricaoTipoFrete(int modFrete)
        {
            // Loads every TipoFrete row on each call and matches by numeric ID.
            var tipoFrete = DBInvOne.GetAll<TipoFrete>().FirstOrDefault(c => (int)c.ID == modFrete);
            return " - " + tipoFrete?.Description;
        }

        /// <summary>
        /// Reads vFrete under ICMSTot in the NF-e namespace. A missing element gives 0.00, as do
        /// XMLs in another namespace. Parsing uses the invariant culture, so "12.50" becomes 12.50.
        /// Unlike the carrier helper, a parse failure is not caught and propagates to AddBy.
        /// </summary>
        private static void PreencherValorDoFrete(IXml xml, DocReceived docReceived)
        {
            var xdoc = XDocument.Parse(xml.XmlString);
            XNamespace ns = "http://www.portalfiscal.inf.br/nfe";
            var vFrete = xdoc.Descendants(ns + "ICMSTot").Elements(ns + "vFrete").FirstOrDefault()?.Value ?? "0.00";
            docReceived.ValorFrete = Decimal.Parse(vFrete, System.Globalization.NumberStyles.Number, System.Globalization.CultureInfo.InvariantCulture);
        }

        private static void PreencherTransportadoraDoXml(IXml xml, DocReceived docReceived)
        {
            if (xml == null || xml.XmlString == null || docReceived == null)
            {
                return;
            }

            try
            {
                var xdoc = XDocument.Parse(xml.XmlString);
                // Matches by local name, so any namespace works. It prefers the first transporta
                // element that has a name, CNPJ or CPF somewhere below it.
                var elementoTransporta = xdoc.Descendants()
                    .FirstOrDefault(e => e.Name.LocalName == "transporta"
                                         && (e.Descendants().Any(x => x.Name.LocalName == "xNome")
                                             || e.Descendants().Any(x => x.Name.LocalName == "CNPJ")
                                             || e.Descendants().Any(x => x.Name.LocalName == "CPF")));
                if (elementoTransporta == null)
                {
                    // Falls back to the first transporta element even when it is empty. Both
                    // carrier fields then end up as empty strings.
                    elementoTransporta = xdoc.Descendants().FirstOrDefault(e => e.Name.LocalName == "transporta");
                }

                if (elementoTransporta == null)
                {
                    return;
                }

                var nome = elementoTransporta.Descendants().FirstOrDefault(e => e.Name.LocalName == "xNome")?.Value;
                var cnpj = elementoTransporta.Descendants().FirstOrDefault(e => e.Name.LocalName == "CNPJ")?.Value;
                var cpf = elementoTransporta.Descendants().FirstOrDefault(e => e.Name.LocalName == "CPF")?.Value;
                // CNPJ wins when it is not blank. Otherwise CPF is used, which may be null.
                var cnpjCpf = !string.IsNullOrWhiteSpace(cnpj) ? cnpj : cpf;

                // Values are truncated to 250 and 20 characters before trimming, and missing
                // values become empty strings. Any exception in this block is swallowed, and the
                // fields keep what they had.
                docReceived.Transportadora = nome?.MaxLength(250)?.SafeTrim() ?? string.Empty;
                docReceived.CnpjCpfTransportadora = cnpjCpf?.MaxLength(20)?.SafeTrim() ?? string.Empty;
            }
            catch
            {
            }
        }

        /// <summary>
        /// Only CteSimp and Cte400 XMLs are handled. The taker name, address and insured cargo
        /// value are read from the XML's destination fields and VCargaAverb.
        /// </summary>
        private static void PreencherTomadorDestinatarioEValorCargaAverbacaoDoCte(IXml xml, DocReceived docReceived)
        {
            if (xml == null || docReceived == null)
            {
                return;
            }

            if (xml.XmlType != XmlTypeEnum.CteSimp && xml.XmlType != XmlTypeEnum.Cte400)
            {
                return;
            }

            docReceived.NomeTomadorCte = (string.IsNullOrEmpty(xml.DestName) ? string.Empty : xml.DestName).MaxLength(200);
            // The address parts are joined by StringComEspaco in street-to-country order, and only
            // the first call passes true. The result is capped at 1000 characters.
            docReceived.EnderecoTomadorCte = (StringComEspaco(xml?.DestLgr, true)
                   + StringComEspaco(xml?.DestNro)
                   + StringComEspaco(xml?.DestBairro)
                   + StringComEspaco(xml?.DestcMun)
                   + StringComEspaco(xml?.DestxMun)
                   + StringComEspaco(xml?.DestCep)
                   + StringComEspaco(xml?.DestUf)
                   + StringComEspaco(xml?.DestcPais)
                   + StringComEspaco(xml?.DestxPais)).MaxLength(1000);
            docReceived.ValorCargaAverbacaoCte = xml.VCargaAverb;
        }

        /// <summary>
        /// Reloads the stored XML and searches all items once with LoadAllItens, using the enabled
        /// search modes in their configured order. Each det then yields exactly one line, in XML
        /// order. Lines without a matching item keep only partner, codes, EAN and the description
        /// truncated to 100 characters. itensPriorizados is shared across iterations, so ExistsItem
        /// sees earlier matches.
        /// </summary>
        public List<ImportLine> ObterLinhasDoXmlComVerificacao(DocReceived docReceived, ReceiptSetting receiptSetting)
        {
            LOG.DebugFormat("Obtendo Linhas para o documento [{0}]", docReceived.KeyNfe);
            var company = GetCompanyBy(docReceived.CompanyId);
            var xml = GetXmlProc(docReceived);
            var dets = xml.Det;
            var order = ObterModoDePesquisaDeItensHabilitados(receiptSetting, docReceived.InOrOut).ToList();
            var itensPesquisados = LoadAllItens(company, order, docReceived.CardCode, docReceived.KeyNfe, dets, receiptSetting.NaoProcurarProdutoInativo, docReceived.Id);
            List<ImportLine> lines = new List<ImportLine>();
            var itensPriorizados = new List<string>();
            foreach (var det in dets)
            {
                var line = new ImportLine()
                {
                    CardCode = docReceived.CardCode,
                    cProd = det.cProd,
                    Ean = det.cEAN,
                    EanTrib = det.cEANTrib,
                    xProd = det.xProd.MaxLength(100)
                };
                Nampula.DI.B1.Itens.Item item;

                if (ExistsItem(itensPesquisados, det, itensPriorizados, line, out item))
                {
                    // The NCM is validated only for lines that were matched to an item.
                    ValidarNcm(receiptSetting, company.CompanyDb, item, line);
                    LOG.DebugFormat("Item encontrado [{2}:{3}] : para o produto [{0}:{1}]", line.cProd, line.xProd, line.ItemCode, line.Dscription);
                }

                lines.Add(line);
            }
            return lines;
        }

        /// <summary>
        /// Finds the first Servico element, re-parses its OuterXml, and reads the first
        /// CodigoMunicipio. It returns an empty string when there is no Servico or the XML does not
        /// parse, and null when Servico has no CodigoMunicipio.
        /// </summary>
        private string ObterLocalPrestacaoDoXml(string xmlString)
        {
            try
            {
                var xmlDoc = new XmlDocument();
                xmlDoc.LoadXml(xmlString);
                string codCidPrest = string.Empty;

                var servico = xmlDoc.GetElementsByTagName("Servico")[0]?.OuterXml;
                if (servico != null)
                {
                    xmlDoc.LoadXml(servico);
                    codCidPrest = xmlDoc.GetElementsByTagName("CodigoMunicipio")[0]?.InnerText;
                }

                return codCidPrest;
            }
            catch
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Upgrades a stored summary record in place with the full XML. When the XML resolves to
        /// another company, the record is moved to that company, the CFOP setting is recomputed for
        /// it, and the move is written to history with both company ids and names.
        /// </summary>
        private void AtualizarXmlAutorizado(DocReceived doc, IXml xmlDoc, string xmlOriginal, CompanySource company, ReceiptSettingCfop receiptSettingCfop, InOrOutEnum inOrOut)
        {
            var setting = DBInvOne.CreateObject<ReceiptSetting>();

            if (doc.CompanyId != company.Id)
            {
                setting = GetRecepitSettingOrEmpty(company.Id);
                receiptSettingCfop = GetDocObjTo(company, xmlDoc, inOrOut, false);
                var antiga = _companyService.GetByKeyTaxOne(doc.CompanyId);
                doc.CompanyId = company.Id;
                var mensagem = $"Alterada Entidade do documento devido à Validação CNPJ/CPF/IE/END. ENTIDADE. Documento foi recebido via SEFAZ e atualizado posteriormente via pasta. " +
                               $"Entidade de origem [{antiga.Id}] - [{antiga.Name}] " +
                               $"destino [{company.Id}] - [{company.Name}].";
                _histStore.AddHistoricBy(doc.Id, mensagem, doc.StatusEnum);
            }
            else
            {
                setting = GetRecepitSettingOrEmpty(doc.CompanyId);
            }
            // Unlike AddBy, the draft flag here comes only from the CFOP setting. Key, environment
            // and status are not touched.
            doc.XmlFile = xmlOriginal.ZipStr();
            doc.IsDocDate = receiptSettingCfop.IsDocDate;
            doc.IncludeDocument = DeveInserirDocumento(doc, setting);
            doc.Modelo = xmlDoc.Model.To<string>();
            var comments = new List<string>();
            if (!string.IsNullOrWhiteSpace(xmlDoc.InfAdFisco))
            {
                comments.Add(xmlDoc.InfAdFisco.Trim());
            }
            if (!string.IsNullOrWhiteSpace(xmlDoc.InfCpl))
            {
                comments.Add(xmlDoc.InfCpl.Trim());
            }
            doc.Comments = string.Join(" | ", comments.Distinct()).MaxLength(4000).Trim();
            doc.Serial = xmlDoc.Nf;
            doc.Serie = xmlDoc.SeriesStr;
            doc.IsDraft = receiptSettingCfop.Draft;
            doc.DocTypeId = receiptSettingCfop.DocType.To<int>();
            doc.XmlTypeEnum = xmlDoc.XmlType;
            PreencherTransportadoraDoXml(xmlDoc, doc);
            PreencherTomadorDestinatarioEValorCargaAverbacaoDoCte(xmlDoc, doc);
            // Update keeps the existing record Id, so existing history and children stay attached.
            doc.Update();
        }

        /// <summary>
        /// Chooses which XML party is stored as the partner. NfeDI400 and outputs where the company
        /// is the emitter use the destination. Inputs and the other outputs use the emitter. In
        /// each case CNPJ is preferred and CPF is the fallback. The address comes from the entity
        /// lookup parameters.
        /// </summary>
        public void AtualizarParceioDoXml(DocReceived docReceived, IXml xml)
        {
            var parametrosDeConsulta = ObterParametrosDeConsulta(GeneralSetting.GetSettingCurrent(), xml, docReceived.InOrOut);
            docReceived.EndEntidadeXml = parametrosDeConsulta.Endereco;

            if (xml.XmlType == XmlTypeEnum.NfeDI400)
            {
                docReceived.ParceiroXml = string.IsNullOrEmpty(xml.DestCnpj) ? xml.DestCpf : xml.DestCnpj;
                docReceived.NomeParceiroXml = string.IsNullOrEmpty(xml.DestName) ? string.Empty : xml.DestName;
                docReceived.IeParceiroXml = string.IsNullOrEmpty(xml.DestIe) ? string.Empty : xml.DestIe;
            }
            else if (docReceived.InOrOut == InOrOutEnum.Entrada)
            {
                docReceived.ParceiroXml = string.IsNullOrEmpty(xml.EmitterCnpj) ? xml.EmitterCpf : xml.EmitterCnpj;
                docReceived.NomeParceiroXml = string.IsNullOrEmpty(xml.EmitterName) ? string.Empty : xml.EmitterName;
                docReceived.IeParceiroXml = string.IsNullOrEmpty(xml.EmitterIe) ? string.Empty : xml.EmitterIe;
            }
            else
            {
                if (IsGeneralSettingEmitter())
                {
                    docReceived.ParceiroXml = string.IsNullOrEmpty(xml.DestCnpj) ? xml.DestCpf : xml.DestCnpj;
                    docReceived.NomeParceiroXml = string.IsNullOrEmpty(xml.DestName) ? string.Empty : xml.DestName;
                    docReceived.IeParceiroXml = string.IsNullOrEmpty(xml.DestIe) ? string.Empty : xml.DestIe;
                }
                else
                {
                    docReceived.ParceiroXml = string.IsNullOrEmpty(xml.EmitterCnpj) ? xml.EmitterCpf : xml.EmitterCnpj;
                    docReceived.NomeParceiroXml = string.IsNullOrEmpty(xml.EmitterName) ? string.Empty : xml.EmitterName;
                    docReceived.IeParceiroXml = string.IsNullOrEmpty(xml.EmitterIe) ? string.Empty : xml.EmitterIe;
                }
            }
        }

        /// <summary>
        /// Maps a model code to the file-name prefix. Unknown or null codes fall back to "NFe".
        /// </summary>
        public string ObterPrefixoModelo(string modelo)
        {
            switch (modelo)
            {
                // modelos NFe
                case "55":
                    return "NFe";
                case "65":
                    return "NFCe";
                case "99":
                    return "NFSe";
           
                // modelos Cte
                case "57":
                    return "CTe";
                case "67":
                    return "CTeOs";

                case "62":
                    return "NFcom";
                default:
                    return "NFe";
            }
        }

        /// <summary>
        /// Runs only when PDF archiving is on. The target path is folder + prefix + key + ".pdf",
        /// for example "CTe" + key + ".pdf" for model 57. The path returned by the print service is
        /// the one attached. Any error is written to the record's history, and the attachment is
        /// skipped.
        /// </summary>
        public void SalvarPdfNoDisco(DocReceived doc, ReceiptSetting setting)
        {
            if (!setting.ArquivarPdfNsu)
            {
                return;
            }

            string arquivoPdf;

            try
            {
                _fileService.CreateFolderIfNotExists(setting.ArquivoPdfNsuPath);
                var prefixo = ObterPrefixoModelo(doc.Modelo);
                arquivoPdf = Path.Combine(setting.ArquivoPdfNsuPath, prefixo + doc.KeyNfe + ".pdf");
                arquivoPdf = SERVICO_DE_IMPRESSAO.ObterArquivoPdf(doc, false, arquivoPdf);
            }
            catch (Exception e)
            {
                var msg = "Erro ao inserir arquivo PDF do documento no disco.\n " + e.Message;
                _histStore.AddHistoricBy(doc.Id, msg, doc.StatusEnum);
                return;
            }

            if (setting.AttachAuthorizedPdf)
            {
                SalvarAnexo(doc, arquivoPdf);
            }
        }

        /// <summary>
        /// Registers the source XML path as an attachment only when AttachAuthorizedXml is set.
        /// </summary>
        private void SalvarXmlNoDisco(DocReceived docReceived, string fileName, ReceiptSetting setting)
        {
            if (setting.AttachAuthorizedXml)
            {
                this.SalvarAnexo(docReceived, fileName);
            }
        }

        /// <summary>
        /// Empty paths are ignored. The path is split into directory, bare name and extension, and
        /// the date is stored without time.
        /// </summary>
        private void SalvarAnexo(DocReceived docReceived, string fileName)
        {
            if (string.IsNullOrEmpty(fileName))
            {
                return;
            }

            var attach = DBInvOne.CreateObject<DocReceivedAttach>();
            var fi = new FileInfo(fileName);
            attach.DocReceivedId = docReceived.Id;
            attach.CompanyId = docReceived.CompanyId;
            attach.FilePath = fi.DirectoryName;
            attach.FileName = Path.GetFileNameWithoutExtension(fi.Name);
            attach.FileExt = fi.Extension;
            attach.DateAdd = DateTime.Now.Date;
            attach.Add();
        }

        /// <summary>
        /// Runs only for CT-e XMLs with at least one of the two settings on. Referenced keys add
        /// one DocReferenced row per InfDocRef. Freight components call Add once per VPrest
        /// component.
        /// </summary>
        private void SaveDocReferenced(DocReceived docReceived, IXml xml, ReceiptSetting setting)
        {
            if ((!setting.GerarInformacoesDocReferenciado && !setting.GerarDespesasFrete) || !XmlTypeExtentions.IsCte(xml.XmlType))
            {
                return;
            }

            if (setting.GerarInformacoesDocReferenciado && xml.InfDocRef != null)
            {
                foreach (var infDocRef in xml.InfDocRef)
                {
                    var docref = DBInvOne.CreateObject<DocReferenced>();
                    docref.DocReceivedId = docReceived.Id;
                    docref.CompanyId = docReceived.CompanyId;
                    docref.KeyNfeRef = infDocRef.KeyDocReferenced;
                    docref.Add();
                }
            }

            if (setting.GerarDespesasFrete && xml.VPrest.Comp != null)
            {
                var docexpenses = DBInvOne.CreateObject<DocFretExpenses>();
                foreach (var infDocRef in xml.VPrest.Comp)
                {
                    docexpenses.DocReceivedId = docReceived.Id;
                    docexpenses.CompanyId = docReceived.CompanyId;
                    docexpenses.Description = infDocRef.xNome;
                    docexpenses.Value = infDocRef.vComp.ParseDecimalXml();
                    docexpenses.Add();
                }
            }

            // The record's own Id is stored as DocReferencedId, and the record is updated. This is
            // reached only when the early return above was not taken.
            docReceived.DocReferencedId = docReceived.Id;
            docReceived.Update();
        }

        /// <summary>
        /// Backfills stored records from their compressed XML. References and freight components
        /// are added only when none exist yet for the same company and record, so running it again
        /// does not duplicate them. Unlike SaveDocReferenced, it checks neither settings nor CT-e
        /// type, and every record gets DocReferencedId and an update even when nothing was added.
        /// </summary>
        public void AtualizarDocRef(List<DocReceived> docs)
        {
            foreach (var doc in docs)
            {
                var strXml = doc.XmlFile.UnZipStr();
                var xml = _xmlService.GetXml(strXml);
                if (!this.ExisteDocRef(doc))
                {
                    if (xml.InfDocRef != null && xml.InfDocRef.Any())
                    {
                        foreach (var infDocRef in xml.InfDocRef)
                        {
                            var docref = DBInvOne.CreateObject<DocReferenced>();
                            docref.DocReceivedId = doc.Id;
                            docref.CompanyId = doc.CompanyId;
                            docref.KeyNfeRef = infDocRef.KeyDocReferenced;
                            docref.Add();
                        }
                    }
                }

                if (!this.ExisteDocFret(doc))
                {
                    if (xml.VPrest.Comp != null && xml.VPrest.Comp.Any())
                    {
                        var docexpenses = DBInvOne.CreateObject<DocFretExpenses>();
                        foreach (var vPrest in xml.VPrest.Comp)
                        {
                            docexpenses.DocReceivedId = doc.Id;
                            docexpenses.CompanyId = doc.CompanyId;
                            docexpenses.Description = vPrest.xNome;
                            docexpenses.Value = vPrest.vComp.ParseDecimalXml();
                            docexpenses.Add();
                        }
                    }
                }
               
                doc.DocReferencedId = doc.Id;
                doc.Update();
            }
        }

        /// <summary>
        /// Filters by both company and record id. A null or empty result means false.
        /// </summary>
        private bool ExisteDocRef(DocReceived doc)
        {
            DocReferenced dReferenced = DBInvOne.CreateObject<DocReferenced>();
            var query = new TableQuery(dReferenced, false);
            query.Where.Add(new QueryParam(dReferenced.Collumns[DocReferenced.FieldsName.CompanyId], doc.CompanyId));
            query.Where.Add(new QueryParam(dReferenced.Collumns[DocReferenced.FieldsName.DocReceivedId], doc.Id));
            var list = dReferenced.FillCollection<DocReferenced>(query);
            if (list != null && list.Any())
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Same company and record filter as ExisteDocRef, applied to the freight-expense rows.
        /// </summary>
        private bool ExisteDocFret(DocReceived doc)
        {
            DocFretExpenses dReferenced = DBInvOne.CreateObject<DocFretExpenses>();
            var query = new TableQuery(dReferenced, false);
            query.Where.Add(new QueryParam(dReferenced.Collumns[DocFretExpenses.FieldsName.CompanyId], doc.CompanyId));
            query.Where.Add(new QueryParam(dReferenced.Collumns[DocFretExpenses.FieldsName.DocReceivedId], doc.Id));
            var list = dReferenced.FillCollection<DocFretExpenses>(query);
            if (list != null && list.Any())
            {
                return true;
            }
            return false;
        }
    }
}
