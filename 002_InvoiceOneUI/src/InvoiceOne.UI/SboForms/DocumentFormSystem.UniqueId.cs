/*
 * Holds the item, column and data-source identifiers of the document form, plus the helpers that
 * read the open document, build its export declaration, fill the target-operation and status
 * combos, and open the importer and follow-up windows. Most readers try the saved record in the
 * database first and fall back to the form's line matrix or data sources when the document is not
 * saved or the lookup fails. Handlers are routed by FormSystemEvent attributes keyed on item IDs.
 * FormatTargetOperation defines the codes 1 to 3 that FillTargetOperation later writes into the
 * operation data source. The _formImportIsOpen flag links ShowImportFormForAllLines with
 * FormActivate.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using InvoiceOne.DI;
using InvoiceOne.DI.Processes;
using InvoiceOne.DI.Settings;
using SAPbouiCOM;
using TaxOne.DI;
using TaxOne.DI.DeclaracaoExportacoes;
using TaxOne.Tipos;
using TaxOne.UI.Permissoes;
using Application = System.Windows.Forms.Application;
using BoEventTypes = Nampula.UI.BoEventTypes;
using ItemEvent = Nampula.UI.ItemEvent;
using TaxOne.DI.Entidades;
using Nampula.UI;
using Nampula.DI.B1.Documents;
using BoFormMode = SAPbouiCOM.BoFormMode;
using BoMessageTime = SAPbouiCOM.BoMessageTime;
using BoStatusBarMessageType = SAPbouiCOM.BoStatusBarMessageType;
using ComboBox = SAPbouiCOM.ComboBox;
using EditText = SAPbouiCOM.EditText;

namespace InvoiceOne.UI.SboForms
{
    public abstract partial class DocumentFormSystem : FormSystem
    {
        /// <summary>
        /// Static, so one ProcessService instance is created for the type and shared by every
        /// document form.
        /// </summary>
        private static readonly ProcessService ProcService = new ProcessService();

        /// <summary>
        /// Item UIDs, column UIDs and data-source names of the document form. Some values repeat
        /// under two names: CARD_CODE and ITM_CARD_CODE are both "4", and itmLineGrid and
        /// LINHAS_DO_DOCUMENTO_GRID are both "38". The methods below also use several of these
        /// values as literals ("38", "110", "1", "3", "cmbOperac", "m_lOpera", "2001", "2035"), so
        /// changing a constant here does not change those uses.
        /// </summary>
        public struct UniqueId
        {
            public const string BOTAO_ENDERECO = "ButtonAddr";
            public const string TIPO_LOGRADOURO_ADDRESS = "10000001";
            /// <summary>
            /// Change_CardCodeOrBusinessPlace reads the partner code through this UID, while its
            /// VALIDATE attribute uses the same value as a literal.
            /// </summary>
            public const string CARD_CODE = "4";
            public const string BUTTON_CANCEL_ADDRESS = "10000002";
            public const string COLLUMN_ADDRESS = "10000003";
            /// <summary>
            /// Same value as COLLUMN_ADDRESS just above.
            /// </summary>
            public const string RUA_ADDRESS = "10000003";
            public const string RUA_NUM_ADDRESS = "10000005";
            public const string COMPLEMENTO_ADDRESS = "10000007";
            public const string CEP_ADDRESS = "10000013";
            public const string BAIRRO_ADDRESS = "10000009";
            public const string CIDADE_ADDRESS = "10000011";
            public const string ESTADO_ADDRESS = "10000017";
            public const string MUNICIPIO_ADDRESS = "10000015";
            public const string PAIS_ADDRESS = "10000019";
            public const string ITEM_ADRRESS = "100000003";
            public const string addr2 = "92";

            /// <summary>
            /// Folder na guia totais para a Invoice One
            /// </summary>
            public const string ITM_ITEM_FOLDER = "112";
            public const string ITM_CARD_CODE = "4";
            /// <summary>
            /// Business place combo; Change_CardCodeOrBusinessPlace reads its selected value as the
            /// ID passed to FillTargetOperation.
            /// </summary>
            public const string ITM_BUSINESS_PLACE = "2001";
            public const string dataSourceCardCode = "m_cardcode";

            /// <summary>
            /// Folder na guia totais para o Imposto Trace
            /// </summary>
            public const string itmTaxFolder = "2013";

            /// <summary>
            /// Linha do combo relativa ao Imposto One
            /// </summary>
            public const string itmInvOneFolder = "Inv_Nfe";

            /// <summary>
            /// Grid na guia de linhas, contendo as linhas do documento
            /// </summary>
            public const string itmLineGrid = "38";

            /// <summary>
            /// Item do grid da guia Pagamentos
            /// </summary>
            public const string itmGridPay = "grdPay";

            /// <summary>
            /// Botão para visualizar o xml
            /// </summary>
            public const string itmViewer = "itmView";

            /// <summary>
            /// Botão para criar a nota pela nfeletronica
            /// </summary>
            public const string itmCreate = "itmCre";

            /// <summary>
            /// Botão para cancelar a nota
            /// </summary>
            public const string itmCancel = "itmCan";

            /// <summary>
            /// Level do Folder
            /// </summary>
            public const int PANEL_LEVEL_INV_ONE_FOLDER = 29;

            /// <summary>
            /// Datasource Pagamentos
            /// </summary>
            public const string DTPay = "DTPay";

            /// <summary>
            /// Botão da Linha para importar
            /// </summary>
            public const string btnImportLine = "btnImpTax";
            public const string btnImportDoc = "btnIpDoc";

            /// <summary>
            /// Botão para Exportar as Configurações de Perfil
            /// </summary>
            public const string btnExport = "btnExDoc";

            /// <summary>
            /// Label da referencia da nota de entrada
            /// </summary>
            public const string itmRefNfeLabel = "lblRe1";

            /// <summary>
            /// Label da Refenrencia Protocolo da Nfe
            /// </summary>
            public const string itmRefProtocolNfeLabel = "lblProtoc";

            /// <summary>
            /// Text Editor Referenecia do Protocolo da Nfe
            /// </summary>
            public const string itmRefProtocolNfeEditText = "txtProto1";

            /// <summary>
            /// DataSource referencia Protocolo da Nfe
            /// </summary>
            public const string dataSourceProtocolNfe = "m_protocol";

            /// <summary>
            /// Label da Referencia do Numero do Lote da Nfe
            /// </summary>
            public const string itmRefBatchNfeLabel = "lblbatch";

            /// <summary>
            /// Edit do Lote da nota da Nfe
            /// </summary>
            public const string itmRefBatchNfeEditText = "txtBatch";

            /// <summary>
            /// DataSource do Lote da Nfe
            /// </summary>
            public const string dataSourceBatchNfe = "m_batch";

            /// <summary>
            /// Label da referencia do Tipo de Retirada da Nfe
            /// </summary>
            public const string itmRefRetiradaNfeLabel = "lblRetirad";

            /// <summary>
            /// Combo do tipo de Retirad da Nfe
            /// </summary>
            public const string itmRefRetiradaNfeComboBox = "cmbRetirad";

            /// <summary>
            /// DataSource
            /// </summary>
            public const string DataSourceRetiradaNfe = "m_retirad";

            /// <summary>
            /// Edit da Referencia da nota de entrada
            /// </summary>
            public const string itmRefNfeEditText = "txtRef";

            /// <summary>
            /// Botão Editar da Referencia da Nota de Entrada
            /// </summary>
            public const string itmRefNfeEditButton = "cmdRef";

            /// <summary>
            /// Botão para Relatorio DANFE
            /// </summary>
            public const string itmRefDanfeEditButton = "cmdDanfe";

            /// <summary>
            /// Botão Carta de Correção
            /// </summary>
            public const string itmRefNfeCartaCorrecao = "itmCC";

            /// <summary>
            /// Botão Desabilitar ou Habilitar NF-e no Sap
            /// </summary>
            public const string itmDisablingForm = "cmdDisable";

            /// <summary>
            /// Botão Recarregando
            /// </summary>
            public const string itmRefRefreshEditButton = "cmdRefresh";

            /// <summary>
            /// Botão Cancelar
            /// </summary>
            public const string cencelItem = "btnCnc";

            /// <summary>
            /// Botão Re-Enviar
            /// </summary>
            public const string resendItem = "btnRsd";

            #region Sefaz

            /// <summary>
            /// Label da referencia do Sefaz de saida
            /// </summary>
            public const string itmRefSefazLabel = "lblSefaz";

            /// <summary>
            /// Edit da Referencia do Sefaz da nota de entrada
            /// </summary>
            public const string itmRefSefazEditText = "txtSefaz";

            /// <summary>
            /// DataSource do Sefaz
            /// </summary>
            public const string DataSourceSefazText = "m_Sefaztxt";

            #endregion
            /// <summary>
            /// DataSource da referencia
            /// </summary>
            public const string DataSourceRefNfe = "m_ref";

            /// <summary>
            /// DataSource Referencias (Objetos) da NFe e NFCe Quando for Substituição
            /// </summary>
            public const string DataSourceRefObj = "m_refOb";

            /// <summary>
            /// Botão Escolher Refrerencia da NFe de Entrada
            /// </summary>
            public const string itmChooseRef = "chsRef_m";

            #region Chave NF-e

            /// <summary>
            /// Label da Chave da Nfe
            /// </summary>
            public const string keyNfeLabel = "lblkeyNfe";

            /// <summary>
            /// Edit da Chave da Nfe
            /// </summary>
            public const string itemkeyNfeEditText = "txtKeyNfe";

            public const string DataSourceKeyNfe = "m_keyNfe";

            #endregion
            #region Exportação
            /// <summary>
            /// Label ExpPlace
            /// </summary>
            public const string itmExpPlaceStatic = "lblExpP";

            /// <summary>
            /// Label ExpDespPlace
            /// </summary>
            public const string itmExpDespPlaceStatic = "lblExpDesp";

            /// <summary>
            /// Text Editor ExpPLace
            /// </summary>
            public const string itmExpPlaceEditText = "txtExpP";

            /// <summary>
            /// Text Editor ExpDespPlace
            /// </summary>
            public const string itmExpDespPlaceEditText = "txtExpDesp";

            /// <summary>
            /// DataSource ExpPlace
            /// </summary>
            public const string ExpPlaceDataSource = "m_pExp";

            /// <summary>
            /// DataSource ExpDespPlace
            /// </summary>
            public const string ExpPlaceDespDataSource = "m_pExpDesp";

            /// <summary>
            /// Label da UF do Local de Embarque
            /// </summary>
            public const string itmExpPlaceStateStatic = "lblExpPUf";

            /// <summary>
            /// Edit da UF do Local de Embarque
            /// </summary>
            public const string ItmExpPlaceStateEditText = "txtExpPUf";

            /// <summary>
            /// DataSource da UF do Local de Embarque
            /// </summary>
            public const string ExpPlaceStateDataSource = "m_pExpUf";
            #endregion
            #region Operação da Nota
            /// <summary>
            /// Combobox do Campo Status do Documento
            /// </summary>
            public const string ItmDocStatus = "81";
            #endregion
            #region Ambiente
            /// <summary>
            /// Label do Ambiente
            /// </summary>
            public const string itmAmbienteStatic = "lblAmb";
            /// <summary>
            /// EditText do Ambiente
            /// </summary>
            public const string itmAmbienteEditText = "txtAmb";
            #endregion


            /// <summary>
            /// Visualizar Acompanhamento Envio Nota
            /// </summary>
            public const string ViewFollowUp = "btnFup";

            /// <summary>
            /// Visualiza XML do documento
            /// </summary>
            public const string itmVisualizarXml = "cmdViewXml";
            /// <summary>
            /// Estornar Documento de Entrada
            /// </summary>
            public const string itmEstornar = "cmdEstorn";
            /// <summary>
            /// Tipo de Emissão do Documento Eletrônico
            /// </summary>
            public const string itmTipoEmissao = "cmdTpEmis";

            /// <summary>
            /// Botão para Enviar o Documento por Email
            /// </summary>
            public const string btnSendEmail = "btnEmail";


            /// <summary>
            /// Botão Ficha Conteúdo Importação (FCI)
            /// </summary>
            public const string btnFci = "btTFci2";

            #region Operação da Nota

            /// <summary>
            /// Label da Operação do Documento
            /// </summary>
            public const string itmLocalOperacaoNfeLabel = "lblOperac";

            /// <summary>
            /// DataSource da Operação do Documento
            /// </summary>
            public const string DataSourceLocalOperacaodaNfe = "m_lOpera";

            /// <summary>
            /// Combobox da Operação do Documento
            /// </summary>
            public const string itmLocalOperacaoNfeComboBox = "cmbOperac";
            #endregion
            /// <summary>
            /// The COMBO_SELECT handler on Change_CardCodeOrBusinessPlace listens on this item
            /// through the literal "2035".
            /// </summary>
            public const string itmSeqCode = "2035";

            #region Status da Nota

            /// <summary>
            /// Label do Status do Documento
            /// </summary>
            public const string itmStatusNfeLabel = "lbStatus";

            /// <summary>
            /// Combobox do Campo Status do Documento
            /// </summary>
            public const string itmStatusNfeComboBox = "cmbStatus";

            /// <summary>
            /// DataSource do Status do Documento
            /// </summary>
            public const string DataSourceStatusDaNfe = "dtStatus";

            #endregion

            #region Colunas Padrão do SAP
            /// <summary>
            /// Coluna de número da linha na grid
            /// </summary>
            public const string lineNumColunmIndex = "110";

            /// <summary>
            /// Coluna de código na grid
            /// </summary>
            public const string itemCodeColunmIndex = "1";

            /// <summary>
            /// Coluna de descrição na grid
            /// </summary>
            public const string itemDescriptionColunmIndex = "3";
            #endregion

            public const string STATUS_DO_ENVIO_LABEL = "itmSedNLbl";

            public const string CANCELAR_STATUS_DE_ENVIO_BUTTON = "itmSedNCnl";

            /// <summary>
            /// Same value as itmLineGrid; GetLines and GetLine also reach this grid through the
            /// literal "38".
            /// </summary>
            public const string LINHAS_DO_DOCUMENTO_GRID = "38";

            /// <summary>
            /// Campo comentario do documento
            /// </summary>
            public const string COMMENTS_EDIT = "16";

            public const string ENDERECO_ENTREGA_LBL = "endEntLbl";
            public const string ENDERECO_ENTREGA_TEXT = "endEntT";
            public const string ENDERECO_ENTREGA_DTS = "endEntDts";
            public const string ENDERECO_ENTREGA_BUTTON = "endEntBt";
        }

        #region Métodos

        /// <summary>
        /// Returns the document's lines and prefers the saved record: when the form's DocEntry is
        /// non-empty, not zero and found, the lines come from the database. Any exception on that
        /// path is swallowed, and the method then falls through to the line matrix, as it does for
        /// an unsaved form.
        /// </summary>
        private List<Line> GetLines()
        {
            try
            {
                var docEntry = GetDocFieldValue<string>(Document.FieldsName.DocEntry);
                Document document = new Document(Program.GetCompanyDb(), DocType);
                if (!string.IsNullOrEmpty(docEntry) && !docEntry.IsZeroOrNull() && document.GetByKey(docEntry.To<int>()))
                {
                    document.FillLines(false);
                    return document.Lines;
                }
            }
            catch
            {
                // ignored
            }

            // The fallback needs the line matrix; if item "38" is not a Matrix, the localized
            // exception ends the method.
            var matrix = (GetItem("38").Specific as Matrix) ?? throw new Exception(_t.T("ExceptionMetodoRetornouNuloGrid"));

            var lines = new List<Line>();
            // Rows are 1-based and the loop stops before RowCount, so the last matrix row is never
            // read: with RowCount 4, rows 1 to 3 become lines.
            for (var row = 1; row < matrix.RowCount; row++)
            {
                var line = new Line(Program.GetCompanyDb(), DocType)
                {
                    DocEntry = GetLineFieldValue<int>(Line.FieldsName.DocEntry, row),
                    LineNum = GetLineFieldValue<int>(Line.FieldsName.LineNum, row),
                    ItemCode = GetLineFieldValue<string>(Line.FieldsName.ItemCode, row).Trim(),
                    Dscription = GetLineFieldValue<string>(Line.FieldsName.Dscription, row).Trim(),
                    LineTotal = GetLineFieldValue<decimal>(Line.FieldsName.LineTotal, row),
                    Quantity = GetLineFieldValue<decimal>(Line.FieldsName.Quantity, row),
                };

                try
                {
                    // Totals and quantities read from the grid are divided by 1,000,000; a value
                    // of 25000000 read for LineTotal becomes 25.
                    line.LineTotal /= 1000000;
                    line.Quantity /= 1000000;
                }
                catch (Exception) { }

                lines.Add(line);
            }
            return lines;
        }

        /// <summary>
        /// Keeps _declaracaoExportacao in step with documentoSAP. The cached declaration is reused
        /// only while all its items belong to the first line's DocEntry. Otherwise the method loads
        /// the declaration that already holds an item for this entry and object type, or creates a
        /// new one for the company. Each document line with no item of the same LineNum and
        /// ItemCode then gets a new item.
        /// </summary>
        private void CreateOrUpdateDeclaracaoExportacao(SettingCompany company, Document documentoSAP)
        {
            // A document without lines leaves the cached declaration as it is.
            if (documentoSAP.Lines.IsEmpty()) { return; }

            if (_declaracaoExportacao != null)
            {
                // An item with another DocEntry means the cache belongs to a different document,
                // so it is dropped and looked up again below.
                if (_declaracaoExportacao.Itens.Any(v => v.DocEntry != documentoSAP.Lines.First().DocEntry))
                {
                    _declaracaoExportacao = null;
                }
            }

            if (_declaracaoExportacao == null)
            {
                // A draft is matched by the document's own DocEntry and a saved document by its
                // first line's DocEntry. DocType -13 is searched as object type 13; any other type
                // is used as is.
                var docEntry = IsDraft() ? documentoSAP.DocEntry : documentoSAP.Lines.First().DocEntry;
                var objType = DocType.To<int>() == -13 ? 13 : DocType.To<int>();
                var declaracaoExportacaoItem =
                    TaxOne.DI.DBTaxOne.GetAll<DeclaracaoExportacaoItens>(
                        new KeyValuePair<string, object>(
                            DeclaracaoExportacaoItens.FieldsName.DocEntry, docEntry),
                        new KeyValuePair<string, object>(
                            DeclaracaoExportacaoItens.FieldsName.ObjType, objType)).FirstOrDefault();

                // With no item for this document yet, an empty declaration is started for the
                // company's entity; otherwise the whole declaration that the found item belongs to
                // is loaded.
                if (declaracaoExportacaoItem == null)
                {
                    _declaracaoExportacao = TaxOne.DI.DBTaxOne.CreateObject<TaxOne.DI.DeclaracaoExportacoes.DeclaracaoExportacao>();
                    _declaracaoExportacao.EntidadeId = company.CompanyId;
                }
                else
                {
                    _declaracaoExportacao = TaxOne.DI.DBTaxOne.GetByKey<TaxOne.DI.DeclaracaoExportacoes.DeclaracaoExportacao>(
                        declaracaoExportacaoItem.DeclaracaoExportacaoId,
                        _t.T("DescricaoDeclaracaoExportacao")); 
                }
            }
                        
            foreach (var line in documentoSAP.Lines)
            {
                // A line counts as present when an item has the same LineNum and ItemCode. In that
                // case the header DocDate is written to every item of the declaration, not only
                // the matched one, and no item is added.
                if (_declaracaoExportacao.Itens.Any(v => v.LineNum == (decimal)line.LineNum
                        && v.ItemCode == line.ItemCode))
                {
                    _declaracaoExportacao.Itens
                        .ForEach(c => { c.DocDate = documentoSAP.DocDate; });
                    continue;
                }

                // A new item copies entry, object type, line number, item, description, total and
                // quantity (as qExport) from the line and takes the header DocDate.
                _declaracaoExportacao.Itens
                .Add(new DeclaracaoExportacaoItens()
                {
                    DocEntry = line.DocEntry,
                    ObjType = line.ObjType.To<int>(),
                    LineNum = line.LineNum,
                    ItemCode = line.ItemCode,
                    ItemName = line.Dscription,
                    LineTotal = line.LineTotal,
                    qExport = line.Quantity,
                    DocDate = documentoSAP.DocDate,
                });
            }
        }

        /// <summary>
        /// Opens the importer for all lines of the current document and waits for it to close. The
        /// company comes from the business place when SeqCode is -1 and from GetCompany otherwise.
        /// The document is read from drafts or from saved documents according to IsDraft.
        /// </summary>
        private void ShowImportFormForAllLines(object pTest)
        {
            try
            {
                // Returns silently when CanShowOption refuses, because the status bar already
                // shows the reason.
                if (!CanShowOption()) { return; }

                var sequence = GetDocFieldValue<int>(Document.FieldsName.SeqCode);
                var businessPlaceId = GetDocFieldValue<int>(Document.FieldsName.BPLId);
                var settingCompany = sequence == -1 ? _serviceService.GetCompany(Program.GetCompanyDb(), businessPlaceId) : GetCompany();

                var document = IsDraft() ? GetDocDraft() : GetDocument();
                _formImportAllLines = new frmImporterAllLines(document, settingCompany);

                // The importer is shown modeless; _formImportIsOpen lets FormActivate warn the
                // user while it stays open.
                _formImportAllLines.Show();
                _formImportIsOpen = true;

                // Polls every 100 ms and pumps the message queue with DoEvents, so this call
                // blocks until the importer is hidden while the windows stay responsive.
                do
                {
                    System.Threading.Thread.Sleep(100);
                    Application.DoEvents();

                } while (_formImportAllLines.Visible);

                // Cleared only after the importer is no longer visible.
                _formImportIsOpen = false;
                var result = _formImportAllLines.DialogResult;
            }
            catch (Exception ex)
            {
                ShowMessageError(ex);
            }
        }


        /// <summary>
        /// Evento ativado quando o documento é ativado.
        /// </summary>
        /// <param name="pEvent">Evento do SAP</param>
        /// <param name="bubleevent">Bubble</param>
        [FormSystemEvent(EventType = BoEventTypes.et_FORM_ACTIVATE)]
        public void FormActivate(ItemEvent pEvent, bool bubleevent)
        {
            try
            {
                // verificando se pode criar os itens da nota, pode não criar no caso de ser nota pre-lançada
                if (DontCreateItemsForDraft())
                    return;

                // Activating the document form while the importer is open shows a status-bar error
                // but does not stop the activation.
                if (_formImportIsOpen)
                    SboApp.StatusBar.SetText(_t.T("StatusFormularioAberto"), BoMessageTime.bmt_Medium, BoStatusBarMessageType.smt_Error);
            }
            catch (Exception ex)
            {
                ShowMessageError(ex);
            }
        }

        /// <summary>
        /// Builds a Line for the first selected matrix row. DocEntry comes from row 0 of the header
        /// DB data source whose name is "O" plus the table suffix of DocType, and LineNum, ItemCode
        /// and description come from columns "110", "1" and "3". Having no selection, or no matrix,
        /// throws a localized exception. A missing line-number value gives LineNum 0.
        /// </summary>
        private Line GetLine()
        {
            var matrix = GetItem("38").Specific as Matrix;
            var row = matrix?.GetNextSelectedRow(0) ?? -1;
            if (row == -1)
            {
                throw new Exception(_t.T("ExceptionLinhaNaoSelecionada"));
            }

            var line = new Line(Program.GetCompanyDb(), DocType)
            {
                DocEntry = FormBind.DataSources.DBDataSources.Item("O" + DocumentObjectType.GetTableNameSufix(DocType))
                    .GetValue(Line.FieldsName.DocEntry, 0)?.To<int>() ?? 0,
                LineNum = (((matrix?.GetCellSpecific("110", row)) as EditText)?.Value?.To<int>()).GetValueOrDefault(),
                ItemCode = ((matrix?.GetCellSpecific("1", row)) as EditText)?.Value?.To<string>()
                    .SafeTrim(),
                Dscription = ((matrix?.GetCellSpecific("3", row)) as EditText)?.Value?.To<string>()
                    .SafeTrim()
            };

            return line;
        }

        /// <summary>
        /// A DocEntry of 0 (form not saved yet) returns an empty Document without a query;
        /// otherwise the document of DocType is loaded with its lines.
        /// </summary>
        private Document GetDocument()
        {
            var docEntry = GetDocFieldValue<int>(Line.FieldsName.DocEntry);
            if (docEntry == 0)
            {
                return new Document();
            }

            var document = Nampula.DI.B1.Helpers.B1Helper.GetDocument(docEntry, DocType, Program.GetCompanyDb());
            document.FillLines(false);
            return document;
        }

        /// <summary>
        /// Unlike GetDocument there is no zero check: the entry is always looked up among drafts
        /// and its lines filled.
        /// </summary>
        private Document GetDocDraft()
        {
            var document = Nampula.DI.B1.Helpers.B1Helper.GetDocument(GetDocFieldValue<int>(Line.FieldsName.DocEntry),
                eDocumentObjectType.oDrafts, Program.GetCompanyDb());
            document.FillLines(false);
            return document;
        }

        /// <summary>
        /// Guard for actions that need an editable form: find and print modes show a status-bar
        /// error and return false.
        /// </summary>
        private bool CanShowOption()
        {
            if (IsFindModeForm() || IsPrintFormMode())
            {
                SboApp.StatusBar.SetText(_t.T("StatusBarModoFormularioNaoEditavel"), BoMessageTime.bmt_Medium, BoStatusBarMessageType.smt_Error);
                return false;
            }
            return true;
        }      
        private bool IsFindModeForm()
        {
            return FormBind.Mode == BoFormMode.fm_FIND_MODE;
        }

        private bool IsPrintFormMode()
        {
            return FormBind.Mode == BoFormMode.fm_PRINT_MODE;
        }

        /// <summary>
        /// Runs after the SeqCode combo ("2035") or the business-place combo ("2001") changes, or
        /// after the partner code ("4") validates. It calls FillLocalRetirada and then recomputes
        /// the target operation from the current partner and business place.
        /// </summary>
        [FormSystemEvent(EventType = BoEventTypes.et_COMBO_SELECT, BeforeAction = false, ItemID = "2035")]
        [FormSystemEvent(EventType = BoEventTypes.et_VALIDATE, BeforeAction = false, ItemID = "4")]
        [FormSystemEvent(EventType = BoEventTypes.et_COMBO_SELECT, BeforeAction = false, ItemID = "2001")]
        public void Change_CardCodeOrBusinessPlace(ItemEvent pEvent, bool bubleevent)
        {
            try
            {
                // verificando se pode criar os itens da nota, pode não criar no caso de ser nota pre-lançada
                if (DontCreateItemsForDraft())
                    return;
              
                var partnersCardCodeTextEdit = GetItem(UniqueId.CARD_CODE).Specific as EditText;
                var businessPlaceComboBox = (ComboBox)GetItem(UniqueId.ITM_BUSINESS_PLACE).Specific;
                // Null when nothing is selected; FillTargetOperation then cannot parse it, and the
                // business place stays unloaded.
                var businessPlaceId = businessPlaceComboBox.Selected?.Value;

                FillLocalRetirada();
                FillTargetOperation(partnersCardCodeTextEdit?.String, businessPlaceId);
            }
            catch (Exception ex)
            {
                ShowMessageError(ex);
            }
        }

        /// <summary>
        /// Shows the company's environment description in the ambient data source, which stays
        /// empty when GetCompany fails or the company Id is 0. The operation combo is enabled only
        /// when AlterarDestinoOperacaoNfeSap is set, and its value is cleared when it is not.
        /// </summary>
        private void DisableTargetOperation()
        {
            SettingCompany company;
            try
            {
                company = GetCompany();
            }
            catch
            {
                company = new SettingCompany();
            }

            // Cleared first so that a company without an environment leaves it empty; the user
            // data source shares its name with the ambient edit-text UID.
            FormBind.DataSources.UserDataSources.Item(UniqueId.itmAmbienteEditText).ValueEx = string.Empty;
            if (company.Id != 0)
            {
                var settingEnviroment = DBInvOne.GetByKey<ProcessEnviroment>(company.EnviromentId);
                FormBind.DataSources.UserDataSources.Item(UniqueId.itmAmbienteEditText).ValueEx = settingEnviroment.Description;
            } 

            var itemTargetOperation = GetItem("cmbOperac");
            if (!company.AlterarDestinoOperacaoNfeSap)
            {
                itemTargetOperation.Enabled = false;
                FormBind.DataSources.UserDataSources.Item("m_lOpera").ValueEx = string.Empty;
            } 
            else
            {
                itemTargetOperation.Enabled = true;
            }

        }

        /// <summary>
        /// Codes 1, 2 and 3 are the values FillTargetOperation writes into m_lOpera; their labels
        /// are translated.
        /// </summary>
        private void FormatTargetOperation()
        {
            _targetOperationComboBox.ValidValues.Add("1", _t.T("OperacaoInterna"));
            _targetOperationComboBox.ValidValues.Add("2", _t.T("OperacaoInterestadual"));
            _targetOperationComboBox.ValidValues.Add("3", _t.T("OperacaoExterior"));
        }

        /// <summary>
        /// Adds one combo value per ProcessStatus row: the value is the ID as an integer string,
        /// and the description is the translation looked up with that same ID as key.
        /// </summary>
        private void FormatComboStatus()
        {
            var processStatus = DBInvOne.GetAll<ProcessStatus>();

            foreach (var item in processStatus)
            {
                var key = item.ID.ToString();
                var desc = _t.T(key);

                _statusComboBox.ValidValues.Add($"{item.ID.To<int>()}",
                                                desc);
            }
        }

        /// <summary>
        /// Sets m_lOpera only when IsModelNfeOrNfce holds. It returns without touching the combo
        /// when the company or its CompanyDb cannot be read, and when the partner has no bill-to
        /// address. When the company does not allow changing the destination, it disables the combo
        /// and clears the value.
        /// </summary>
        private void FillTargetOperation(string cardCode, string businessPlaceId)
        {
            if (!IsModelNfeOrNfce())
                return;

            SettingCompany company;
            try
            {
                company = GetCompany();
            }
            catch
            {
                company = new SettingCompany();
            }

            // A GetCompany failure yields an empty SettingCompany, which has no CompanyDb and so
            // ends the method here.
            if (string.IsNullOrWhiteSpace(company.CompanyDb))
            {
                return;
            }              

            var itemTargetOperation = GetItem("cmbOperac");
            if (!company.AlterarDestinoOperacaoNfeSap)
            {
                itemTargetOperation.Enabled = false;
                FormBind.DataSources.UserDataSources.Item("m_lOpera").ValueEx = string.Empty;
            } 
            else
            {
                itemTargetOperation.Enabled = true;

                // Bill-to addresses are read from the company's CompanyDb, while the business
                // place below is read from Program.GetCompanyDb().
                var businessPartnerAddress = Nampula.DI.B1.Helpers.B1Helper.GetBusinessPartnerAddress(cardCode,
                                                                                Nampula.DI.B1.BusinessPartners.eAdresType.atBillTo,
                                                                                company.CompanyDb);
                if (businessPartnerAddress.Count == 0)
                {
                    return;
                }

                var businessPlace = new BusinessPlace(Program.GetCompanyDb());
                // A null or unparseable ID leaves BPLId unset and skips GetByKey, so State keeps
                // whatever the new object holds.
                if (int.TryParse(businessPlaceId, out var businessPlaceIdC))
                {
                    businessPlace.BPLId = businessPlaceIdC;
                    businessPlace.GetByKey();
                }

                var entity = TaxOne.DI.DBTaxOne.GetByKey<Entidade>(company.CompanyId);
                // The own state is the business place's state. The entity's UF is used instead
                // only when the entity exists and the business place has no state.
                var stateA = entity != null ? string.IsNullOrEmpty(businessPlace.State) ? entity.UF : businessPlace.State : businessPlace.State;

                // The default is 2, and the first bill-to address decides: state "EX" gives 3, and
                // a state equal to stateA gives 1. For a business place in SP, a partner in SP
                // gives 1 and a partner in RJ gives 2.
                var targetOperation = "2";
                var first = businessPartnerAddress.FirstOrDefault();
                if (first?.State == "EX")
                {
                    targetOperation = "3";
                }
                else if (first?.State == stateA)
                {
                    targetOperation = "1";
                }

                FormBind.DataSources.UserDataSources.Item("m_lOpera").ValueEx = targetOperation;
            }
           
        }

        /// <summary>
        /// Opens the follow-up for the batch of the document's process, and does nothing when the
        /// button is disabled. The permission check and the process lookup run on the calling
        /// thread, so a missing process is reported here before any worker starts.
        /// </summary>
        [FormSystemEvent(EventType = BoEventTypes.et_CLICK, ItemID = UniqueId.ViewFollowUp)]
        public void followUp_Click(ItemEvent pEvent, bool bubleevent)
        {
            try
            {
                if (!GetItem(UniqueId.ViewFollowUp).Enabled)
                {
                    return;
                }

                Nampula.UI.Permissions.Permission.HasPermission(PermissoesNfe.FollowUp,
                                                           Nampula.DI.B1.UserPermissions.PermissionType.View,
                                                           true);

                var process = GetCurrentProcess();
                // The follow-up form is created and the menu activated on a thread-pool thread;
                // errors there are shown with ShowMessageError from that thread.
                System.Threading.ThreadPool.QueueUserWorkItem(startThread =>
                {
                    try
                    {
                        new InvoiceOne.UI.FollowUp.FollowUpForm(process.BatchId);
                        SboApp.ActivateMenuItem(MENU_FOLLOW_UP);
                    }
                    catch (Exception ex)
                    {
                        ShowMessageError(ex);
                    }
                });
     
            }
            catch (Exception ex)
            {
                ShowMessageError(ex);
            }
        }

        /// <summary>
        /// Never returns null, because ObterProcessOuException throws when no process exists for
        /// the form's DocEntry.
        /// </summary>
        internal Process GetCurrentProcess()
        {
            var company = GetCompany();
            var docEntry = GetDocFieldValue<int>(Line.FieldsName.DocEntry);
            return ObterProcessOuException(docEntry, company);
        }

        /// <summary>
        /// The error text is formatted with the company's CompanyId and CompanyName.
        /// </summary>
        private Process ObterProcessOuException(int docEntry, SettingCompany company)
        {
            var notaFiscal = this._docService.GetProcess(docEntry, company, DocType);
            if (notaFiscal == null)
            {
                throw new Exception(string.Format(_t.T("ExceptionNotaFiscalSaidaNaoEncontrada"),
                    company.CompanyId,
                    company.CompanyName));
            }

            return notaFiscal;
        }

        /// <summary>
        /// Refreshes the record by activating the refresh menu item; errors are shown, not thrown.
        /// </summary>
        public void ReloadCurrentDocument()
        {
            try
            {
                SboApp.ActivateMenuItem(MENU_DE_ATUALIZAR_REGISTRO);
            }
            catch (Exception ex)
            {
                ShowMessageError(ex);
            }
        }
        #endregion
    }
}
