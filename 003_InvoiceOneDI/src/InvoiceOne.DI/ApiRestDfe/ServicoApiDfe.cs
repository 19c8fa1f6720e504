/*
 * Backs a REST API for electronic fiscal documents. It lists configured entities, queries process
 * rows joined to the company database's document tables, serves stored XML and PDF files, records
 * supplier units, import data and export data, and forwards retransmission, cancellation and void
 * requests to ProcessService. Methods that take a JSON string deserialize it with the shared
 * JavaScriptSerializer, validate, act, and serialize a Retorno object; any exception becomes
 * Sucesso = false with the message. The byte-returning PDF and XML methods instead rethrow with a
 * prefixed message. ObterProcess(company, numero, documento) is the common path from a document
 * number and type to its process row and BatchId.
 */
using InvoiceOne.DI.ApiRest;
using InvoiceOne.DI.Helpers;
using InvoiceOne.DI.Importers;
using InvoiceOne.DI.Processes;
using InvoiceOne.DI.Settings;
using Nampula.DI;
using Nampula.DI.B1.BusinessPartners;
using Nampula.DI.B1.Documents;
using OpenPop.Pop3.Exceptions;
using RestSharp.Extensions;
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Web.Script.Serialization;
using TaxOne.DI;
using TaxOne.DI.Entidades;
using TaxOne.DI.Helpers;
using TaxOne.DI.Nfse;
using TaxOne.Nfe.Sefaz;
using TaxOne.Tipos;
using TaxOne.Tipos.Log;

namespace InvoiceOne.DI.ApiRestDfe
{
    /// <summary>
    /// Each instance builds its own helper services and serializer. _settngService and
    /// _servicoDeImpressao are static, so all instances share them.
    /// </summary>
    public class ServicoApiDfe
    {
        #region Declarações
        private static readonly ILog LOG = LogFactory.GetLog<ServicoApiDfe>();
        /// <summary>
        /// Named logger that writes the start and end debug lines of the retransmit, cancel and
        /// void flows.
        /// </summary>
        private static readonly ILog Log = LogFactory.GetLog("ServicoApiDfe");
        private readonly ProcessFollowUpService _followUpService = new ProcessFollowUpService();
        private readonly FabricaDeServicosDaSefaz _fabricaDeServicos = new FabricaDeServicosDaSefaz();
        private readonly ImportService _importService = new ImportService();
        private readonly InvoiceMapper400 _invoiceMapper = new InvoiceMapper400();
        /// <summary>
        /// Used for both request parsing and response writing. ObterNotasFiscais raises
        /// MaxJsonLength to Int32.MaxValue, and that setting stays on this instance for every later
        /// call.
        /// </summary>
        private readonly JavaScriptSerializer _jsonSerializer = new JavaScriptSerializer();
        private readonly Processes.ProcessService _procService = new Processes.ProcessService();
        private DataTable _hist = new DataTable();
        private static readonly SettingService _settngService = new SettingService();
        private static readonly Impressao.ServicoDeImpressaoPdf _servicoDeImpressao = new Impressao.ServicoDeImpressaoPdf();
        #endregion

        /// <summary>
        /// Size threshold in whole kilobytes for ArquivoDeDanfeExiste. Integer division means a
        /// file needs at least 7168 bytes to count: 7000 bytes gives 7000 / 1024 = 6, which is not
        /// greater than 6, so it counts as missing.
        /// </summary>
        private const int PDF_CORROMPIDO = 6;

        #region Empresas Configuradas TaxOne
        /// <summary>
        /// Returns an object instead of JSON. SettingCompanyHelper narrows the SettingCompany rows
        /// by ambiente and usuario, and only entities whose ID appears in those rows are listed.
        /// Errors come back in Menssagem, not as exceptions.
        /// </summary>
        public RetornoDeConsultaDeEmpresas ObterEntidadesPorUsuario(Parametros parametros)
        {
            try
            {
                var entidadeComConfiguracoes = SettingCompanyHelper.GetSettingCompanies(DBInvOne.GetAll<SettingCompany>().ToList(), parametros.ambiente, parametros.usuario);

                var entidadeIds = entidadeComConfiguracoes.Select(c => c.CompanyId);

                // Loads every Entidade and filters in memory against the configured company IDs.
                var entidades = DBTaxOne.GetAll<Entidade>().Where(c => entidadeIds.Contains(c.ID)).ToList();

                // No configured entity for this environment and user is reported as Sucesso =
                // false, not as an empty success.
                if (entidades == null || !entidades.Any())
                {
                    return new RetornoDeConsultaDeEmpresas
                    {
                        Sucesso = false,
                        Menssagem = "Nenhum documento encontrado!"
                    };
                }

                var retorno = new List<Empresas>();

                foreach(var ent in entidades)
                {
                    retorno.Add(new Empresas 
                    { 
                        ID = ent.ID, 
                        RazaoSocial = ent.RazaoSocial, 
                        NomeFantasia = ent.NomeFantasia, 
                        Cpf = ent.CPF, 
                        Cnpj = ent.CNPJ, 
                        Im = ent.IM, 
                        Ie = ent.IE
                    }); 
                }

                return new RetornoDeConsultaDeEmpresas
                {
                    Sucesso = true,
                    Menssagem = "Sucesso!",
                    Empresas = retorno
                };
            }
            catch(Exception ex)
            {
                return new RetornoDeConsultaDeEmpresas
                {
                    Sucesso = false,
                    Menssagem = "Erro ao obter Empresas. Erro: " + ex.Message
                };
            }
        }
        #endregion

        #region Consulta de documentos
        /// <summary>
        /// Returns a single document: only the first row of the result is mapped, and its history
        /// is always attached. It throws on null parameters, on a missing entity, or on a failing
        /// query.
        /// </summary>
        public NotaFiscalConsultaRetorno ObterDocumento(Parametros paramentrosConsluta)
        {
            var lstNotaFiscalRetorno = new List<NotaFiscalConsultaRetorno>();

            if (paramentrosConsluta == null)
            {
                throw new Exception("Parâmetros de consulta não encontrado.");
            }

            // When only a branch ID is given, SetEntidade resolves entidadeId first. This must
            // happen before ObterParametrosNfe, which copies entidadeId into CompanyId.
            if (paramentrosConsluta.bplId > 0 && paramentrosConsluta.entidadeId <= 0)
            {
                SetEntidade(paramentrosConsluta);
            }

            var parametrosDaNfe = ObterParametrosNfe(paramentrosConsluta);

            // With isCc the Entidade table is read from the same company database as the
            // documents; otherwise a fixed database name is used.
            var companyDbTaxOne = paramentrosConsluta.isCc ? parametrosDaNfe.CompanyDb : "SBO_TaxOne";

            if (parametrosDaNfe.CompanyId <= 0)
            {
                throw new Exception($"Entidade não informada.");
            }

            // Joins Process to the company database's OINV table on DocEntry and on DocType =
            // ObjType, then to Entidade on CompanyId. Database names pass through EscaparNomeSql.
            // The numeric CompanyId is interpolated directly.
            string query = "Select " +
                " T0.[BatchId] " +
                ",T1.[DocTotal] " +
                ",T1.[NfeValue] " +
                ",cast(T0.[ExigeImpressao] as integer) as [ExigeImpressao]" +
                ",T0.[StatusId] " +
                ",T0.[CompanyId] " +
                ",T2.[NomeFantasia] " +
                ",T2.[CNPJ] " +
                ",T2.[CPF] " +
                ",cast(T0.[DocType] as integer) as [DocType]" +
                ",T0.[KeyNfe] " +
                ",T0.[CreateDate] " +
                ",T0.[DocEntry] " +
                ",T1.[DocNum] " +
                ",T1.[Serial] " +
                ",T1.[SeriesStr] As [Serie]" +
                ",T1.[DocDate] " +
                ",T1.[CardCode] " +
                ",T1.[CardName] " +
                ",T1.[CANCELED] " +
                ",T1.[DocStatus] " +
              "From [Process] T0 " +
              $"Inner Join [{EscaparNomeSql(parametrosDaNfe.CompanyDb)}]..[OINV] T1 " +
              "On T0.[DocEntry] = T1.[DocEntry] " +
              "And  T0.[DocType] = T1.[ObjType] " +
              $"Inner Join [{EscaparNomeSql(companyDbTaxOne)}]..[Entidade] T2 " +
              $"On T2.[ID] = T0.[CompanyId] " +
              $"Where T2.[ID] = {parametrosDaNfe.CompanyId} ";

            // The date range is added only when both dates are above MinValue. ObterParametrosNfe
            // maps an empty date string to MinValue, so if only datainicial is sent, no date
            // condition is added at all.
            if (parametrosDaNfe.DateStart != null || parametrosDaNfe.DateEnd != null)
            {
                if (parametrosDaNfe.DateStart > DateTime.MinValue && parametrosDaNfe.DateEnd > DateTime.MinValue)
                    query += $"And T1.[DocDate] >= '{parametrosDaNfe.DateStart?.ToString("yyyy-MM-dd")}' And T1.[DocDate] <= '{parametrosDaNfe.DateEnd?.ToString("yyyy-MM-dd")}' ";
            }

            // Status, DocEntry, TipoDocumento and BatchId each filter only when positive, so 0
            // means no filter for each of them.
            if (parametrosDaNfe.Status.To<int>() > 0)
                query += $"And T0.[StatusId] = {parametrosDaNfe.Status.To<int>()} ";

            if(parametrosDaNfe.DocEntry.To<int>() > 0)
                query += $"And T0.[DocEntry] = {parametrosDaNfe.DocEntry.To<int>()} ";

            if (parametrosDaNfe.TipoDocumento.To<int>() > 0)
                query += $"And T0.[DocType] = {parametrosDaNfe.TipoDocumento.To<int>()} ";

            if (parametrosDaNfe.BatchId > 0)
                query += $"And T0.[BatchId] = {parametrosDaNfe.BatchId} ";

            // Text filters are wrapped in quotes after EscaparTextoSql doubles any single quote,
            // for example A'B becomes A''B.
            if (!string.IsNullOrEmpty(parametrosDaNfe.ChaveAcesso))
                query += $"And T0.[KeyNfe] = '{EscaparTextoSql(parametrosDaNfe.ChaveAcesso)}' ";

            if (!string.IsNullOrEmpty(parametrosDaNfe.CardCode))
                query += $"And T1.[CardCode] = '{EscaparTextoSql(parametrosDaNfe.CardCode)}' ";

            query = query.ConvertSql();
            DataTable dt = new DataTable();
            try
            {
                dt = Connection.Instance.SqlServerQuery(query);
            }
            catch(Exception ex)
            {
                // The full SQL text is appended to the message, so the failing statement reaches
                // the API response.
                throw new Exception($"Erro: {ex.Message} :: Query: {query}");
            }

            // No match returns an empty NotaFiscalConsultaRetorno rather than null, and no history
            // query is made.
            if(dt.Rows.Count <= 0)
                return new NotaFiscalConsultaRetorno();

            // NULL columns become 0, an empty string or DateTime.MinValue. ExigeImpressao and
            // DocType are cast to integer in the SQL so the Field<int> reads here match, and
            // BatchId is read as long.
            NotaFiscalConsultaRetorno retorno = dt.AsEnumerable().Select(item => new NotaFiscalConsultaRetorno
            {
                BatchId = item.IsNull("BatchId") ? 0 : item.Field<long>("BatchId"),
                DocTotal = item.IsNull("DocTotal") ? 0 : item.Field<decimal>("DocTotal"),
                NfeValue = item.IsNull("NfeValue") ? 0 : item.Field<decimal>("NfeValue"),
                ExigeImpressao = item.IsNull("ExigeImpressao") ? 0 : item.Field<int>("ExigeImpressao"),
                StatusId = item.IsNull("StatusId") ? 0 : item.Field<int>("StatusId"),
                CompanyId = item.IsNull("CompanyId") ? 0 : item.Field<int>("CompanyId"),
                NomeFantasia = item.IsNull("NomeFantasia") ? string.Empty : item.Field<string>("NomeFantasia"),
                CNPJ = item.IsNull("CNPJ") ? string.Empty : item.Field<string>("CNPJ"),
                CPF = item.IsNull("CPF") ? string.Empty : item.Field<string>("CPF"),
                DocType = item.IsNull("DocType") ? 0 : item.Field<int>("DocType"),
                KeyNfe = item.IsNull("KeyNfe") ? string.Empty : item.Field<string>("KeyNfe"),
                CreateDate = item.IsNull("CreateDate") ? DateTime.MinValue : item.Field<DateTime>("CreateDate"),
                DocEntry = item.IsNull("DocEntry") ? 0 : item.Field<int>("DocEntry"),
                DocNum = item.IsNull("DocNum") ? 0 : item.Field<int>("DocNum"),
                Serial = item.IsNull("Serial") ? 0 : item.Field<int>("Serial"),
                Serie = item.IsNull("Serie") ? string.Empty : item.Field<string>("Serie"),
                DocDate = item.IsNull("DocDate") ? DateTime.MinValue : item.Field<DateTime>("DocDate"),
                CardCode = item.IsNull("CardCode") ? string.Empty : item.Field<string>("CardCode"),
                CardName = item.IsNull("CardName") ? string.Empty : item.Field<string>("CardName"),
                CANCELED = item.IsNull("CANCELED") ? string.Empty : item.Field<string>("CANCELED"),
                DocStatus = item.IsNull("DocStatus") ? string.Empty : item.Field<string>("DocStatus"),
            }).ToList().FirstOrDefault();

            // Unlike the paginated query, history is loaded here without checking comHistorico.
            CarregarHistorico(retorno);

            return retorno;
        }

        /// <summary>
        /// Loads every ProcessHist row of the document's BatchId and attaches them. When there are
        /// none, NotaFiscalConsultaRetornoHistorico is left as it was. A failing query is rethrown
        /// with its SQL text.
        /// </summary>
        private void CarregarHistorico(NotaFiscalConsultaRetorno doc)
        {
            if (doc == null)
                return;

            List<NotaFiscalConsultaRetornoHistorico> lstRetornoHist = new List<NotaFiscalConsultaRetornoHistorico>();
            string queryHist = "select T0.[BatchId] " +
                            ",T0.[EnviromentId] " +
                            ",T0.[StatusId] " +
                            ",T0.[Hist] " +
                            ",T0.[DateAdd] " +
                            ",T0.[UserName] " +
                            ",T0.[Machine] " +
                            ",T0.[KeyNfe] " +
                            ",T0.[ProtocolNumber] " +
                         "From [ProcessHist] T0 " +
                $"Where T0.[BatchId] = {doc.BatchId}";

            queryHist = queryHist.ConvertSql();

            
            DataTable dtHist = new DataTable();
            try
            {
                dtHist = Connection.Instance.SqlServerQuery(queryHist);
            }
            catch (Exception ex)
            {
                throw new Exception($"Erro: {ex.Message} :: Query: {queryHist}");
            }


            if (dtHist.Rows.Count <= 0)
                return;

            lstRetornoHist = dtHist.AsEnumerable().Select(item => new NotaFiscalConsultaRetornoHistorico()
            {
                BatchId = item.IsNull("BatchId") ? 0 : item.Field<long>("BatchId"),
                StatusId = item.IsNull("StatusId") ? 0 : item.Field<int>("StatusId"),
                EnviromentId = item.IsNull("EnviromentId") ? 0 : item.Field<int>("EnviromentId"),
                Hist = item.IsNull("Hist") ? string.Empty : item.Field<string>("Hist"),
                DateAdd = item.IsNull("DateAdd") ? DateTime.MinValue : item.Field<DateTime>("DateAdd"),
                UserName = item.IsNull("UserName") ? string.Empty : item.Field<string>("UserName"),
                Machine = item.IsNull("Machine") ? string.Empty : item.Field<string>("Machine"),
                KeyNfe = item.IsNull("KeyNfe") ? string.Empty : item.Field<string>("KeyNfe"),
                ProtocolNumber = item.IsNull("ProtocolNumber") ? string.Empty : item.Field<string>("ProtocolNumber")
            }).ToList();

            doc.NotaFiscalConsultaRetornoHistorico = lstRetornoHist;
        }

        /// <summary>
        /// Builds one SELECT per DocObjType row and joins them with UNION ALL before paging. Each
        /// branch joins Process to the header table O{TblSuffix} and the table {TblSuffix}12 of the
        /// company database, so TblSuffix INV gives [OINV] T1 and [INV12] T3. It returns an empty
        /// list when nothing matches.
        /// </summary>
        public List<NotaFiscalConsultaRetorno> ObterDocumentosPaginados(Parametros paramentrosConsluta)
        {
            var lstNotaFiscalRetorno = new List<NotaFiscalConsultaRetorno>();

            if (paramentrosConsluta == null)
            {
                throw new Exception("Parâmetros de consulta não encontrado.");
            }

            if (paramentrosConsluta.bplId > 0 && paramentrosConsluta.entidadeId <= 0)
            {
                SetEntidade(paramentrosConsluta);
            }

            var parametrosDaNfe = ObterParametrosNfe(paramentrosConsluta);

            if (parametrosDaNfe.CompanyId <= 0)
            {
                throw new Exception($"Entidade não informada.");
            }

            var companyDbTaxOne = paramentrosConsluta.isCc ? parametrosDaNfe.CompanyDb : "SBO_TaxOne";

            // Every document type row produces a branch, so the statement grows with the number of
            // DocObjType rows.
            var tiposDeDocumentos = DBInvOne.GetAll<DocObjType>();

            var queryDinamica = "";
            var query = "";
            foreach(var tipoObj in tiposDeDocumentos)
            {
                var querySQL = "Select " +
                    $"ROW_NUMBER() OVER(ORDER BY T0.[BatchId]) AS [ROW_NUM] " +
                    ",T0.[BatchId] " +
                    ",T1.[DocTotal] " +
                    ",T1.[NfeValue] " +
                    ",cast(T0.[ExigeImpressao] as integer) as [ExigeImpressao]" +
                    ",T0.[StatusId] " +
                    ",T0.[CompanyId] " +
                    ",T2.[NomeFantasia] " +
                    ",T2.[CNPJ] " +
                    ",T2.[CPF] " +
                    ",cast(T0.[DocType] as integer) as [DocType]" +
                    ",T0.[KeyNfe] " +
                    ",T0.[CreateDate] " +
                    ",T0.[DocEntry] " +
                    ",T1.[DocNum] " +
                    ",T1.[Serial] " +
                    ",T1.[SeriesStr] As [Serie]" +
                    ",T1.[DocDate] " +
                    ",T1.[CardCode] " +
                    ",T1.[CardName] " +
                    ",T1.[CANCELED] " +
                    ",T1.[DocStatus] " +
                    ",T3.[TaxId0] " +
                    ",T3.[TaxId4] " +
                    ",T1.[BPLId] " +
                    ",T1.[BPLName] " +
                  "From [Process] T0 " +
                  $"Inner Join [{EscaparNomeSql(parametrosDaNfe.CompanyDb)}]..[O{tipoObj.TblSuffix}] T1 " +
                  "On T0.[DocEntry] = T1.[DocEntry] " +
                  $"Inner Join [{EscaparNomeSql(parametrosDaNfe.CompanyDb)}]..[{tipoObj.TblSuffix}12] T3 " +
                  "On T3.[DocEntry] = T1.[DocEntry] " +
                  "And  T0.[DocType] = T1.[ObjType] " +
                  $"Inner Join [{EscaparNomeSql(companyDbTaxOne)}]..[Entidade] T2 " +
                  $"On T2.[ID] = T0.[CompanyId] " +
                  $"Where T2.[ID] = {parametrosDaNfe.CompanyId} ";

                // queryDinamica is empty on the first pass and is set to " UNION ALL " at the end
                // of each pass, so every later branch is preceded by it. The filters below are
                // appended right after their branch, so each one lands in that branch's WHERE.
                if (!string.IsNullOrEmpty(queryDinamica))
                {
                    query = query + queryDinamica + querySQL;
                }
                else
                {
                    query += querySQL;
                }

                if (parametrosDaNfe.DateStart != null || parametrosDaNfe.DateEnd != null)
                {
                    if (parametrosDaNfe.DateStart > DateTime.MinValue && parametrosDaNfe.DateEnd > DateTime.MinValue)
                        query += $"And T1.[DocDate] >= '{parametrosDaNfe.DateStart?.ToString("yyyy-MM-dd")}' And T1.[DocDate] <= '{parametrosDaNfe.DateEnd?.ToString("yyyy-MM-dd")}' ";
                }

                if (parametrosDaNfe.Status.To<int>() > 0)
                    query += $"And T0.[StatusId] = {parametrosDaNfe.Status.To<int>()} ";

                if (parametrosDaNfe.DocEntry.To<int>() > 0)
                    query += $"And T0.[DocEntry] = {parametrosDaNfe.DocEntry.To<int>()} ";

                if (parametrosDaNfe.TipoDocumento.To<int>() > 0)
                    query += $"And T0.[DocType] = {parametrosDaNfe.TipoDocumento.To<int>()} ";

                if (parametrosDaNfe.BatchId > 0)
                    query += $"And T0.[BatchId] = {parametrosDaNfe.BatchId} ";

                if (!string.IsNullOrEmpty(parametrosDaNfe.ChaveAcesso))
                    query += $"And T0.[KeyNfe] = '{EscaparTextoSql(parametrosDaNfe.ChaveAcesso)}' ";

                if (!string.IsNullOrEmpty(parametrosDaNfe.CardCode))
                    query += $"And T1.[CardCode] = '{EscaparTextoSql(parametrosDaNfe.CardCode)}' ";

                // The partner name matches by containment through LIKE '%name%'. The escaped
                // quotes still apply.
                if (!string.IsNullOrEmpty(parametrosDaNfe.CardName))
                    query += $"And T1.[CardName] Like '%{EscaparTextoSql(parametrosDaNfe.CardName)}%' ";

                // A cleaned value longer than 11 characters is compared with TaxId0; anything
                // shorter is compared with TaxId4. The original formatted value, not the cleaned
                // one, goes into the SQL.
                if(!string.IsNullOrEmpty(parametrosDaNfe.CpfCnpj))
                {
                    if (parametrosDaNfe.CpfCnpj.NoAccents().NoSimbols().Length > 11)
                        query += $"And T3.[TaxId0] = '{EscaparTextoSql(parametrosDaNfe.CpfCnpj)}' ";
                    else
                        query += $"And T3.[TaxId4] = '{EscaparTextoSql(parametrosDaNfe.CpfCnpj)}' ";
                }

                // Assigned after the filters so the separator is only emitted in front of the next
                // branch, never after the last one.
                queryDinamica = " UNION ALL ";
                
            }

            // Defaults the page size to 50. This writes back into the caller's Parametros object.
            if (paramentrosConsluta.tamanho <= 0)
                paramentrosConsluta.tamanho = 50;

            
            // Paginate receives the whole UNION text together with pagina and tamanho.
            query = query.Paginate(paramentrosConsluta.pagina, paramentrosConsluta.tamanho);

            DataTable dt = new DataTable();
            try
            {
                dt = Connection.Instance.SqlServerQuery(query);
            }
            catch (Exception ex)
            {
                throw new Exception($"Erro: {ex.Message} :: Query: {query}");
            }

            if (dt.Rows.Count <= 0)
                return lstNotaFiscalRetorno;

            // Same NULL defaults as ObterDocumento. The extra columns map TaxId0 to CnpjParceiro
            // and TaxId4 to CpfParceiro.
            lstNotaFiscalRetorno = dt.AsEnumerable().Select(item => new NotaFiscalConsultaRetorno
            {
                BatchId = item.IsNull("BatchId") ? 0 : item.Field<long>("BatchId"),
                DocTotal = item.IsNull("DocTotal") ? 0 : item.Field<decimal>("DocTotal"),
                NfeValue = item.IsNull("NfeValue") ? 0 : item.Field<decimal>("NfeValue"),
                ExigeImpressao = item.IsNull("ExigeImpressao") ? 0 : item.Field<int>("ExigeImpressao"),
                StatusId = item.IsNull("StatusId") ? 0 : item.Field<int>("StatusId"),
                CompanyId = item.IsNull("CompanyId") ? 0 : item.Field<int>("CompanyId"),
                NomeFantasia = item.IsNull("NomeFantasia") ? string.Empty : item.Field<string>("NomeFantasia"),
                CNPJ = item.IsNull("CNPJ") ? string.Empty : item.Field<string>("CNPJ"),
                CPF = item.IsNull("CPF") ? string.Empty : item.Field<string>("CPF"),
                DocType = item.IsNull("DocType") ? 0 : item.Field<int>("DocType"),
                KeyNfe = item.IsNull("KeyNfe") ? string.Empty : item.Field<string>("KeyNfe"),
                CreateDate = item.IsNull("CreateDate") ? DateTime.MinValue : item.Field<DateTime>("CreateDate"),
                DocEntry = item.IsNull("DocEntry") ? 0 : item.Field<int>("DocEntry"),
                DocNum = item.IsNull("DocNum") ? 0 : item.Field<int>("DocNum"),
                Serial = item.IsNull("Serial") ? 0 : item.Field<int>("Serial"),
                Serie = item.IsNull("Serie") ? string.Empty : item.Field<string>("Serie"),
                DocDate = item.IsNull("DocDate") ? DateTime.MinValue : item.Field<DateTime>("DocDate"),
                CardCode = item.IsNull("CardCode") ? string.Empty : item.Field<string>("CardCode"),
                CardName = item.IsNull("CardName") ? string.Empty : item.Field<string>("CardName"),
                CnpjParceiro = item.IsNull("TaxId0") ? string.Empty : item.Field<string>("TaxId0"),
                CpfParceiro = item.IsNull("TaxId4") ? string.Empty : item.Field<string>("TaxId4"),
                CANCELED = item.IsNull("CANCELED") ? string.Empty : item.Field<string>("CANCELED"),
                DocStatus = item.IsNull("DocStatus") ? string.Empty : item.Field<string>("DocStatus"),
                BPLId = item.IsNull("BPLId") ? string.Empty : item.Field<string>("BPLId"),
                BPLName = item.IsNull("BPLName") ? string.Empty : item.Field<string>("BPLName"),
            }).ToList();

            // History is attached only when the request sets comHistorico, and then with one
            // ProcessHist query per returned document.
            CarregarHistoricos(lstNotaFiscalRetorno, paramentrosConsluta);

            return lstNotaFiscalRetorno;
        }

        /// <summary>
        /// Doubles each single quote so the value stays inside its quoted literal. A null input
        /// returns null, which is why callers test IsNullOrEmpty first.
        /// </summary>
        private static string EscaparTextoSql(string valor)
        {
            return valor?.Replace("'", "''");
        }

        /// <summary>
        /// Doubles each closing bracket so a name placed inside [...] cannot end the identifier
        /// early, for example db]x becomes db]]x.
        /// </summary>
        private static string EscaparNomeSql(string nome)
        {
            return nome?.Replace("]", "]]");
        }
        
        private void CarregarHistoricos(List<NotaFiscalConsultaRetorno> retorno, Parametros paramentrosConsluta)
        {
            if (!paramentrosConsluta.comHistorico)
                return;

            foreach(var doc in retorno)
                CarregarHistorico(doc);
        }

        /// <summary>
        /// Looks up Entidade rows by BusinessPlaceId and requires exactly one. Zero or several
        /// matches throw, and the single match's ID is written back into the caller's parameters.
        /// </summary>
        private void SetEntidade(Parametros paramentrosConsluta)
        {
            Entidade entidadeBase = DBTaxOne.CreateObject<Entidade>();
            TableQuery query = new TableQuery(entidadeBase, false);
            query.Where.Add(new QueryParam(entidadeBase.Collumns[Entidade.FieldsName.BusinessPlaceId], paramentrosConsluta.bplId));

            List<Entidade> entidades = entidadeBase.FillCollection<Entidade>(query).ToList();

            if (entidades.Count() > 1)
            {
                throw new Exception($"Foi encontrada mais de uma entidade configurada com o BPLID {paramentrosConsluta.bplId}");
            }

            if (!entidades.Any())
            {
                throw new Exception($"Não encontrada entidade configurada com o BPLID {paramentrosConsluta.bplId}");
            }

            Entidade entidade = entidades.FirstOrDefault() ?? new Entidade { ID = 0 };
            paramentrosConsluta.entidadeId = entidade.ID;
        }

        #endregion

        #region Metodos Ok
        /// <summary>
        /// Passes the XML and the direction straight to ImportService and returns its string.
        /// </summary>
        public string AddByApi(string xml, InOrOutEnum isOutPut)
            => _importService.AddByApi(xml, isOutPut);

        /// <summary>
        /// Requires an authorized process. It reads procNFe{KeyNfe}.xml from the folder that
        /// ObterCaminhoDoXmlSefaz derives from the authorization date, and returns the text as
        /// Base64 of its UTF-8 bytes. Any failure is rethrown as a new exception that keeps only
        /// the original message.
        /// </summary>
        public string ObterXml(Process process, SettingCompany company)
        {
            try
            {
                if (!process.IsAutorized())
                {
                    throw new Exception("Documento não foi autorizado!");
                }

                var strXml = company.ObterCaminhoDoXmlSefaz($"procNFe{process.KeyNfe}.xml", process.DataDeAutorizacao);

                if (!File.Exists(strXml)) { throw new Exception($"Arquivo .xml não encontrado no caminho {strXml}."); }

                var xml = File.ReadAllText(strXml);

                return Convert.ToBase64String(Encoding.UTF8.GetBytes(xml ?? string.Empty));
            }
            catch (Exception ex)
            {

                throw new Exception("Erro ao obter Pdf da NF-e. Erro: " + ex.Message);
            }
        }

        /// <summary>
        /// Serves the DANFE PDF already on disk. Unlike the JSON overload, it never asks the
        /// document service to produce a missing file, so an absent file throws.
        /// </summary>
        public byte[] ObterPdfNfe(Process process, SettingCompany company)
        {
            try
            {
                if (!process.IsAutorized())
                {
                    throw new Exception("Documento não foi autorizado!");
                }

                DiretorioConfigurado(company);

                var arquivoPdfDanfe = ObterArquivoPdf(company, process);
                
                ArquivoExisteNoCaminho(arquivoPdfDanfe);

                return ObterPdf(arquivoPdfDanfe);
            }
            catch (Exception ex)
            {

                throw new Exception("Erro ao obter Pdf da NF-e. Erro: " + ex.Message);
            }
        }

        /// <summary>
        /// Takes only the first element of a JSON array of Parametros. It resolves the document
        /// through ObterProcess, then reloads the full Process entity by BatchId, because
        /// ObterProcess returns only the string-typed DadosDaNfe.
        /// </summary>
        public byte[] ObterPdfNfe(string strJason)
        {
            try
            {
                var parametros = _jsonSerializer.Deserialize<List<Parametros>>(strJason).FirstOrDefault();

                if (parametros == null)
                {
                    throw new Exception("Parâmetros de consulta não encontrado.");
                }

                ValidarParametros(parametros);

                var company = _settngService.GetSettingByCompanyId(parametros.entidadeId.To<int>());

                var process = DBInvOne.GetByKey<Process>(ObterProcess(company, parametros.numeroDocumento, parametros.tipoDocumento).BatchId);

                if (!process.IsAutorized())
                {
                    throw new Exception("Documento não foi autorizado!");
                }

                DiretorioConfigurado(company);

                // A missing file, or one at or under the size threshold, triggers
                // TenteObterODanfDaNfe on the service chosen for this company. The existence check
                // after it decides whether the call produced a file.
                if (!ArquivoDeDanfeExiste(process, company))
                {
                    _fabricaDeServicos.ObterServicoDeComunicacaoDaSefaz(company).TenteObterODanfDaNfe(process, company);
                }

                var arquivoPdf = ObterArquivoPdf(company, process);

                ArquivoExisteNoCaminho(arquivoPdf);

                return ObterPdf(arquivoPdf);
            }
            catch (Exception ex)
            {

                throw new Exception("Erro ao obter Pdf da NF-e. Erro: " + ex.Message);
            }
        }

        /// <summary>
        /// Returns JSON with document data and the PDF as text. process is the DadosDaNfe used for
        /// the response fields, while procsss is the reloaded Process entity used for file paths
        /// and the document service.
        /// </summary>
        public string RetornoDfe(string strJason)
        {
            try
            {
                var parametros = _jsonSerializer.Deserialize<List<Parametros>>(strJason).FirstOrDefault();

                if (parametros == null)
                {
                    throw new Exception("Parâmetros de consulta não encontrado.");
                }

                ValidarParametros(parametros);

                var company = _settngService.GetSettingByCompanyId(parametros.entidadeId.To<int>());

                var process = ObterProcess(company, parametros.numeroDocumento, parametros.tipoDocumento);

                var procsss = DBInvOne.GetByKey<Process>(process.BatchId);

                DiretorioConfigurado(company);

                // When the DANFE is missing or too small, LerORetornoEnvio is asked to read the
                // transmission return instead of TenteObterODanfDaNfe. The file must exist
                // afterwards or the method fails.
                if (!ArquivoDeDanfeExiste(procsss, company))
                {
                    _fabricaDeServicos.ObterServicoDeComunicacaoDaSefaz(company).LerORetornoEnvio(procsss, company, true);
                }

                var arquivoPdf = ObterArquivoPdf(company, procsss);

                ArquivoExisteNoCaminho(arquivoPdf);

                var retorno = new RetornoNfe()
                {
                    Sucesso = true,
                    Menssagem = "Documento encontrado",
                    NumeroLoteNfe = process.BatchId,
                    NumeroNfe = process.Serial,
                    SerieNfe = process.Serie,
                    ChaveNfe = process.KeyNfe,
                    StatusNfe = ObterStatus(process),
                    ArquivoPdf = ObterPdfStr(arquivoPdf)
                };

                return _jsonSerializer.Serialize(retorno);
            }
            catch (Exception ex)
            {
                var retorno = new RetornoNfe()
                {
                    Sucesso = false,
                    Menssagem = "Erro ao obter NF-e. Erro: " + ex.Message
                };

                return _jsonSerializer.Serialize(retorno);
            }
        }

        /// <summary>
        /// Lists entities with their folder settings as JSON. entidadeId 0 means all entities.
        /// EntityHelper.GetEntities then narrows the list by ambiente and usuario. A null parameter
        /// object ends in the catch and is returned as a failure JSON.
        /// </summary>
        public string ObterEmpresas(Parametros parametros)
        {
            try
            {
                if (parametros == null)
                {
                    throw new Exception("Parâmetros de consulta não encontrado.");
                }

                var entidadeId = parametros.entidadeId == 0 ? 0 : parametros.entidadeId.To<int>();

                var entidades = DBTaxOne.GetAll<Entidade>().Where(c => entidadeId == 0 || c.ID == entidadeId).ToList();

                entidades = TaxOne.DI.Helpers.EntityHelper.GetEntities(entidades, parametros.ambiente, parametros.usuario);

                if (entidades.IsEmpty())
                {
                    return _jsonSerializer.Serialize(new RetornoDeConsultaDeEmpresas
                    {
                        Sucesso = false,
                        Menssagem = "Nenhum documento encontrado!",
                    });
                }
                
                var retorno = new RetornoDeConsultaDeEmpresas
                {
                    Sucesso = true,
                    Menssagem = "Sucesso!",
                    Empresas = ObterEmpresas(entidades)
                };

                return _jsonSerializer.Serialize(retorno);
            }
            catch (Exception ex)
            {
                var retorno = new RetornoDeConsultaDeEmpresas
                {
                    Sucesso = false,
                    Menssagem = "Erro ao obter Empresas. Erro: " + ex.Message
                };

                return _jsonSerializer.Serialize(retorno);
            }
        }

        /// <summary>
        /// Makes one SettingCompany query per entity. Entities without settings get empty paths
        /// from ObterConfiguracoes and the default value of CriarSubpastasPorPeriodo.
        /// </summary>
        private List<Empresas> ObterEmpresas(List<Entidade> entidades)
        {
            var retorno = new List<Empresas>();

            foreach (var entidade in entidades)
            {
                var settings = ObterConfiguracoes(entidade.ID);
                retorno.Add(new Empresas()
                {
                    ID = entidade.ID,
                    RazaoSocial = entidade.RazaoSocial,
                    NomeFantasia = entidade.NomeFantasia,
                    Cnpj = entidade.CNPJ,
                    Cpf = entidade.CPF,
                    Ie = entidade.IE,
                    Im = entidade.IM,
                    DiretorioPdf = settings.PathToDanfe,
                    DiretorioXml = settings.PathToSefazXml,
                    SubpastasPorPeriodo = settings.CriarSubpastasPorPeriodo
                });
            }

            return retorno;
        }

        /// <summary>
        /// A positive entidadeId filters by ID. Zero or a negative value returns every Entidade.
        /// </summary>
        public List<Entidade> ObterEntidades(int entidadeId)
        {
            Entidade entidade = DBTaxOne.CreateObject<Entidade>();
            TableQuery query = new TableQuery(entidade, false);

            if (entidadeId > 0)
            {
                query.Where.Add(new QueryParam(entidade.Collumns[Entidade.FieldsName.ID], entidadeId));
            }

            return entidade.FillCollection<Entidade>(query).ToList();
        }

        /// <summary>
        /// Returns the first SettingCompany for the entity. When none exists, it returns a new
        /// object with both paths set to empty strings, so callers can read them without a null
        /// check.
        /// </summary>
        public SettingCompany ObterConfiguracoes(int entidadeId)
        {
            SettingCompany settingCompany = DBInvOne.CreateObject<SettingCompany>();
            TableQuery query = new TableQuery(settingCompany, false);
            query.Where.Add(new QueryParam(settingCompany.Collumns[SettingCompany.FieldsName.CompanyId], entidadeId));

            settingCompany = settingCompany.FillCollection<SettingCompany>(query).FirstOrDefault();
            if (settingCompany == null)
            {
                settingCompany = new SettingCompany();
                settingCompany.PathToDanfe = string.Empty;
                settingCompany.PathToSefazXml = string.Empty;
            }

            return settingCompany;
        }

        /// <summary>
        /// Fetches documents through ProcessFollowUpService.GetDocs with the mapped filters. Each
        /// row goes through ObterDadosNfe, which runs its own history query, so a result of n rows
        /// costs n extra queries.
        /// </summary>
        public string ObterNotasFiscais(Parametros parametros)
        {
            try
            {
                if (parametros == null)
                {
                    throw new Exception("Parâmetros de consulta não encontrado.");
                }

                var parametrosDaNfe = ObterParametrosNfe(parametros);

                DataTable documentos = _followUpService.GetDocs(parametrosDaNfe);

                // A null table or zero rows is reported as Sucesso = false with "Nenhum documento
                // encontrado!".
                if (documentos == null || documentos?.Rows?.Count <= 0)
                {
                    return _jsonSerializer.Serialize(new RetornoDeConsultaDaNfe
                    {
                        Sucesso = false,
                        Menssagem = "Nenhum documento encontrado!",
                    });
                }

                var retorno = new RetornoDeConsultaDaNfe
                {
                    Sucesso = true,
                    Menssagem = "Sucesso!"
                };

                foreach (DataRow row in documentos?.Rows)
                {
                    retorno.DadosDaNfe.Add(ObterDadosNfe(row));
                }

                // Raised before serializing because each document carries up to ten history
                // entries. The value stays on the shared serializer for later calls on this
                // instance.
                _jsonSerializer.MaxJsonLength = Int32.MaxValue;
                
                return _jsonSerializer.Serialize(retorno);
            }
            catch (Exception ex)
            {
                var retorno = new RetornoDeConsultaDaNfe
                {
                    Sucesso = false,
                    Menssagem = "Erro ao obter NF-e. Erro: " + ex.Message
                };

                return _jsonSerializer.Serialize(retorno);
            }
        }

        /// <summary>
        /// Keeps the ten most recent history rows, ordered by DateAdd descending, so a document
        /// with 15 rows returns its newest 10. Each column is converted with To&lt;T&gt;, and the
        /// nullable fields use To&lt;bool?&gt; or To&lt;int?&gt;.
        /// </summary>
        private List<DadosHistNfe> ObterHistorico(long batchId)
        {
            try
            {
                var datasDoEnvio = _followUpService.GetDocHist(batchId).Select().OrderByDescending(c => c[ProcessHist.FieldsName.DateAdd].To<DateTime>()).Take(10);

                var dadosHistNfe = new List<DadosHistNfe>();

                foreach (var eventResult in datasDoEnvio)
                {
                    dadosHistNfe.Add(new DadosHistNfe
                    {
                        BatchId = eventResult?[ProcessHist.FieldsName.BatchId].To<string>(),
                        EnviromentId = eventResult?[ProcessHist.FieldsName.EnviromentId].To<string>(),
                        StatusId = eventResult?[ProcessHist.FieldsName.StatusId].To<string>(),
                        DataRetorno = eventResult?[ProcessHist.FieldsName.DateReturn].To<string>(),
                        ReturnId = eventResult?[ProcessHist.FieldsName.ReturnId].To<string>(),
                        Historico = eventResult?[ProcessHist.FieldsName.Hist].To<string>(),
                        DataCriacao = eventResult?[ProcessHist.FieldsName.DateAdd].To<string>(),
                        Usuario = eventResult?[ProcessHist.FieldsName.UserName].To<string>(),
                        Maquina = eventResult?[ProcessHist.FieldsName.Machine].To<string>(),
                        State = eventResult?[ProcessHist.FieldsName.State].To<string>(),
                        KeyNfe = eventResult?[ProcessHist.FieldsName.KeyNfe].To<string>(),
                        EventType = eventResult?[ProcessHist.FieldsName.EventType].To<string>(),
                        NumSeq = eventResult?[ProcessHist.FieldsName.NumSeq].To<string>(),
                        ProtocolNumber = eventResult?[ProcessHist.FieldsName.ProtocolNumber].To<string>(),
                        IsExtemporaneous = eventResult?[ProcessHist.FieldsName.IsExtemporaneous].To<bool?>(),
                        ProvedorSefazId = eventResult?[ProcessHist.FieldsName.ProvedorSefazId].To<int?>(),
                        EmailStatudId = eventResult?[ProcessHist.FieldsName.EmailStatusId].To<int?>(),
                        TpEmis = eventResult?[ProcessHist.FieldsName.tpEmis].To<int?>(),
                        StatusWebClientId = eventResult?[ProcessHist.FieldsName.StatusWebClientId].To<int?>()
                    });
                }

                return dadosHistNfe;
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
        }

        /// <summary>
        /// Maps API parameters to ParametrosDaNfe. Empty strings become empty strings or
        /// DateTime.MinValue. Dates are parsed with the invariant culture, and cpfcnpj passes
        /// through FormataCpfCnpj. Uf is always empty, and status is cast straight to
        /// ProcessStatusEnum.
        /// </summary>
        private ParametrosDaNfe ObterParametrosNfe(Parametros parametros)
        {
            return new ParametrosDaNfe
            {
                BatchId = parametros == null ? 0 : parametros.batchId.To<long>(),
                CompanyId = parametros.entidadeId.To<int>(),
                CardCode = string.IsNullOrEmpty(parametros.cardcode) ? string.Empty : parametros.cardcode,
                DateStart = string.IsNullOrEmpty(parametros.datainicial) ? DateTime.MinValue : parametros.datainicial.ParseJsonDate(CultureInfo.InvariantCulture),
                DateEnd = string.IsNullOrEmpty(parametros.datafinal) ? DateTime.MinValue : parametros.datafinal.ParseJsonDate(CultureInfo.InvariantCulture),
                Status = (ProcessStatusEnum)(parametros.status),
                CompanyDb = string.IsNullOrEmpty(parametros.ambiente) ? string.Empty : parametros.ambiente,
                ChaveAcesso = string.IsNullOrEmpty(parametros.chave) ? string.Empty : parametros.chave,
                Uf = string.Empty,
                DocEntry = parametros.numeroDocumento.IsZeroOrNull() ? 0 : parametros.numeroDocumento,
                TipoDocumento = parametros.tipoDocumento.IsZeroOrNull() ? 0 : parametros.tipoDocumento,
                CardName = string.IsNullOrEmpty(parametros.cardname) ? string.Empty : parametros.cardname,
                CpfCnpj = string.IsNullOrEmpty(parametros.cpfcnpj) ? string.Empty : parametros.cpfcnpj.FormataCpfCnpj()
            };
        }

        /// <summary>
        /// Inserts one supplier unit record from the first element of a JSON array. The entity must
        /// be positive and must exist. After Add, unicFrn.Id is read to report the created record's
        /// ID in the response.
        /// </summary>
        public string CadastrarUnidadeFornecedor(string strJason)
        {
            try
            {
                var parametros = _jsonSerializer.Deserialize<List<UnidadeFornecedor>>(strJason).FirstOrDefault();

                if (parametros == null)
                {
                    throw new Exception("Parâmetros de cadastro não informado.");
                }

                if (parametros.entidadeId <= 0)
                {
                    throw new Exception("Entidade não informada.");
                }

                var entidade = DBTaxOne.GetByKey<Entidade>(parametros.entidadeId);

                if (entidade == null)
                {
                    throw new Exception($"Não encontrada entidade com o código {parametros.entidadeId}.");
                }

                var unicFrn = DBInvOne.CreateObject<Importers.UnitMeasureBySupplier>();
                unicFrn.CompanyId = entidade.ID;
                unicFrn.CardCode = parametros.codigoFornecedor;
                unicFrn.CardName = parametros.nomeFornecedor;
                unicFrn.VendorCatalog = parametros.catalogoFornecedor;
                unicFrn.ItemCode = parametros.codigoItem;
                unicFrn.ItemName = parametros.descricaoItem;
                unicFrn.UnitItem = parametros.unidadeDoItem;
                unicFrn.UnitSupplier = parametros.unidadeDoFornecedor;
                unicFrn.Quantity = parametros.quantidade;
                unicFrn.UomEntry = parametros.unidadeDoGrupoDeUm;
                unicFrn.XMLTaxedQuantity = parametros.quantidadeTributadaDoXml;
                unicFrn.VendorCatalogQuantity = parametros.quantidadeCatalogoFornecedor;
                unicFrn.Add();

                var retorno = new RetornoUnFornecedor
                {
                    Sucesso = true,
                    Menssagem = $"Cadastro de Unidade por Fornecedor inserido com o ID {unicFrn.Id} na entidade {entidade.ID} - {entidade.NomeFantasia}",
                    NumeroUnFornecedor = unicFrn.Id
                };

                return _jsonSerializer.Serialize(retorno);
            }
            catch (Exception ex)
            {
                var retorno = new RetornoUnFornecedor
                {
                    Sucesso = false,
                    Menssagem = "Erro ao inserir o Cadastro de Unidade por Fornecedor. Erro: " + ex.Message
                };

                return _jsonSerializer.Serialize(retorno);
            }
        }

        /// <summary>
        /// Updates an existing record found by id. The entity is taken from the stored CompanyId,
        /// so the request's entidadeId cannot move the record. Every other field is overwritten,
        /// and fields absent from the JSON carry their C# defaults (null, 0, false) into the row.
        /// </summary>
        public string AtualizarUnidadeFornecedor(string strJason)
        {
            try
            {

                var parametros = _jsonSerializer.Deserialize<List<UnidadeFornecedor>>(strJason).FirstOrDefault();

                if (parametros == null)
                {
                    throw new Exception("Parâmetros de cadastro não informado.");
                }

                if (parametros.id <= 0)
                {
                    throw new Exception("Cadastro de unicdade forncecedor não informado.");
                }

                var unicFrn = DBInvOne.GetByKey<Importers.UnitMeasureBySupplier>(parametros.id);

                if (unicFrn == null)
                {
                    throw new Exception($"Não encontrado cadastro de unicdade forncecedor com o código {parametros.id}.");
                }

                var entidade = DBTaxOne.GetByKey<Entidade>(unicFrn.CompanyId);

                if (entidade == null)
                {
                    throw new Exception($"Não encontrada entidade com o código {parametros.entidadeId}.");
                }
                
                unicFrn.CompanyId = entidade.ID;
                unicFrn.CardCode = parametros.codigoFornecedor;
                unicFrn.CardName = parametros.nomeFornecedor;
                unicFrn.VendorCatalog = parametros.catalogoFornecedor;
                unicFrn.ItemCode = parametros.codigoItem;
                unicFrn.ItemName = parametros.descricaoItem;
                unicFrn.UnitItem = parametros.unidadeDoItem;
                unicFrn.UnitSupplier = parametros.unidadeDoFornecedor;
                unicFrn.Quantity = parametros.quantidade;
                unicFrn.UomEntry = parametros.unidadeDoGrupoDeUm;
                unicFrn.XMLTaxedQuantity = parametros.quantidadeTributadaDoXml;
                unicFrn.VendorCatalogQuantity = parametros.quantidadeCatalogoFornecedor;
                unicFrn.Update();

                var retorno = new RetornoUnFornecedor
                {
                    Sucesso = true,
                    Menssagem = $"Cadastro de Unidade por Fornecedor atualizado com o ID {unicFrn.Id} na entidade {entidade.ID} - {entidade.NomeFantasia}"
                };

                return _jsonSerializer.Serialize(retorno);
            }
            catch (Exception ex)
            {
                var retorno = new RetornoUnFornecedor
                {
                    Sucesso = false,
                    Menssagem = "Erro ao inserir o Cadastro de Unidade por Fornecedor. Erro: " + ex.Message
                };

                return _jsonSerializer.Serialize(retorno);
            }
        }

        /// <summary>
        /// Checks entity, document number and document type in that order. The first value that is
        /// not positive throws.
        /// </summary>
        private void ValidarParametros(Parametros parametros)
        {
            if (parametros.entidadeId <= 0)
            {
                throw new Exception("Entidade não informada.");
            }
            if (parametros.numeroDocumento <= 0)
            {
                throw new Exception("Número do Documento não informado.");
            }
            if (parametros.tipoDocumento <= 0)
            {
                throw new Exception("Tipo do Documento não informado.");
            }
        }

        /// <summary>
        /// Looks up the ProcessStatus row by the StatusId string and returns its Description.
        /// </summary>
        private string ObterStatus(DadosDaNfe process)
        {
            return DBInvOne.GetByKey<ProcessStatus>(process.StatusId).Description;
        }

        /// <summary>
        /// An empty path yields an empty array rather than a file read.
        /// </summary>
        private byte[] ObterPdf(string nomeArquivo)
        {
            if (string.IsNullOrEmpty(nomeArquivo))
                return new byte[] { };

            return File.ReadAllBytes(nomeArquivo);
        }

        /// <summary>
        /// An empty path yields an empty string.
        /// </summary>
        private string ObterPdfStr(string nomeArquivo)
        {
            if (string.IsNullOrEmpty(nomeArquivo))
                return string.Empty;

            var readText = File.ReadAllBytes(nomeArquivo); 

            // a página de código do Encoding.Default do Windows em português (1252): cada byte vira um caractere, também sob o Mono
            return Encoding.GetEncoding(1252).GetString(readText, 0, readText.Length);
        }

        /// <summary>
        /// Finds the process of one document by DocEntry (numero) and object type (documento)
        /// inside the company database of the settings. The row goes to ObterDadosNfe, which throws
        /// "Documento não encontrado." when there is none.
        /// </summary>
        private DadosDaNfe ObterProcess(SettingCompany company, int numero, int documento)
        {
            // documento is cast to eDocumentObjectType to pick which document and tax-extension
            // tables the query joins.
            Document document = new Document(company.CompanyDb, (eDocumentObjectType)documento);
            DocumentTaxExtension documentTaxExt = new DocumentTaxExtension(company.CompanyDb, (eDocumentObjectType)documento);
            BusinessPartner businessPartner = new BusinessPartner(company.CompanyDb);
            Process process = DBInvOne.CreateObject<Process>();
            Entidade entity = DBTaxOne.CreateObject<Entidade>();
            process.WithoutNotLock = true;


            TableQuery query = new TableQuery(process, false, "T0");
            // The T0, T1, T2, T5 and T6 aliases here must match the ones GetCollumns uses, or the
            // selected fields will not resolve.
            query.Fields = GetCollumns(true);
            query.Joins.Add(new Join(new TableQuery(document, false, "T1"),
                      new WhereCollection{
                        new QueryParam(document.Collumns[Document.FieldsName.DocEntry])
                        { Value1Column = new QueryParam(process.Collumns[Process.FieldsName.DocEntry]) },
                        new QueryParam(document.Collumns[Document.FieldsName.ObjType])
                        { Value1Column = new QueryParam(process.Collumns[Process.FieldsName.DocType]) }
                                      }));
            query.Joins.Add(new Join(new TableQuery(entity, false, "T2"),
                new WhereCollection{
                        new QueryParam(entity.Collumns[Entidade.FieldsName.ID])
                        { Value1Column = new QueryParam(process.Collumns[Process.FieldsName.CompanyId]) }
                              }));
            query.Joins.Add(new Join(new TableQuery(businessPartner, false, "T5"),
                new WhereCollection
                {
                    new QueryParam(businessPartner.Collumns[BusinessPartner.FieldsName.CardCode])
                    { Value1Column = new QueryParam(document.Collumns[Document.FieldsName.CardCode]) }
                }));
            // Makes the business partner join a LEFT JOIN, so a document whose CardCode has no
            // partner row still returns, with a null CardFName. The tax extension join below is
            // made left in the same way.
            query.Joins.Last().RelationShip = eJoinRelationShip.Left;
            query.Where.Add(new QueryParam(entity.Collumns[Entidade.FieldsName.CompanyDb], company.CompanyDb));
            query.Where.Add(new QueryParam(document.Collumns[Document.FieldsName.DocEntry], numero));
            query.Where.Add(new QueryParam(document.Collumns[Document.FieldsName.ObjType], documento));
            query.Joins.Add(new Join(new TableQuery(documentTaxExt, false, "T6"),
                new WhereCollection
                {
                    new QueryParam(documentTaxExt.Collumns[DocumentTaxExtension.FieldsName.DocEntry])
                    { Value1Column = new QueryParam(process.Collumns[Process.FieldsName.DocEntry]) },
                    new QueryParam(documentTaxExt.Collumns[DocumentTaxExtension.FieldsName.ObjectType])
                    { Value1Column = new QueryParam(process.Collumns[Process.FieldsName.DocType]) }
                }));
            query.Joins.Last().RelationShip = eJoinRelationShip.Left;


            // The generator returns the SQL text in Item1 and its parameters in Item2, and both go
            // to SqlServerQuery.
            var statment = Nampula.DI.SqlDialects.SqlDialectFactory.Generator.GetSelectStatment(query);

            DataTable dt = Connection.Instance.SqlServerQuery(statment.Item1, statment.Item2);
            DataRow row = (dt.Rows.Count > 0) ? dt.Rows[0] : null;

            return ObterDadosNfe(row);
        }

        /// <summary>
        /// Converts a document row to DadosDaNfe with every value as a string. A null row throws.
        /// History is loaded only when BatchId is not zero.
        /// </summary>
        private DadosDaNfe ObterDadosNfe(DataRow row)
        {
            if (row == null)
            {
                throw new Exception("Documento não encontrado.");
            }

            var batchId = row[Process.FieldsName.BatchId].To<long>();
            var dhHists = new List<DadosHistNfe>();

            if (!batchId.IsZeroOrNull())
            {
                dhHists = ObterHistorico(batchId);
            }

            return new DadosDaNfe()
            {
                BatchId = row?[Process.FieldsName.BatchId].To<string>(),
                ExigeImpressao = row?[Process.FieldsName.ExigeImpressao].To<string>(),
                StatusId = row?[Process.FieldsName.StatusId].To<string>(),
                CompanyId = row?[Process.FieldsName.CompanyId].To<string>(),
                NomeFantasia = row?[Entidade.FieldsName.NomeFantasia].To<string>(),
                CNPJ = row?[Entidade.FieldsName.CNPJ].To<string>(),
                DocType = row?[Process.FieldsName.DocType].To<string>(),
                KeyNfe = row?[Process.FieldsName.KeyNfe].To<string>(),
                CreateDate = row?[Process.FieldsName.CreateDate].To<string>(),
                ModelId = row?[Process.FieldsName.ModelId].To<string>(),
                LayoutVersion = row?[Process.FieldsName.LayoutVersion].To<string>(),
                DocEntry = row?[Process.FieldsName.DocEntry].To<string>(),
                DocNum = row?[Document.FieldsName.DocNum].To<string>(),
                Serial = row?[Document.FieldsName.Serial].To<string>(),
                Serie = row?[Document.FieldsName.SeriesStr].To<string>(),
                DocDate = row?[Document.FieldsName.DocDate].To<string>(),
                CardCode = row?[Document.FieldsName.CardCode].To<string>(),
                CardName = row?[Document.FieldsName.CardName].To<string>(),
                CardFName = row?[BusinessPartner.FieldsName.CardFName].To<string>(),
                CnpjCpfParceiro = ObterCpfOuCnpjParceiro(row),
                CANCELED = row?[Document.FieldsName.CANCELED].To<string>(),
                DocStatus = row?[Document.FieldsName.DocStatus].To<string>(),
                NumeroDaRota = row?[Process.FieldsName.NumeroDaRota].To<string>(),
                Historico = dhHists
            };
        }

        /// <summary>
        /// Prefers TaxId4 when it is non-empty and otherwise returns TaxId0, which may itself be
        /// null.
        /// </summary>
        private string ObterCpfOuCnpjParceiro(DataRow row)
        {
            if (!string.IsNullOrEmpty(row?.Field<string>(DocumentTaxExtension.FieldsName.TaxId4)))
            {
                return row?.Field<string>(DocumentTaxExtension.FieldsName.TaxId4);
            }
            return row?.Field<string>(DocumentTaxExtension.FieldsName.TaxId0);
        }

        /// <summary>
        /// Throws when GetPathToDanfe(null) is empty. CheckIfExistsPath below runs the same test
        /// with a different message.
        /// </summary>
        private void DiretorioConfigurado(SettingCompany company)
        {
            if(string.IsNullOrEmpty(company.GetPathToDanfe(null)))
            {
                throw new Exception($"Diretório do danfe não foi configurado nos parâmetros de configuração para e empresa [{company.CompanyId}-{company.CompanyName}].");
            }
        }

        /// <summary>
        /// True only when the PDF exists and its size in whole kilobytes exceeds PDF_CORROMPIDO.
        /// The file is read completely just to get its length.
        /// </summary>
        public bool ArquivoDeDanfeExiste(Process process, SettingCompany company)
        {
            string arquivoPdfDanfe = ObterArquivoPdf(company, process);

            if (!File.Exists(arquivoPdfDanfe))
            {
                return false;
            }

            var fileSizeKB = File.ReadAllBytes(arquivoPdfDanfe).Length / 1024;

            return fileSizeKB > PDF_CORROMPIDO;
        }

        /// <summary>
        /// The DANFE file is named {KeyNfe}.pdf and placed in the folder ObterCaminhoDoDanfe
        /// derives from the authorization date. ObterPdfNfe, RetornoDfe and ArquivoDeDanfeExiste
        /// all depend on this single naming rule.
        /// </summary>
        private string ObterArquivoPdf(SettingCompany company, Process process)
        {
            return company.ObterCaminhoDoDanfe($"{process.KeyNfe}.pdf", process.DataDeAutorizacao);
        }

        /// <summary>
        /// Throws with the path in the message, so the caller can see where the file was expected.
        /// </summary>
        private void ArquivoExisteNoCaminho(string fileName)
        {
            if (!File.Exists(fileName))
            {
                throw new Exception("Arquivo do danfe não encontrado em [{0}].\nVerifique se o documento foi autorizado.".Fmt(fileName));
            }
        }

        /// <summary>
        /// Builds the fixed field list used by ObterProcess and read back by ObterDadosNfe.
        /// DocEntry is taken from the document alias T1, using the Process field name.
        /// </summary>
        public TableAdapterFieldCollection GetCollumns(bool forQuery = false)
        {
            TableQuery query = new TableQuery(new Process(), true, "T0");
            TableQuery document = new TableQuery(new Document(), true, "T1");
            TableQuery entityQuery = new TableQuery(DBTaxOne.CreateObject<Entidade>(), true, "T2");
            TableQuery businessPartnerQuery = new TableQuery(new BusinessPartner(), true, "T5");
            TableQuery documentTaxExt = new TableQuery(new DocumentTaxExtension(), true, "T6");

            var fields = new TableAdapterFieldCollection();
            fields.Add(query.Fields[Process.FieldsName.BatchId]);
            fields.Add(query.Fields[Process.FieldsName.ExigeImpressao]);
            fields.Add(query.Fields[Process.FieldsName.StatusId]);
            fields.Add(query.Fields[Process.FieldsName.CompanyId]);
            fields.Add(entityQuery.Fields[Entidade.FieldsName.NomeFantasia]);
            fields.Add(entityQuery.Fields[Entidade.FieldsName.CNPJ]);
            fields.Add(query.Fields[Process.FieldsName.DocType]);
            fields.Add(query.Fields[Process.FieldsName.KeyNfe]);
            fields.Add(query.Fields[Process.FieldsName.CreateDate]);
            fields.Add(query.Fields[Process.FieldsName.ModelId]);
            fields.Add(query.Fields[Process.FieldsName.LayoutVersion]);
            fields.Add(document.Fields[Process.FieldsName.DocEntry]);
            fields.Add(document.Fields[Document.FieldsName.DocNum]);
            fields.Add(document.Fields[Document.FieldsName.Serial]);
            fields.Add(document.Fields[Document.FieldsName.SeriesStr]);
            fields.Add(document.Fields[Document.FieldsName.DocDate]);
            fields.Add(document.Fields[Document.FieldsName.CardCode]);
            fields.Add(document.Fields[Document.FieldsName.CardName]);
            fields.Add(businessPartnerQuery.Fields[BusinessPartner.FieldsName.CardFName]);
            fields.Add(document.Fields[Document.FieldsName.CANCELED]);
            fields.Add(document.Fields[Document.FieldsName.DocStatus]);
            fields.Add(query.Fields[Process.FieldsName.NumeroDaRota]);
            fields.Add(documentTaxExt.Fields[DocumentTaxExtension.FieldsName.TaxId0]);
            fields.Add(documentTaxExt.Fields[DocumentTaxExtension.FieldsName.TaxId4]);

            // For queries, adds every remaining Process column. Names already in the list are
            // skipped by case-insensitive comparison, so BatchId, for example, is not selected
            // twice.
            if (forQuery)
            {
                foreach (var field in query.Fields)
                {
                    if (!fields.Any(c => string.Equals(c.Name, field.Name, StringComparison.InvariantCultureIgnoreCase)))
                    {
                        fields.Add(field);
                    }
                }
            }

            return fields;
        }

        
        #endregion

        #region Metodos Novos
        #region NFE
        /// <summary>
        /// Saves a list of import records inside one transaction. Each Importer is validated
        /// against its document, added, and then its items are added with ImporterId set to the new
        /// importer's Id. An empty or null list throws before the transaction opens.
        /// </summary>
        public string InserirDadosDeImportacao(string json)
        {
            try
            {
                var eList = _jsonSerializer.Deserialize<List<Importacao>>(json);

                if (eList == null || !eList.Any())
                {
                    throw new Exception("Dados de Importação não informado!");
                }

                using (var t = Nampula.DI.TransManager.GetTrans("default", true))
                {
                    foreach (var e in eList)
                    {
                        if (e.companyId <= 0)
                        {
                            throw new Exception("Entidade não informada.");
                        }

                        var entidade = DBTaxOne.GetByKey<Entidade>(e.companyId);
                        
                        if (entidade == null)
                        {
                            throw new Exception($"Não encontrada entidade com o código {e.companyId}.");
                        }
                        // Validation runs inside the transaction, so a bad document in the third
                        // element stops the loop after the first two were added. t.Complete() is
                        // then never reached.
                        ValidarDocumento(entidade, e.isDraft, e.objType, e.docEntry);

                        var importer = DBInvOne.CreateObject<Importer>();

                        importer.CompanyId = entidade.ID;
                        importer.ObjType = e.objType;
                        importer.DocEntry = e.docEntry;
                        importer.LineNum = e.lineNum;
                        importer.DocNum = e.docNum;
                        importer.DateRecord = e.dateRecord;
                        importer.Place = e.place;
                        importer.PlaceState = e.placeState;
                        importer.DateClearance = e.dateClearance;
                        importer.ExporterCode = e.exporterCode;
                        importer.IofValue = e.iofValue;
                        importer.TransportVia = e.transportVia;
                        importer.AfrmmValue = e.afrmmValue;
                        importer.IntermediationType = e.intermediationType;
                        importer.CnpjBuyer = e.cnpjBuyer;
                        importer.StateBuyer = e.stateBuyer;
                        importer.TipoImportacao = e.tipoImportacao;
                        importer.PossuiDire = e.possuiDire;
                        importer.EntradaDfe = true;
                        
                        importer.Add();
                        
                        foreach (var impItem in e.importacaoItens)
                        {
                            var importerAddition = DBInvOne.CreateObject<ImporterAddition>();
                            importerAddition.ImporterId = importer.Id;
                            importerAddition.Number = impItem.number;
                            importerAddition.NumberSeq = impItem.numberSeq;
                            importerAddition.SuppCode = impItem.suppCode;
                            importerAddition.Discount = impItem.discount;
                            importerAddition.PurchaseId = impItem.purchaseId;
                            importerAddition.ItemId = impItem.itemId;
                            importerAddition.nDraw = impItem.nDraw;
                            importerAddition.Add();
                        }
                    }

                    // Reached only when every importer and item was added without an exception.
                    t.Complete();
                }

                return _jsonSerializer.Serialize(new RetornoImportacao
                {
                    Sucesso = true,
                    Menssagem = "Dados de importação cadastrados com sucesso!"
                });
            }
            catch (Exception ex)
            {
                return _jsonSerializer.Serialize(new RetornoImportacao
                {
                    Sucesso = false,
                    Menssagem = "Erro ao inserir dados de importação. Erro: " + ex.Message
                });
            }
        }

        /// <summary>
        /// Takes a single export object, not an array. The entity and document are validated before
        /// the transaction opens. The declaration is added first so that each item can carry its Id
        /// in DeclaracaoExportacaoId.
        /// </summary>
        public string InserirDadosDeExportacao(string json)
        {
            try
            {
                var e = _jsonSerializer.Deserialize<Exportacao>(json);

                if (e.entidadeId <= 0)
                {
                    throw new Exception("Entidade não informada.");
                }

                var entidade = DBTaxOne.GetByKey<Entidade>(e.entidadeId);

                if (entidade == null)
                {
                    throw new Exception($"Não encontrada entidade com o código {e.entidadeId}.");
                }

                ValidarDocumento(entidade, e.isDraft, e.objType, e.docEntry);

                // Created outside the using block so that its Id is still available for the
                // success message after the transaction ends.
                var declaracaoEx = DBTaxOne.CreateObject<TaxOne.DI.DeclaracaoExportacoes.DeclaracaoExportacao>();

                using (var t = Nampula.DI.TransManager.GetTrans("default", true))
                {
                    declaracaoEx.EntidadeId = entidade.ID;
                    declaracaoEx.NumeroDeclaracao = e.numeroDeclaracao;
                    declaracaoEx.NumeroRegistro = e.numeroRegistro;
                    declaracaoEx.NumeroConhecimento = e.numeroConhecimento;
                    declaracaoEx.PaisDestino = e.paisDestino;
                    declaracaoEx.UFDestino = e.uFDesctino;
                    declaracaoEx.DataDeclaracao = e.dataDeclaracao;
                    declaracaoEx.DataRegistro = e.dataRegistro;
                    declaracaoEx.DataConhecimento = e.dataConhecimento;
                    declaracaoEx.DataAverbacao = e.dataAverbacao;
                    declaracaoEx.Local = e.local;
                    declaracaoEx.NaturezaId = e.naturezaId;
                    declaracaoEx.TipoConhecimentoId = e.tipoConhecimentoId;
                    declaracaoEx.TipoDocumentoId = e.tipoDocumentoId;

                    declaracaoEx.Add();

                    foreach (var exItem in e.exportacaoItens)
                    {
                        var exportacaoItem = DBTaxOne.CreateObject<TaxOne.DI.DeclaracaoExportacoes.DeclaracaoExportacaoItens>();

                        exportacaoItem.DeclaracaoExportacaoId = declaracaoEx.Id;
                        exportacaoItem.DocEntry = exItem.docEntry;
                        exportacaoItem.DocDate = exItem.docDate;
                        exportacaoItem.DocNum = exItem.docNum;
                        exportacaoItem.SeqCode = exItem.seqCode;
                        exportacaoItem.Serial = exItem.serial;
                        exportacaoItem.SeriesStr = exItem.seriesStr;
                        exportacaoItem.SubStr = exItem.subStr;
                        exportacaoItem.Model = exItem.model;
                        exportacaoItem.ObjType = exItem.objType;
                        exportacaoItem.LineNum = exItem.lineNum;
                        exportacaoItem.ItemCode = exItem.itemCode;
                        exportacaoItem.ItemName = exItem.itemName;
                        exportacaoItem.LineTotal = exItem.lineTotal;
                        exportacaoItem.qExport = exItem.qExport;
                        exportacaoItem.nDraw = exItem.nDraw;
                        exportacaoItem.nRE = exItem.nRE;
                        exportacaoItem.chNFe = exItem.chNFe;
                        exportacaoItem.EntradaDfe = true;

                        exportacaoItem.Add();
                    }

                    t.Complete();
                }

                return _jsonSerializer.Serialize(new RetornoImportacao
                {
                    Sucesso = true,
                    Menssagem = $"Dados de exportação cadastrado para o documento com o ID [{declaracaoEx.Id}] na entidade [{entidade.ID}] - [{entidade.NomeFantasia}]"
                });
            }
            catch (Exception ex)
            {
                return _jsonSerializer.Serialize(new RetornoImportacao
                {
                    Sucesso = false,
                    Menssagem = "Erro ao inserir dados de exportação. Erro: " + ex.Message
                });
            }
        }

        /// <summary>
        /// When isDraft is set, the fixed object type 112 replaces objTyId. The document is then
        /// looked up by docEntry in the entity's CompanyDb, and the exception names the resolved
        /// type.
        /// </summary>
        public void ValidarDocumento(Entidade entidade, bool isDraft, int objTyId, int docEntry)
        {
            var objType = (eDocumentObjectType)(isDraft ? 112 : objTyId);

            Document document = new Document(entidade.CompanyDb, objType);

            if (!document.GetByKey(docEntry))
            {
                throw new Exception($"Não encontrado [{DocumentObjectType.GetName(objType)}] com o número [{docEntry}] para a empresa [{entidade.ID}] - [{entidade.RazaoSocial}]");
            }
        }

        /// <summary>
        /// Issues a retransmission request for each element in order. The first failure stops the
        /// loop and returns a failure JSON, while the requests already issued for earlier elements
        /// stay in place.
        /// </summary>
        public string RestramitirNotaFiscal(string json)
        {
            try
            {
                var parametrosList = _jsonSerializer.Deserialize<List<Parametros>>(json);
                Log.Debug($"Inicio do processo de retransmissao via API Rest");
                foreach (var parametros in parametrosList)
                {
                    ValidarParametros(parametros);

                    var company = _settngService.GetSettingByCompanyId(parametros.entidadeId);

                    DadosDaNfe docData = ObterProcess(company, parametros.numeroDocumento, parametros.tipoDocumento);

                    Process process = _procService.GetProcess(docData.BatchId.To<long>());
                    _procService.PedidoDeRetransmissaoViaApi(process, company);
                    Log.Debug($"Fim do processo de retransmissao via API Rest");
                }
            }
            catch (Exception ex)
            {
                return _jsonSerializer.Serialize(new RetornoNfe
                {
                    Sucesso = false,
                    Menssagem = "Erro ao retrasmitir a nota fiscal. Erro: " + ex.Message
                });
            }

            return _jsonSerializer.Serialize(new RetornoNfe
            {
                Sucesso = true,
                Menssagem = "Pedido de retransmição efetuado com sucesso!"
            });
        }

        /// <summary>
        /// Unlike retransmission, this does not run ValidarParametros. A document whose process is
        /// not found by GetProcess is skipped silently, and motivo and protocolo go to the
        /// cancellation request as given.
        /// </summary>
        public string CancelarNotaFiscal(string jason)
        {
            try
            {
                var cancelList = _jsonSerializer.Deserialize<List<TransmissaoCancelamento>>(jason);
                Log.Debug($"Inicio do processo para o cancelamento da nota via API Rest");
                foreach (var cancel in cancelList)
                {
                    var company = _settngService.GetSettingByCompanyId(cancel.entidadeId.To<int>());

                    DadosDaNfe docData = ObterProcess(company, cancel.numeroDocumento, cancel.tipoDocumento);

                    Process process = _procService.GetProcess(docData.BatchId.To<long>());

                    if (process != null)
                        _procService.PedidoDeCancelamentoViaApi(process, company, cancel.motivo, cancel.protocolo);
                }
                Log.Debug($"Fim do processo para o cancelamento da nota via APII REST");

                return _jsonSerializer.Serialize(new RetornoNfe
                {
                    Sucesso = true,
                    Menssagem = "O processo para o cancelamento foi realizado com sucesso!"
                });
            }
            catch (Exception ex)
            {
                return _jsonSerializer.Serialize(new RetornoNfe
                {
                    Sucesso = false,
                    Menssagem = "Erro ao processar a nota fiscal para o cancelamento. Erro: " + ex.Message
                });
            }
        }

        /// <summary>
        /// Resolves each element's BatchId with ObterBatchId and loads the process from the
        /// "Process" table. Settings are loaded only when the process exists, and missing processes
        /// are skipped without error.
        /// </summary>
        public string InutilizarNotaFiscal(string jason)
        {
            try
            {
                var parametrosList = _jsonSerializer.Deserialize<List<EnvioDeInutilizacao>>(jason);
                Log.Debug($"Inicio do processo de inutilização da nota via API Rest");
                foreach (var parametros in parametrosList)
                {

                    var process = DBInvOne.GetByKey<Process>(ObterBatchId(parametros), "Process");
                    if (process != null)
                    {
                        var company = _settngService.GetSettingByCompanyId(parametros.entidadeId.To<int>());

                        _procService.PedidoDeInutilizacaoViaApi(process, company, parametros.motivo);
                    }
                }
                Log.Debug($"Fim do processo de inutilização da nota via APII REST");

                return _jsonSerializer.Serialize(new RetornoDeInutilizacao
                {
                    Sucesso = true,
                    Menssagem = "O processo de inutilização foi realizado com sucesso!"
                });
            }
            catch (Exception ex)
            {
                return _jsonSerializer.Serialize(new RetornoDeInutilizacao
                {
                    Sucesso = false,
                    Menssagem = "Erro ao processar inutilização da nota fiscal. Erro: " + ex.Message
                });
            }
        }

        /// <summary>
        /// Loads every process whose BatchId is in the given set, using an IN condition.
        /// </summary>
        public List<Process> ObterProcess(params long[] batchIds)
        {
            Process process = DBInvOne.CreateObject<Process>();
            TableQuery query = new TableQuery(process, false);
            query.Where.Add(new QueryParam(process.Collumns[Process.FieldsName.BatchId], eCondition.In, batchIds));
            return process.FillCollection<Process>(query).ToList();
        }

        /// <summary>
        /// A positive numeroLoteDocumento is used directly. Otherwise the three values are joined
        /// as decimal text and parsed: entidadeId 3, tipoDocumento 13 and numeroDocumento 250 give
        /// "313250", which is 313250.
        /// </summary>
        private long ObterBatchId(EnvioDeInutilizacao parametro)
        {
            if (parametro.numeroLoteDocumento > 0)
                return parametro.numeroLoteDocumento;

            if (parametro.entidadeId <= 0)
                throw new Exception("Entidade não informada.");

            if (parametro.numeroDocumento <= 0)
                throw new Exception("Número do Documento não informado.");

            if (parametro.tipoDocumento <= 0)
                throw new Exception("Tipo do Documento não informado.");

            return $"{parametro.entidadeId}{parametro.tipoDocumento}{parametro.numeroDocumento}".To<long>();
        }
        #endregion
        #endregion

        #region Metodos de Boleto

        /// <summary>
        /// Aponta as empresas configuradas no TaxOne
        /// </summary>
        public List<Entidade> ObterEntidadesConfiguradas(int entidadeId = 0)
        {
            // Returns null, not an empty list, when no SettingCompany matches. Otherwise it loads
            // the Entidade rows of the matched company IDs through the IN overload.
            SettingCompany settingCompany = DBInvOne.CreateObject<SettingCompany>();
            TableQuery query = new TableQuery(settingCompany, false);

            if (entidadeId > 0)
                query.Where.Add(new QueryParam(settingCompany.Collumns[SettingCompany.FieldsName.CompanyId], entidadeId));

            List<SettingCompany> settingCompanies = settingCompany.FillCollection<SettingCompany>(query).ToList();

            if (!settingCompanies.Any())
                return null;

            IEnumerable<int> codigos = settingCompanies.Select(c => c.CompanyId);

            return ObterEntidadesConfiguradas(codigos);
        }

        /// <summary>
        /// Selects Entidade rows whose ID is in codigos.
        /// </summary>
        public List<Entidade> ObterEntidadesConfiguradas(IEnumerable<int> codigos)
        {
            Entidade entity = DBTaxOne.CreateObject<Entidade>();
            TableQuery query = new TableQuery(entity, false);
            query.Where.Add(new QueryParam(entity.Collumns[Entidade.FieldsName.ID], eCondition.In, codigos.ToArray()));

            return entity.FillCollection<Entidade>(query).ToList();
        }

        /// <summary>
        /// Returns the first process with this access key, or null when there is none.
        /// </summary>
        public Process ObterProcessByChave(string chaveAcesso)
        {
            Process process = DBInvOne.CreateObject<Process>();

            TableQuery query = new TableQuery(process, false);
            query.Where.Add(new QueryParam(process.Collumns[Process.FieldsName.KeyNfe], chaveAcesso));

            return process.FillCollection<Process>(query).FirstOrDefault();
        }

        /// <summary>
        /// ObterXmlPdf runs before the status and folder checks, so a missing XML for an authorized
        /// document is reported first. The print service writes NFeSimples{KeyNfe}.pdf in the DANFE
        /// folder for the authorization date, and the returned path is read back as bytes.
        /// </summary>
        public byte[] ObterDanfeSimplicado(Process process, SettingCompany company)
        {
            try
            {
                var xml = ObterXmlPdf(process, company, true);

                CheckIfStatusCodeIsDisabled(process.StatusIdEnum);
                CheckIfExistsPath(company);

                var pdf = _servicoDeImpressao.ObterPdfSimplificadoDefaultOuPaginado(process, company, xml, company.ObterDiretorioDoDanfe(process.DataDeAutorizacao, $"NFeSimples{process.KeyNfe}.pdf", true), "");

                return File.ReadAllBytes(pdf);
            }
            catch (Exception ex)
            {
                throw new Exception("Erro ao obter Pdf Simplifado da NF-e. Erro: " + ex.Message);
            }
        }

        /// <summary>
        /// A process whose status is not Authorized gets XML built by InvoiceMapper400 for
        /// printing. An authorized one must have its procNFe file on disk, or the method throws.
        /// </summary>
        public string ObterXmlPdf(Process process, SettingCompany settingCompany, bool simplificado = false)
        {
            string xmlContent = string.Empty;

            if (process.StatusIdEnum != ProcessStatusEnum.Authorized)
            {
                xmlContent = _invoiceMapper.ObterXmlParaImpressao(process);
            }
            else
            {
                var caminhoDoArquivoXml = ObterNomeDoArquivo(process, settingCompany);

                if (!File.Exists(caminhoDoArquivoXml))
                {
                    throw new Exception($"Erro ao compactar o arquivo " + caminhoDoArquivoXml + "\nVerifique se o documento foi autorizado, xml não encontrado na pasta configurada.");
                }

                xmlContent = File.ReadAllText(caminhoDoArquivoXml);
            }

            return xmlContent;
        }

        /// <summary>
        /// Uses the same procNFe{KeyNfe}.xml name and date-based folder as ObterXml.
        /// </summary>
        public static string ObterNomeDoArquivo(Process process, SettingCompany setting)
        {
            return setting.ObterCaminhoDoXmlSefaz($"procNFe{process.KeyNfe}.xml", process.DataDeAutorizacao);
        }

        #region VERIFICAÇÕES
        private void CheckIfExistsPath(SettingCompany settingCompany)
        {
            if (string.IsNullOrEmpty(settingCompany.GetPathToDanfe(null)))
            {
                throw new Exception("Diretório do DANFe não foi configurado nos parâmetros de configuração para a empresa [{0}-{1}].".Fmt(settingCompany.CompanyId, settingCompany.CompanyName));
            }
        }

        /// <summary>
        /// Only the Disabled status throws here. Other non-authorized statuses pass and are printed
        /// from mapper-built XML.
        /// </summary>
        private void CheckIfStatusCodeIsDisabled(ProcessStatusEnum statusCode)
        {
            if (statusCode == ProcessStatusEnum.Disabled)
            {
                throw new Exception("O documento não foi autorizado.");
            }
        }
        #endregion VERIFICAÇÕES
        #endregion
    }
}
