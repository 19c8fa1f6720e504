/*
 * Builds an NFe 4.0 disabling (inutilização) request, TInutNFe, for a range of invoice numbers and
 * writes it to disk as XML. The disabling data comes from one of two constructors: either a ready
 * DisablingProcess, or a Process whose document and latest SendDisabling history entry supply the
 * series, number, year and reason. Both constructors load the company settings first.
 * GetNFeToDisabling then fills the environment, issuer tax id, state code and number range from
 * the settings, the company record and the disabling data. CreateXml and CreateViewXml serialize
 * that object and write it to a file named by model and batch, and CreateViewXml also returns the
 * written file name.
 */
namespace InvoiceOne.DI.Disabling
{
    using InvoiceOne.DI.Companies;
    using InvoiceOne.DI.Processes;
    using InvoiceOne.DI.Settings;
    using Nampula.DI;
    using Nampula.DI.B1;
    using Nampula.DI.B1.Documents;
    using Nampula.DI.B1.Helpers;
    using Nampula.DI.SqlDialects;
    using NfeOobj400;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Xml;
    using TaxOne.DI.ModelosFiscais;
    using TaxOne.Tipos;
    using TaxOne.Tipos.Log;

    /// <summary>
    /// Classe de para do Disabling (Inutilização) para o tipo <see cref="NfeOobj400.TInutNFe"/>
    /// </summary>
    public partial class DisablingMapper
    {
        #region Properties

        private static readonly ILog Log = LogFactory.GetLog<DisablingMapper>();

        /// <summary>
        /// Series, number range, year and reason that go into the request, either supplied by the
        /// caller or built by GetDisablingBy.
        /// </summary>
        private readonly DisablingProcess _processDisabled;

        private readonly SettingCompany _settingCompany;

        private readonly FileService _fileService = new FileService();

        private readonly SettingService _settService = new SettingService();

        private readonly CompanySourceService _companyService = new CompanySourceService();

        /// <summary>
        /// Stays a new Process when the DisablingProcess constructor is used, so its ModelId then
        /// decides whether the model must be looked up.
        /// </summary>
        private readonly Process _process = new Process();

        /// <summary>
        /// Left at zero by the DisablingProcess constructor, in which case the XML methods use the
        /// disabling process Id in the file name.
        /// </summary>
        private readonly Int64 _batchId;

        #endregion Properties

        #region Construtores

        /// <summary>
        /// Inicializa uma nova instancia de <see cref="DisablingMapper"/>
        /// </summary>
        /// <param name="pProcess">Processo de inutilização</param>
        public DisablingMapper(DisablingProcess pProcess)
        {
            _processDisabled = pProcess;
            // Settings are resolved by the process company id and later supply the environment,
            // company id and company database.
            _settingCompany = _settService.GetSettingByCompanyId(pProcess.CompanyId);
        }

        /// <summary>
        /// Inicializa uma nova instancia de <see cref="DisablingMapper"/>
        /// </summary>
        /// <param name="pProcess">Processo de inutilização</param>
        public DisablingMapper(Process pProcess)
        {
            _process = pProcess;
            // Settings must be loaded before GetDisablingBy runs, because it reads CompanyDb and
            // DisableXmlEscape from them.
            _settingCompany = _settService.GetSettingByCompanyId(pProcess.CompanyId);
            _batchId = pProcess.BatchId;
            _processDisabled = GetDisablingBy(pProcess);
        }

        #endregion Construtores

        /// <summary>
        /// Retorna o DisablingProcess a partir de um processo existente
        /// </summary>
        /// <param name="pProcess"></param>
        private DisablingProcess GetDisablingBy(Process pProcess)
        {
            //Objeto referente a NF ou Operação que esta sendo tratada no momento
            Document doc = B1Helper.GetDocument(pProcess.DocEntry, pProcess.DocTypeEnum, _settingCompany.CompanyDb);

            var reason = GetReason(pProcess);
            // Newlines become spaces so the reason stays on one line before it is passed on with a
            // 255 limit and the company's DisableXmlEscape flag.
            reason = reason.Replace(Environment.NewLine, " ");
            var comment = StringExtentions.CommentsAndMaxLength(reason, 255, _settingCompany.DisableXmlEscape);

            // The range covers just this one document: SerialFrom and SerialTo are both its
            // Serial, and the year is the year of its DocDate.
            return new DisablingProcess
            {
                SerieStr = doc.SeriesStr,
                SerialFrom = doc.Serial,
                SerialTo = doc.Serial,
                Year = doc.DocDate.Year,
                Reason = comment
            };
        }

        /// <summary>
        /// Obter o motivo da inutlização a partir do historico do processo de inutlização
        /// </summary>
        /// <param name="pProcess"></param>
        /// <returns></returns>
        private static String GetReason(Process pProcess)
        {
            var processHist = DBInvOne.CreateObject<ProcessHist>();
            TableQuery query = new TableQuery(processHist, false);
            // Only history rows of this batch with status SendDisabling are read, ordered by
            // DateAdd.
            query.Where.Add(new QueryParam(processHist.Collumns[ProcessHist.FieldsName.BatchId], pProcess.BatchId));
            query.Where.Add(new QueryParam(processHist.Collumns[ProcessHist.FieldsName.StatusId], ProcessStatusEnum.SendDisabling));
            query.OrderBy.Add(new OrderBy(new QueryParam(processHist.Collumns[ProcessHist.FieldsName.DateAdd])));

            System.Collections.Generic.List<ProcessHist> histories = processHist.FillCollection<ProcessHist>(query);

            // The reason is the Hist of the last row in that order; no rows or an empty Hist end
            // in an exception, so a request cannot be built without a recorded reason.
            String motivo = (histories.Count > 0) ? histories.LastOrDefault()?.Hist : String.Empty;

            if (string.IsNullOrEmpty(motivo))
                throw new Exception("Não foi encontrado o histórico referente ao pedido de inutilização, " +
                    "o mesmo é importante para definir qual o motivo da inutilização.");

            return motivo;
        }

        /// <summary>
        /// Retorna a função NFe que representa uma inutilização
        /// no padrão 4.0
        /// </summary>
        /// <returns></returns>
        public NfeOobj400.TInutNFe GetNFeToDisabling()
        {
            //NFe com as informações da inutilização
            NfeOobj400.TInutNFe nfeInut = new NfeOobj400.TInutNFe();
            nfeInut.versao = NfeOobj400.TVerInutNFe.Item400;

            nfeInut.infInut = new NfeOobj400.TInutNFeInfInut();

            // The environment id from the settings is parsed into the TAmb enum; the table and
            // field names are passed along with it.
            nfeInut.infInut.tpAmb = EnumExtention.ParseEnumItem<NfeOobj400.TAmb>(_settingCompany.EnviromentId,
                "tpAmb",
                SettingCompany.Definition.TableName,
                SettingCompany.FieldsName.EnviromentId);
            nfeInut.infInut.tpAmbSpecified = true;

            //Recupera a empresa a partir do Documento da Empresa
            CompanySource company = _companyService.GetByKey(_settingCompany.CompanyId);

            // Exactly one of CPF and CNPJ is filled: TaxId1 when present, otherwise TaxIdCpf. Each
            // has symbols removed, is cut to 14 characters and upper-cased, and the other field is
            // set to null.
            if (String.IsNullOrEmpty(company.TaxId1))
            {
                nfeInut.infInut.CPF = StringExtentions.MaxLength(StringExtentions.NoSimbols(company.TaxIdCpf), 14).ToUpper();
                nfeInut.infInut.CNPJ = null;
            }
            else
            {
                nfeInut.infInut.CNPJ = StringExtentions.MaxLength(StringExtentions.NoSimbols(company.TaxId1), 14).ToUpper();
                nfeInut.infInut.CPF = null;
            }


            // The state code is the first two characters of IbgeCode, so "1234567" gives "12"; an
            // IbgeCode shorter than two characters makes Substring throw.
            nfeInut.infInut.cUF = EnumExtention.ParseEnumItem<NfeOobj400.TCodUfIBGE>(company.IbgeCode.Substring(0, 2),

                 "cUF",

                 company.TableName,

                 CompanySource.FieldsName.IbgeCode);


            // Series and numbers are formatted with the invariant culture so the output does not
            // depend on the machine's regional settings.
            nfeInut.infInut.serie = _processDisabled.SerieStr.ToString(System.Globalization.CultureInfo.InvariantCulture.NumberFormat);

            nfeInut.infInut.nNFIni = _processDisabled.SerialFrom.ToString(System.Globalization.CultureInfo.InvariantCulture.NumberFormat);

            nfeInut.infInut.nNFFin = _processDisabled.SerialTo.ToString(System.Globalization.CultureInfo.InvariantCulture.NumberFormat);

            // Only the last two digits of the year are sent, so 2024 becomes "24".
            nfeInut.infInut.ano = _processDisabled.Year.ToString(System.Globalization.CultureInfo.InvariantCulture.NumberFormat).Substring(2);

            nfeInut.infInut.xJust = _processDisabled.Reason;

            return nfeInut;
        }

        /// <summary>
        /// Cria um arquivo Xml utilizando o Processamento da Ineutilização
        /// </summary>
        public void CreateXml(String pPathToSend)
        {
            // A model id on the process wins; otherwise it is resolved through ObterModelo, which
            // may return an empty string.
            var modeloId = (!String.IsNullOrEmpty(_process.ModelId)) ?
                           _process.ModelId :
                           ObterModelo(_processDisabled);
            // A nonzero batch id from the Process constructor is used, otherwise the disabling
            // process Id.
            var batchId = _batchId != 0 ? _batchId : _processDisabled.Id;

            Log.InfoFormat("Iniciando criação do Xml de Inutilização em [{0}] para o lote [{1}]", pPathToSend, batchId);

            NfeOobj400.TInutNFe nfeInut = GetNFeToDisabling();

            //Recupera o XML 
            InvoiceOne.DI.Processes.XmlSerializer<NfeOobj400.TInutNFe> xml = new InvoiceOne.DI.Processes.XmlSerializer<NfeOobj400.TInutNFe>();
            // Model "65" gives the name inutnfce-{batch}.xml and any other value, empty included,
            // gives inut-{batch}.xml; batch 42 with model "55" gives inut-42.xml.
            var xmlData = xml.Serialize(nfeInut);

            //Monta o nome do layout.
            String strFileName = (modeloId == "65") ? String.Format(@"inutnfce-{0}.xml", batchId) :
                 String.Format(@"inut-{0}.xml", batchId);

            //Monta o path para o arquivo
            strFileName = System.IO.Path.Combine(pPathToSend, strFileName);

            //Escreve e salva o arquivo
            var filename = _fileService.WriteFile(strFileName, xmlData);

            Log.InfoFormat("Arquivo de inutlização criado em [{0}]", filename);
        }

        /// <summary>
        /// Two-step lookup: reads Model from NFN1 where SeqCode equals the process ModelId, then
        /// maps that value to a fiscal model through ModeloFiscalReferencia. An empty result at
        /// either step gives an empty string.
        /// </summary>
        private string ObterModelo(DisablingProcess processDisabled)
        {
            var sqlModel = "Select " + "Model".Quote() + " From " + _settingCompany.CompanyDb.TblFullName("NFN1") + " " +
                           string.Format("Where {0} = {1} ", "SeqCode".Quote(), processDisabled.ModelId);

            var model = Connection.Instance.SqlExecuteScalar<string>(sqlModel);

            if (!string.IsNullOrEmpty(model))
                return ObterModelo(model);

            return string.Empty;
        }

        private string ObterModelo(string modeloId)
        {
            var objDAL = TaxOne.DI.DBTaxOne.CreateObject<ModeloFiscalReferencia>();
            var _query = new TableQuery(objDAL, true, "T0");
            // Matches on Referencia and takes the first row; with no match, ModeloFiscal falls
            // back to an empty string.
            _query.Where.Add(new QueryParam(objDAL.Collumns[ModeloFiscalReferencia.FieldsName.Referencia], modeloId));
            var modelo = objDAL.FillCollection<ModeloFiscalReferencia>(_query).FirstOrDefault();

            if (modelo == null)
                modelo = new ModeloFiscalReferencia { ModeloFiscal = string.Empty };

            return modelo.ModeloFiscal;
        }

        /// <summary>
        /// Follows the same steps and naming as CreateXml, and also returns the file name given
        /// back by WriteFile.
        /// </summary>
        public string CreateViewXml(String pPathToSend)
        {
            var modeloId = (!String.IsNullOrEmpty(_process.ModelId)) ?
                           _process.ModelId :
                           ObterModelo(_processDisabled);
            var batchId = _batchId != 0 ? _batchId : _processDisabled.Id;

            Log.InfoFormat("Iniciando criação do Xml de Inutilização em [{0}] para o lote [{1}]", pPathToSend, batchId);

            NfeOobj400.TInutNFe nfeInut = GetNFeToDisabling();

            //Recupera o XML 
            InvoiceOne.DI.Processes.XmlSerializer<NfeOobj400.TInutNFe> xml = new InvoiceOne.DI.Processes.XmlSerializer<NfeOobj400.TInutNFe>();
            var xmlData = xml.Serialize(nfeInut);

            //Monta o nome do layout.
            String strFileName = (modeloId == "65") ? String.Format(@"inutnfce-{0}.xml", batchId) :
                                                    String.Format(@"inut-{0}.xml", batchId);

            //Monta o path para o arquivo
            strFileName = System.IO.Path.Combine(pPathToSend, strFileName);

            //Escreve e salva o arquivo
            var filename = _fileService.WriteFile(strFileName, xmlData);

            Log.InfoFormat("Arquivo de inutlização criado em [{0}]", filename);

            return filename;
        }
    }
}
