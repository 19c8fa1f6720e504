/*
 * Records a request to disable a range of fiscal document numbers for a company, series and year,
 * and tracks its status. Before an add, the row is validated and checked against ranges already
 * marked Disabled; before an update, it is only validated. Validation also searches the company's
 * own document tables for any document already issued in the range. Each status change updates
 * this row and then adds a history row inside the same ConnTrans scope. ReSend and the public
 * UpdateStatus overload both route through the internal UpdateStatus that writes that history.
 */
using Nampula.DI;
using Nampula.DI.SqlDialects;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Data.SqlClient;
using InvoiceOne.DI.Processes;
using InvoiceOne.DI.Settings;
using Nampula.DI.B1.Documents;
using InvoiceOne.DI.Companies;
using System.Globalization;
using TaxOne.DI.Sbo;
using TaxOne.Tipos;

namespace InvoiceOne.DI.Disabling
{
    public partial class DisablingProcess : TableAdapter
    {
        /// <summary>
        /// Starts every new request at the server's current year with status SendDisabling, and
        /// attaches the validation handlers that run before the row is added or updated.
        /// </summary>
        public DisablingProcess() : base(Definition.TableName, false)
        {

            Year = DataBaseAdapter.GetServerDate().Year;
            StatusEnum = ProcessStatusEnum.SendDisabling;
            // Add runs both validation and the duplicate check, while update runs validation only.
            OnBeforeAdd += new TableAdapterEventHandler(ProcessDisabling_OnBeforeAdd);
            OnBeforeUpdate += new TableAdapterEventHandler(ProcessDisabling_OnBeforeUpdate);
        }

        private void ProcessDisabling_OnBeforeUpdate(object sender, TableAdapterEventArgs e)
        {
            Validar();
        }

        private void ProcessDisabling_OnBeforeAdd(object sender, TableAdapterEventArgs e)
        {
            Validar();
            CheckIfDisabliginIsDuplicate();
        }

        /// <summary>
        /// Checks run in order and the first failure throws. For example, SerialFrom 5 with
        /// SerialTo 3 passes the two "at least 1" checks and then fails the ordering check.
        /// </summary>
        private void Validar()
        {
            if (this.CompanyId == 0)
                throw new Exception("Empresa não pode ser vazia.");

            if (this.ModelId == 0)
                throw new Exception("Modelo não pode ser vazio.");

            // The series text is converted to an int and must not exceed 999, so "1000" throws
            // while "999" passes.
            if (SerieStr.To<int>() > 999)
                throw new Exception("A Série não deve ser maior que 999.");

            // The year must print as exactly four digits and be above 2009, so 2024 passes, 2009
            // fails and 12345 fails.
            if (Year.ToString(CultureInfo.InvariantCulture).Length != 4 || Year <= 2009)
                throw new Exception("O Ano deve ter 4 caracteres e ser maior que 2009.");

            if (SerialFrom.To<int>() < 1)
                throw new Exception("O número inicial deve ser maior que zero.");

            if (SerialTo.To<int>() < 1)
                throw new Exception("O número final deve ser maior quer zero.");

            if (SerialTo.To<int>() < SerialFrom.To<int>())
                throw new Exception("O número final deve ser maior que o número inicial.");

            // The 15 to 255 character limits apply to the reason as given, before carriage returns
            // and line feeds are stripped below.
            if (Reason.Length < 15 || Reason.Length > 255)
                throw new Exception("A justificativa deve conter no mínimo 15 e no máximo 255 caracteres.");

            // Removing the line breaks here changes the Reason that the later Add or Update
            // stores, not just a copy.
            Reason = Reason.Replace("\r", "");
            Reason = Reason.Replace("\n", "");

            // Runs last so the database search over the company's documents happens only after all
            // the cheap field checks pass.
            CheckIfSerialExist();
        }

        /// <summary>
        /// Loads the company by CompanyId and throws when it is flagged as a natural person.
        /// </summary>
        private void ValidarPessoaFisica()
        {
            var companyService = new CompanySourceService();
            var company = companyService.GetByKey(CompanyId);
            if(company.PessoaFisica == true)
                throw new Exception("Não é possível inutilizar numeração de documento para entidade pessoa física.");
        }

        /// <summary>
        /// Chains to the default constructor first so the defaults and event handlers are in place,
        /// then CopyBy overwrites the field values from the source.
        /// </summary>
        public DisablingProcess(DisablingProcess pProcessDisabling) : this()
        {
            CopyBy(pProcessDisabling);
        }

        public struct Definition
        {
            public static readonly string TableName = "DisablingProcess";
        }

        #region Properties

        public int Id
        {
            get { return m_Id.GetInt32(); }
            set { m_Id.Value = value; }
        }

        public int CompanyId
        {
            get { return m_CompanyId.GetInt32(); }
            set { m_CompanyId.Value = value; }
        }

        public int ModelId
        {
            get { return m_ModelId.GetInt32(); }
            set { m_ModelId.Value = value; }
        }

        public int Year
        {
            get { return m_Year.GetInt32(); }
            set { m_Year.Value = value; }
        }

        public string SerieStr
        {
            get { return m_SerieStr.GetString(); }
            set { m_SerieStr.Value = value; }
        }

        public int SerialFrom
        {
            get { return m_SerialFrom.GetInt32(); }
            set { m_SerialFrom.Value = value; }
        }

        public int SerialTo
        {
            get { return m_SerialTo.GetInt32(); }
            set { m_SerialTo.Value = value; }
        }

        public string Reason
        {
            get { return m_Reason.GetString(); }
            set { m_Reason.Value = value; }
        }

        public string UserName
        {
            get { return m_UserName.GetString(); }
            set { m_UserName.Value = value; }
        }

        public int StatusId
        {
            get { return m_StatusId.GetInt32(); }
            set { m_StatusId.Value = value; }
        }

        /// <summary>
        /// Reads and writes through StatusId, so the enum and the integer column always agree.
        /// </summary>
        public ProcessStatusEnum StatusEnum
        {
            get { return (ProcessStatusEnum)StatusId; }
            set { StatusId = value.To<int>(); }
        }

        public string ProtocolNumber
        {
            get { return m_ProtocolNumber.GetString(); }
            set { m_ProtocolNumber.Value = value; }
        }

        public int StatusWebClientId
        {
            get { return m_StatusWebClientId.GetInt32(); }
            set { m_StatusWebClientId.Value = value; }
        }

        /// <summary>
        /// Maps to StatusWebClientId in the same way StatusEnum maps to StatusId.
        /// </summary>
        public StatusWebClientEnum StatusWebClientIdEnum
        {
            get { return (StatusWebClientEnum)StatusWebClientId; }
            set { StatusWebClientId = value.To<int>(); }
        }

        #endregion
        /// <summary>
        /// Throws before anything is written if the request is already Disabled. Otherwise it
        /// records a history entry that moves the status to awaiting retransmission.
        /// </summary>
        public void ReSend()
        {
            using (var connection = new ConnTrans())
            {
                IfIsHomologatedThorwException();

                var hist = DBInvOne.CreateObject<DisablingProcessHist>();
                hist.StatusIdEnum = ProcessStatusEnum.AwaintingDisablingRetransmission;
                UpdateStatus(hist);

                connection.Commit();
            }
        }

        /// <summary>
        /// Builds a history entry with the given status and message and hands it to the internal
        /// overload, which saves both rows.
        /// </summary>
        public void UpdateStatus(ProcessStatusEnum status, string messageHist)
        {
            using (var connection = new ConnTrans())
            {
                var hist = DBInvOne.CreateObject<DisablingProcessHist>();
                hist.StatusIdEnum = status;
                hist.Hist = messageHist;
                UpdateStatus(hist);
                connection.Commit();
            }
        }

        /// <summary>
        /// Copies the entry's status onto this row and saves it first, then completes the history
        /// entry with this row's Id, server time, the company's environment, machine and connection
        /// user and adds it. The Commit at the end comes after both writes.
        /// </summary>
        internal void UpdateStatus(DisablingProcessHist pHist)
        {
            using (var connection = new ConnTrans())
            {
                var settingService = new SettingService();
                var settings = settingService.GetSettingByCompanyId(CompanyId);

                StatusEnum = pHist.StatusIdEnum;

                // An empty protocol number on the history entry leaves the stored protocol number
                // unchanged.
                if(!string.IsNullOrEmpty(pHist.ProtocolNumber))
                    ProtocolNumber = pHist.ProtocolNumber;

                Update();

                // Linking the entry to Id assumes this row already exists, because the history
                // points back to it.
                pHist.DisablingId = Id;
                pHist.DateAdd = DataBaseAdapter.GetServerDate();
                pHist.EnviromentId = settings.EnviromentId;
                pHist.Machine = Environment.MachineName;
                pHist.UserName = Connection.Instance.ConnectionParameter.UserName;
                pHist.Add();
                connection.Commit();
            }
        }

        private void IfIsHomologatedThorwException()
        {
            if (IsHomologated())
            {
                throw new Exception("A Inutilização já foi homologada.");
            }
        }

        /// <summary>
        /// Only the Disabled status counts as homologated.
        /// </summary>
        private bool IsHomologated()
        {
            return StatusEnum == ProcessStatusEnum.Disabled;
        }

        /// <summary>
        /// Searches this table for a Disabled request with the same company, series and starting
        /// number whose ending number is at or below this one. With 1–10 already Disabled, a new
        /// 1–15 matches and throws, while 1–5 does not match. ModelId and Year are not part of the
        /// filter.
        /// </summary>
        public void CheckIfDisabliginIsDuplicate()
        {
            var disablingAdapter = DBInvOne.CreateObject<DisablingProcess>();
            var tableQuery = new TableQuery(disablingAdapter, false);
            tableQuery.Where.Add(new QueryParam(disablingAdapter.Collumns[FieldsName.CompanyId], eCondition.Equal, CompanyId));
            tableQuery.Where.Add(new QueryParam(disablingAdapter.Collumns[FieldsName.SerialFrom], eCondition.Equal, SerialFrom));
            tableQuery.Where.Add(new QueryParam(disablingAdapter.Collumns[FieldsName.SerialTo], eCondition.LessEqual, SerialTo));
            tableQuery.Where.Add(new QueryParam(disablingAdapter.Collumns[FieldsName.SerieStr], eCondition.Equal, SerieStr));
            tableQuery.Where.Add(new QueryParam(disablingAdapter.Collumns[FieldsName.StatusId], eCondition.Equal, (int) ProcessStatusEnum.Disabled));
            var alreadyApproved = disablingAdapter.FillCollection<DisablingProcess>(tableQuery).Any();
            if (alreadyApproved)
            {
                throw new Exception("Inutilização já foi homologada.");
            }
        }

        /// <summary>
        /// Blocks the request when any issued document in the company's database falls in the
        /// requested series and number range.
        /// </summary>
        private void CheckIfSerialExist()
        {
            if (ExistsDocBy(CompanyId, SerialFrom, SerialTo, SerieStr))
            {
                throw new Exception("Nota fiscal já foi utilizada.");
            }
        }

        /// <summary>
        /// Needs the company settings to find the company database and throws if none exist. It
        /// builds one sub-query per document object type, combines them into a single outer select,
        /// and returns true when that select yields any row.
        /// </summary>
        private bool ExistsDocBy(int pCompanyId, int docFrom, int docTo, string seriesStr)
        {
            var settings = DBInvOne.GetAll<SettingCompany>(new KeyValuePair<string, object>(SettingCompany.FieldsName.CompanyId, pCompanyId)).FirstOrDefault();
            if (settings == null)
            {
                throw new Exception(String.Format("Não encontrada empresa com o código [{0}]", pCompanyId));
            }

            var query = new TableQuery();
            var objectTypes = DBInvOne.GetAll<DocObjType>();

            // The outer query selects every column of the combined sub-queries under the alias
            // T_AL.
            query.Fields.AllFields = true;
            query.Alias = "T_AL";
            foreach (var objType in objectTypes)
            {
                query.InternalQuery.Add(GetDocQuery(settings, objType, docFrom, docTo, seriesStr));
            }

            var queryObject = SqlDialectFactory.Generator.GetSelectStatment(query);

            // Only the row count is used, so any single matching document in any document type is
            // enough.
            var docsAtDb = Connection.Instance.SqlServerQuery(queryObject.Item1, queryObject.Item2);

            return docsAtDb.Rows.Count != 0;
        }

        /// <summary>
        /// Builds a query over the process table (T0) joined to this document type's main table in
        /// the company database (T1). It returns the document serial for processes of the given
        /// company whose document falls in the series and serial range.
        /// </summary>
        private TableQuery GetDocQuery(SettingCompany pCompany, DocObjType pObjTpe, int serialFrom, int serialTo, string seriesStr)
        {
            var documentMainTable = new Document(pCompany.CompanyDb, pObjTpe.IdEnum);
            var process = DBInvOne.CreateObject<Processes.Process>();
            process.WithoutNotLock = true;

            var query = new TableQuery(process, false, "T0");

            query.Fields.Add(documentMainTable.Collumns[Document.FieldsName.Serial]);

            var joins = query.Joins;

            var innerQueryOne = new TableQuery(documentMainTable, false, "T1");

            // The join matches the document's DocEntry to the process DocEntry and the document's
            // ObjType to the process DocType, so a process row only pairs with its own document.
            var wheresInnerQuery = new WhereCollection();
            // Nota de Entrada - OPH
            wheresInnerQuery.Add(new QueryParam(documentMainTable.Collumns[Document.FieldsName.DocEntry])
            {
                Value1Column = new QueryParam(process.Collumns[Processes.Process.FieldsName.DocEntry])
            });
            wheresInnerQuery.Add(new QueryParam(documentMainTable.Collumns[Document.FieldsName.ObjType])
            {
                Value1Column = new QueryParam(process.Collumns[Processes.Process.FieldsName.DocType])
            });

            joins.Add(new Join(innerQueryOne, wheresInnerQuery));

            // Both ends of the requested range are passed to the Serial filter, and the series
            // filter compares the document's series text.
            query.Where.Add(new QueryParam(documentMainTable.Collumns[Document.FieldsName.Serial], serialFrom, serialTo));
            query.Where.Add(new QueryParam(documentMainTable.Collumns[Document.FieldsName.SeriesStr], seriesStr));
            query.Where.Add(new QueryParam(process.Collumns[Processes.Process.FieldsName.CompanyId], pCompany.CompanyId));

            return query;
        }

        #region FieldsName
        /// <summary>
        /// Column names used both to build the adapter fields below and to address columns in
        /// queries such as the duplicate check.
        /// </summary>
        public struct FieldsName
        {
            public static readonly string Id = "Id";
            public static readonly string CompanyId = "CompanyId";
            public static readonly string ModelId = "ModelId";
            public static readonly string Year = "Year";
            public static readonly string SerieStr = "SerieStr";
            public static readonly string SerialFrom = "SerialFrom";
            public static readonly string SerialTo = "SerialTo";
            public static readonly string Reason = "Reason";
            public static readonly string UserName = "UserName";
            public static readonly string StatusId = "StatusId";
            public static readonly string ProtocolNumber = "ProtocolNumber";
            public static readonly string StatusWebClientId = "StatusWebClientId";
        }
        #endregion

        #region FieldsDescription
        /// <summary>
        /// Display labels paired with each column in the field definitions.
        /// </summary>
        public struct FieldsDescription
        {
            public static readonly string Id = "N° da Inutilização";
            public static readonly string CompanyId = "Empresa";
            public static readonly string ModelId = "Modelo";
            public static readonly string Year = "Ano";
            public static readonly string SerieStr = "Série";
            public static readonly string SerialFrom = "Número De";
            public static readonly string SerialTo = "Número Até";
            public static readonly string Reason = "Justificativa";
            public static readonly string UserName = "Usuário";
            public static readonly string StatusId = "Status";
            public static readonly string ProtocolNumber = "Número do Protocolo";
            public static readonly string StatusWebClientId = "Status WebClient";
        }
        #endregion

        #region Fields
        /// <summary>
        /// The Id field is the only one built with the extra size and flag arguments.
        /// </summary>
        TableAdapterField m_Id = new TableAdapterField(FieldsName.Id, FieldsDescription.Id, DbType.Int32, 11, 0, true, true);
        TableAdapterField m_CompanyId = new TableAdapterField(FieldsName.CompanyId, FieldsDescription.CompanyId, DbType.Int32);
        TableAdapterField m_ModelId = new TableAdapterField(FieldsName.ModelId, FieldsDescription.ModelId, DbType.Int32);
        /// <summary>
        /// The year column is declared Int16, while the Year property reads and writes it as an
        /// int.
        /// </summary>
        TableAdapterField m_Year = new TableAdapterField(FieldsName.Year, FieldsDescription.Year, DbType.Int16);
        TableAdapterField m_SerieStr = new TableAdapterField(FieldsName.SerieStr, FieldsDescription.SerieStr, 20);
        TableAdapterField m_SerialFrom = new TableAdapterField(FieldsName.SerialFrom, FieldsDescription.SerialFrom, DbType.Int32);
        TableAdapterField m_SerialTo = new TableAdapterField(FieldsName.SerialTo, FieldsDescription.SerialTo, DbType.Int32);
        /// <summary>
        /// The reason column is sized 256, while validation accepts at most 255 characters.
        /// </summary>
        TableAdapterField m_Reason = new TableAdapterField(FieldsName.Reason, FieldsDescription.Reason, 256);
        TableAdapterField m_UserName = new TableAdapterField(FieldsName.UserName, FieldsDescription.UserName, 20);
        TableAdapterField m_StatusId = new TableAdapterField(FieldsName.StatusId, FieldsDescription.StatusId, DbType.Int32);
        TableAdapterField m_ProtocolNumber = new TableAdapterField(FieldsName.ProtocolNumber, FieldsDescription.ProtocolNumber, 30);
        TableAdapterField m_StatusWebClientId = new TableAdapterField(FieldsName.StatusWebClientId, FieldsDescription.StatusWebClientId, DbType.Int32);
        #endregion
    }
}
