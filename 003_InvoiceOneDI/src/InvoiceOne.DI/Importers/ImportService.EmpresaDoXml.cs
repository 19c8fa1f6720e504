/*
 * Resolves which company an incoming XML belongs to, decides whether a received document should
 * become a marketing document, and shapes the target document before it is inserted. Event XMLs
 * are resolved through the stored authorized document with the same key, direction and
 * environment. Other XMLs are resolved through CPF/CNPJ/IE lookup parameters built by
 * ObterParametrosDaEntidade. DeveInserirDocumento depends on ObterConfiguracoesPorCfop, which
 * matches the XML CFOP against per-direction rules. GetNewGroupedTargetLine merges several lines
 * into one, and PreencherDadosImportacaoEmLote applies batch-import overrides to the header and
 * every line.
 */
using InvoiceOne.DI.Companies;
using InvoiceOne.DI.Events;
using InvoiceOne.DI.Exceptions;
using InvoiceOne.DI.Importers.Infra;
using InvoiceOne.DI.Importers.Xmls;
using InvoiceOne.DI.Processes;
using Nampula.DI;
using Nampula.DI.B1.BatchNumbers;
using Nampula.DI.B1;
using Nampula.DI.B1.Documents;
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using TaxOne.Tipos;
using TaxOne.Tipos.Log;
using static InvoiceOne.DI.Importers.Xmls.XmlTypeExtentions;

namespace InvoiceOne.DI.Importers
{
    public partial class ImportService
    {
        /// <summary>
        /// Does nothing when no batch data is given. Each override applies only when its value is
        /// set, so empty or zero values keep what the document already has.
        /// </summary>
        private void PreencherDadosImportacaoEmLote(Document doc, CompanySource companySource, DadosDeImportacaoEmLote dadosDeImportacao, ReceiptSetting settingReceiv, DocReceived docReceived)
        {
            if (dadosDeImportacao is null) return;
            var CondicaoDePagamento = dadosDeImportacao.CondicaoDePagamento.To<int>();
            // The payment condition applies only when it is non-zero and the setting allows
            // changing installments. Installments are recalculated with the new condition before
            // GroupNum is assigned.
            if (CondicaoDePagamento != default && settingReceiv.PermitirAlterarQtDeParcelas)
            {
                this.RecalcularParcelas(CondicaoDePagamento, settingReceiv, doc, companySource);
                doc.GroupNum = CondicaoDePagamento;
            }

            // Non-empty notes replace the document comments, truncated to 4000 characters and
            // trimmed.
            if (!string.IsNullOrEmpty(dadosDeImportacao.Observacoes))
                doc.Comments = dadosDeImportacao.Observacoes.MaxLength(4000).Trim();

            // Header-level user fields with a value are added as extra columns on the document.
            // Line-level ones are applied to every line in the loop below.
            var camposUsuariosCabecalho = dadosDeImportacao.CamposDeUsuario.Where(c => c.UserFieldTableEnum == UserTableTypeEnum.Document && !string.IsNullOrEmpty(c.UserFieldValue)).ToList();
            if (camposUsuariosCabecalho != null && camposUsuariosCabecalho.Any())
            {
                foreach (var campo in camposUsuariosCabecalho)
                {
                    var userField = this.ObterUserField(doc.DBName, doc.TableName, campo.UserFieldName);
                    userField.Value = campo.UserFieldValue;
                    doc.Collumns.Add(userField);
                }
            }

            var camposUsuario = dadosDeImportacao.CamposDeUsuario.Where(c => c.UserFieldTableEnum == UserTableTypeEnum.LineOfDocument && !string.IsNullOrEmpty(c.UserFieldValue)).ToList();

            // The posting date changes only when the flag is set and the date is later than
            // DateTime.MinValue.
            if (dadosDeImportacao.InformarDataLancamento && dadosDeImportacao.DataLancamento > DateTime.MinValue)
                doc.DocDate = dadosDeImportacao.DataLancamento;

            // Setting a due date discards any existing installments and resets Installmnt to 0.
            if (dadosDeImportacao.DataVencimento > DateTime.MinValue)
            {
                doc.DocDueDate = dadosDeImportacao.DataVencimento;
                if (doc.Installments != null && doc.Installments.Any())
                {
                    doc.Installments = new List<Installment>();
                    doc.Installmnt = 0;
                }
            }

            if (dadosDeImportacao.SlpCode.IsZeroOrNull() is false)
                doc.SlpCode = dadosDeImportacao.SlpCode;

            foreach (var line in doc.Lines)
            {
                // A usage override sets each line's usage and the document's MainUsage to the same
                // value, then reruns SetTaxInfo for that line.
                if (dadosDeImportacao.UsageId.HasValue)
                {
                    line.Usage = dadosDeImportacao.UsageId.Value;
                    doc.TaxExtension.MainUsage = line.Usage.ToString();
                    SetTaxInfo(doc, line, companySource, settingReceiv, docReceived);
                }

                line.WhsCode = string.IsNullOrEmpty(dadosDeImportacao.WhsCode) ? line.WhsCode : dadosDeImportacao.WhsCode;
                line.OcrCode = string.IsNullOrEmpty(dadosDeImportacao.OcrCode) ? line.OcrCode : dadosDeImportacao.OcrCode;
                line.OcrCode2 = string.IsNullOrEmpty(dadosDeImportacao.OcrCode2) ? line.OcrCode2 : dadosDeImportacao.OcrCode2;
                line.OcrCode3 = string.IsNullOrEmpty(dadosDeImportacao.OcrCode3) ? line.OcrCode3 : dadosDeImportacao.OcrCode3;
                line.OcrCode4 = string.IsNullOrEmpty(dadosDeImportacao.OcrCode4) ? line.OcrCode4 : dadosDeImportacao.OcrCode4;
                line.OcrCode5 = string.IsNullOrEmpty(dadosDeImportacao.OcrCode5) ? line.OcrCode5 : dadosDeImportacao.OcrCode5;
                line.SlpCode = dadosDeImportacao.SlpCode.IsZeroOrNull() ? line.SlpCode : dadosDeImportacao.SlpCode;

                if (camposUsuario != null && camposUsuario.Any())
                {
                    foreach (var campo in camposUsuario)
                    {
                        var userField = this.ObterUserField(doc.DBName, line.TableName, campo.UserFieldName);
                        userField.Value = campo.UserFieldValue;
                        line.Collumns.Add(userField);
                    }
                }
            }
        }

        /// <summary>
        /// When no CFOP rule applies, API-received records keep their current IncludeDocument.
        /// Otherwise the result is DocInEnabled, or IncluirDocNoSapPorOrigemProd when item-origin
        /// mode is on. When a CFOP rule matches, only IncluirDocNoSapPorCfop decides. For example:
        /// CFOP mode off, status Received, item-origin off and DocInEnabled true gives true.
        /// </summary>
        public bool DeveInserirDocumento(DocReceived docReceived, ReceiptSetting settingReceiv)
        {
            if (this.ObterConfiguracoesPorCfop(docReceived, settingReceiv) is false)
            {
                if (docReceived.StatusEnum == DocReceivedStatusEnum.DocReceivedApi)
                    return docReceived.IncludeDocument;

                if (settingReceiv.DocInUsageByItemSourceEnabled is false)
                    return settingReceiv.DocInEnabled;

                return settingReceiv.IncluirDocNoSapPorOrigemProd;
            }

            if (settingReceiv.IncluirDocNoSapPorCfop)
                return true;

            LOG.InfoFormat("O documento [{0}] não pode ser inserido pois o parâmetro Habilitar inclusão de documentos de marketing no SAP." +
                           "está desabilitado.", docReceived.KeyNfe);
            return false;
        }

        /// <summary>
        /// Returns false when CFOP mode is off. Otherwise it parses the stored XML, removes every
        /// "Item" from its CFOP, and compares the rest exactly with each rule of the same
        /// direction. The first equal rule returns true.
        /// </summary>
        private bool ObterConfiguracoesPorCfop(DocReceived docReceived, ReceiptSetting receiptSetting)
        {
            if (receiptSetting.DocInByCfopEnabled is false)
                return false;

            var xml = this.GetXmlProc(docReceived);

            foreach (var config in receiptSetting.Cfops.Where(c => c.InOrOutEnum == docReceived.InOrOut))
            {
                if (xml.Cfop.Replace("Item", "") == config.Cfop)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// The list must not be empty, because the first line is copied as the base. Prices are
        /// weighted by quantity: lines (qty 2, price 10) and (qty 3, price 20) give quantity 5 and
        /// price (20 + 60) / 5 = 16. LineTotal is a plain sum.
        /// </summary>
        public Line GetNewGroupedTargetLine(List<Line> targetLines, ReceiptSetting receiptSetting, DocReceived docReceived, Document document)
        {
            var newLine = new Line(targetLines.First());
            var additionalExpenses = new List<DocumentLinesAdditionalExpenses>();

            foreach (var item in targetLines)
                if (item.AdditionalExpenses != null && item.AdditionalExpenses.Any())
                    additionalExpenses.AddRange(item.AdditionalExpenses);

            var quantityFinal = targetLines.Sum(v => v.Quantity);
            // A zero total quantity is replaced by 1, so the weighted-price divisions below cannot
            // divide by zero.
            quantityFinal = quantityFinal == decimal.Zero ? decimal.One : quantityFinal;

            newLine.Quantity = quantityFinal;
            newLine.Price = targetLines.Sum(v => (v.Price * v.Quantity)) / quantityFinal;
            newLine.PriceBefDi = targetLines.Sum(v => (v.PriceBefDi * v.Quantity)) / quantityFinal;
            newLine.LineTotal = targetLines.Sum(v => v.LineTotal);

            if (additionalExpenses.Any())
            {
                // Expenses are merged per ExpnsCode with summed totals, and each merged expense
                // takes the new line's LineNum.
                var groupByExpnsCode = additionalExpenses
                                        .GroupBy(c => new { c.ExpnsCode })
                                        .Select(d => new DocumentLinesAdditionalExpenses
                                        {
                                            LineNum = newLine.LineNum,
                                            ExpnsCode = d.Key.ExpnsCode,
                                            LineTotal = d.Sum(x => x.LineTotal),
                                        }).OrderBy(c => c.DocEntry).ToList();

                newLine.AdditionalExpenses = groupByExpnsCode;
            }

            List<DocumentTaxAmount> taxAmounts = new List<DocumentTaxAmount>();
            var isFirst = true;
            // Batches of every line after the first are appended. The first line's batches are
            // whatever newLine already holds from the copy.
            foreach (var item in targetLines)
            {
                taxAmounts.AddRange(item.TaxAmounts);

                if (isFirst)
                    isFirst = false;

                else if (item.BatchNumbes.Any())
                    newLine.BatchNumbes.AddRange(item.BatchNumbes);
            }

            // Taxes are merged per StcCode. U_Base, U_PrecoMin, TaxSum and BaseSum are summed, and
            // every other field is taken from the first tax row in the group.
            var newGroupTaxAmounts = taxAmounts.GroupBy(c => new { c.StcCode })
                                .Select(x =>
                                {
                                    var model = x.FirstOrDefault() ?? new DocumentTaxAmount();
                                    return new DocumentTaxAmount()
                                    {
                                        DocEntry = model.DocEntry,
                                        Exempt = model.Exempt,
                                        TaxInPrice = model.TaxInPrice,
                                        U_Base = x.Sum(s => s.U_Base),
                                        U_Lucro = model.U_Lucro,
                                        U_Reducao1 = model.U_Reducao1,
                                        U_PrecoMin = x.Sum(s => s.U_PrecoMin),
                                        TaxSum = x.Sum(s => s.TaxSum),
                                        TaxRate = model.TaxRate,
                                        BaseSum = x.Sum(s => s.BaseSum),
                                        staType = model.staType,
                                        StaCode = model.StaCode,
                                        StcCode = model.StcCode,
                                        RelateType = model.RelateType,
                                        LineNum = model.LineNum,
                                        U_ReduICMS = model.U_ReduICMS,
                                        NonDdctPrc = model.NonDdctPrc,
                                    };
                                }).ToList();

            newLine.TaxAmounts = new List<DocumentTaxAmount>();
            newLine.TaxAmounts.AddRange(newGroupTaxAmounts);

            AtribuirGrupoDeCamposDeUsuarios(targetLines, newLine, receiptSetting, docReceived, document);

            return newLine;
        }

        /// <summary>
        /// Applies only line-level user fields configured for this document's XML type. B1SYS_IVAST
        /// and B1SYS_QtyPerTaxUoM are summed across lines and written in invariant culture. Every
        /// other field takes the first line's value. A failing field is logged at debug level and
        /// skipped.
        /// </summary>
        private void AtribuirGrupoDeCamposDeUsuarios(List<Line> linhasDoDocumento, Line novaLinha, ReceiptSetting receiptSetting, DocReceived docReceived, Document document)
        {
            if (receiptSetting.UserFields == null || receiptSetting.UserFields.Count <= 0)
                return;

            var userFields = receiptSetting.UserFields.Where(c => c.XmlTypeId == docReceived.XmlTypeId && c.UserFieldTableEnum == UserTableTypeEnum.LineOfDocument).ToList();

            if (!userFields.Any())
                return;

            foreach (var campo in userFields)
            {
                try
                {
                    var userField = this.ObterUserField(document.DBName, novaLinha.TableName, campo.UserFieldName);
                    decimal valor = 0;
                    if (campo.UserFieldName == "B1SYS_IVAST" || campo.UserFieldName == "B1SYS_QtyPerTaxUoM")
                    {
                        foreach (var linha in linhasDoDocumento)
                        {
                            valor += linha.Collumns[campo.UserFieldName].Value.To<string>().ParseDecimalXml();
                        }
                        userField.Value = valor.ToString(CultureInfo.InvariantCulture);
                        novaLinha.Collumns.Add(userField);
                        continue;
                    }
                    userField.Value = linhasDoDocumento.First().Collumns[campo.UserFieldName].Value.To<string>();
                    novaLinha.Collumns.Add(userField);
                }
                catch (Exception e)
                {
                    LOG.DebugFormat("Erro ao atribur valor do campo de usuário. Erro: " + e.Message);
                }
            }
        }

        /// <summary>
        /// Always reads the entity as for an input document. An 11-character CPF/CNPJ is treated as
        /// an individual.
        /// </summary>
        public bool EhPessoaFisica(string xmlString)
        {
            var xml = this._xmlService.GetXml(xmlString);

            ParametrosDeConsultaEntidade parametros = ObterParametrosDaEntidade(xml, InOrOutEnum.Entrada);
            return parametros.CpfCnpj.Length == 11;
        }

        /// <summary>
        /// Event XMLs resolve through the stored document and give Id 0 when none is found. For
        /// other XMLs, a failed lookup returns the Id of a new CompanySource that carries only
        /// TaxId1.
        /// </summary>
        public int GetCompanyFoundByEmail(string xmlString)
        {

            LOG.DebugFormat("Buscando a empresa do XML do Arquivo");

            var xml = this._xmlService.GetXml(xmlString);

            if (xml.XmlType.IsEvento())
                return this.ObterPorEvento(xml, InOrOutEnum.Entrada).Id;

            ParametrosDeConsultaEntidade parametros = ObterParametrosDaEntidade(xml, InOrOutEnum.Entrada);

            var result = _companyService.ObterEntidadePorCpfCnpjIe(parametros);

            if (result == null)
            {
                result = new CompanySource();
                result.TaxId1 = parametros.CpfCnpj;
            }

            return result.Id;
        }

        public bool CheckIfXmlIsValidByEmail(string xmlString)
        {
            return this._xmlService.ValidarXmlPorArquivo(xmlString);
        }

        /// <summary>
        /// The file is validated before it is read. isNfce is true only for NFC-e XMLs that are not
        /// outputs. For events, evento is true only for type "110111", and other event files are
        /// moved to the invalid-XML folder. The return value only says whether a company Id was
        /// found. A failed lookup on a non-event XML still hands back a CompanySource carrying the
        /// CPF/CNPJ and IE.
        /// </summary>
        public bool WasCompanyFound(string fileName, out CompanySource companySource, out bool evento, out bool isNfce, InOrOutEnum inOrOut)
        {
            evento = false;
            LOG.DebugFormat("Buscando a empresa do XML do Arquivo : [{0}]", fileName);

            /*Verifica se o arquvio é valido antes de iniciar o processo*/
            CheckIfXmlIsValid(fileName);

            var fileXml = _fileService.Read(fileName);
            var xml = this._xmlService.GetXml(fileXml);
            isNfce = xml.IsNfce && inOrOut != InOrOutEnum.Saida;
            if (xml.XmlType.IsEvento())
            {
                companySource = ObterPorEvento(xml, inOrOut);

                evento = xml.TipoEvento == "110111";

                if (!evento)
                {
                    var destination = _fileService.MoveToNotValidXml(fileName);
                    LOG.DebugFormat("Arquivo não é um evento de cancelamento.\n" +
                    "Arquivo movido para : " + destination);
                }

                return companySource.Id != 0;
            }

            ParametrosDeConsultaEntidade parametros = ObterParametrosDaEntidade(xml, inOrOut);
            var entity = this._companyService.ObterEntidadePorCpfCnpjIe(parametros);

            if (entity == null)
            {
                entity = new CompanySource();
                entity.TaxId1 = parametros.CpfCnpj;
                entity.TaxId2 = parametros.InscricaoEstadual;
            }

            companySource = entity;

            return companySource.Id != 0;
        }

        /// <summary>
        /// Returns true only for event XMLs of type "110111". Other event files are moved to the
        /// invalid-XML folder. Non-event files return false and stay where they are.
        /// </summary>
        public bool DocEvento(string fileName)
        {
            bool evento = false;
            LOG.DebugFormat("Buscando a empresa do XML do Arquivo : [{0}]", fileName);

            /*Verifica se o arquvio é valido antes de iniciar o processo*/
            CheckIfXmlIsValid(fileName);

            var fileXml = _fileService.Read(fileName);
            var xml = this._xmlService.GetXml(fileXml);
            if (xml.XmlType.IsEvento())
            {
                evento = xml.TipoEvento == "110111";
                if (!evento)
                {
                    var destination = _fileService.MoveToNotValidXml(fileName);
                    LOG.DebugFormat("Arquivo não é um evento de cancelamento.\n" +
                    "Arquivo movido para : " + destination);
                }
            }
            return evento;
        }

        /// <summary>
        /// Matches key, direction and environment, and takes the first hit. When nothing matches it
        /// returns a CompanySource with Id 0 instead of null, which callers read as "not found".
        /// </summary>
        private CompanySource ObterPorEvento(IXml xml, InOrOutEnum inOrOut)
        {
            var isOutput = inOrOut == InOrOutEnum.Saida;

            //Busca a nota para o mesmo ambiente do xml buscado
            DocReceived docReceived = DBInvOne.CreateObject<DocReceived>();
            TableQuery query = new TableQuery(docReceived, false);
            query.Where.Add(new QueryParam(docReceived.Collumns[DocReceived.FieldsName.KeyNfe], xml.ChNFe));
            query.Where.Add(new QueryParam(docReceived.Collumns[DocReceived.FieldsName.IsOutput], isOutput));
            query.Where.Add(new QueryParam(docReceived.Collumns[DocReceived.FieldsName.EnvironmentId], xml.TpAmb));
            var doc = docReceived.FillCollection<DocReceived>(query).FirstOrDefault();

            if (doc is null)
            {
                LOG.DebugFormat("Não encontrado documento autorizado para o evento "+xml.ChNFe);
                return new CompanySource { Id = 0 };
            }

            var companySource = _companyService.GetByKeyTaxOne(doc.CompanyId);

            return companySource;
        }

        /// <summary>
        /// Same query as ObterPorEvento, but a missing document throws instead of returning an
        /// empty result.
        /// </summary>
        private DocReceived ObterDocPorEvento(IXml xml, InOrOutEnum inOrOut)
        {
            var isOutput = inOrOut == InOrOutEnum.Saida;

            //Busca a nota para o mesmo ambiente do xml buscado
            DocReceived docReceived = DBInvOne.CreateObject<DocReceived>();
            TableQuery query = new TableQuery(docReceived, false);
            query.Where.Add(new QueryParam(docReceived.Collumns[DocReceived.FieldsName.KeyNfe], xml.ChNFe));
            query.Where.Add(new QueryParam(docReceived.Collumns[DocReceived.FieldsName.IsOutput], isOutput));
            query.Where.Add(new QueryParam(docReceived.Collumns[DocReceived.FieldsName.EnvironmentId], xml.TpAmb));
            var doc = docReceived.FillCollection<DocReceived>(query).FirstOrDefault();

            if (doc is null)
            {
                throw new Exception("Não encontrado documento autorizado para o evento " + xml.ChNFe);
            }


            return doc;
        }

        /// <summary>
        /// Uses the lookup that returns every matching entity, and is true when there is at least
        /// one.
        /// </summary>
        public bool ExisteEntidade(ParametrosDeConsultaEntidade parametros)
        {
            var result = _companyService.ObterEntidadesPorCpfCnpjIe(parametros);

            if (result.Count > 0)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Re-reads each stored XML and copies NatOp only when it is not empty. Every record is
        /// updated whether or not NatOp changed.
        /// </summary>
        public void AtualizarNatOp(List<DocReceived> docs)
        {
            foreach (var doc in docs)
            {
                var xmlString = doc.XmlFile.UnZipStr();
                var xml = _xmlService.GetXml(xmlString);

                if (!string.IsNullOrEmpty(xml.NatOp.MaxLength(100)))
                    doc.NatOp = xml.NatOp;

                doc.Update();
            }
        }

        /// <summary>
        /// Builds the lookup from the current general setting, and blanks the IE when
        /// NotSearchForIe is set, so matching then relies on CPF/CNPJ.
        /// </summary>
        private static ParametrosDeConsultaEntidade ObterParametrosDaEntidade(IXml xml, InOrOutEnum inOrOut)
        {
            var generalSetting = GeneralSetting.GetSettingCurrent();
            var parametros = ObterParametrosDeConsulta(generalSetting, xml, inOrOut);
            if (generalSetting.NotSearchForIe) parametros.InscricaoEstadual = string.Empty;
            return parametros;
        }
    }
}
