/*
 * Keeps per-status display settings (description, colour, and a flag to hide the status from
 * filters) as one row per ProcessStatus ID. Whenever values are about to be loaded, the handler
 * reads every StatusConfigNfe row already stored, queries ProcessStatus for IDs not yet recorded,
 * and adds a row for each, copying its ID and description. The table therefore fills itself from
 * ProcessStatus on first load and picks up statuses added later. It never edits rows that already
 * exist, and never deletes rows whose status has gone.
 */
using InvoiceOne.DI.Processes;
using Nampula.DI;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using TaxOne.Tipos;

namespace InvoiceOne.DI.Settings
{
    /// <summary>
    /// Classe de domínio ao qual representa a tabela: StatusConfigNfe
    /// </summary>
    public class StatusConfigNfe : TableAdapter
    {
        #region CONSTRUTORES
        /// <summary>
        /// Construtor da Classe de dominio
        /// </summary>
        public StatusConfigNfe() : base(Definition.TableName, false)
        {
            InicialValue = true;
            OnBeforeLoadValues += Config_OnBeforeLoadValues;
        }

        /// <summary>
        /// The set of known StatusIds is fetched fresh from the database on each load rather than
        /// kept between calls.
        /// </summary>
        private void Config_OnBeforeLoadValues(object sender, TableAdapterEventArgs tableAdapterEventArgs)
        {
            var statusWaste = DBInvOne.GetAll<StatusConfigNfe>();
            // These ids are the StatusIds already configured; they drive the exclusion filter
            // below.
            var ids = statusWaste.Select(c => c.StatusId).ToArray();
            var statusBase = DBInvOne.CreateObject<ProcessStatus>();
            var query = new TableQuery(statusBase);
            // With no stored rows the NotEqual condition is left off, so the first load selects
            // every ProcessStatus. Otherwise ProcessStatus IDs found in the ids array are
            // excluded. For example, stored StatusIds 1 and 2 against process statuses 1, 2 and 3
            // leave only 3 to add.
            if (statusWaste.Any())
                query.Where.Add(new QueryParam(statusBase.Collumns[ProcessStatus.FieldsName.ID], eCondition.NotEqual, ids));
            
            var statusList = statusBase.FillCollection<ProcessStatus>(query);

            // When nothing is new, no rows are written.
            if (!statusList.Any()) return;

            SalvarNovoStatus(statusList);
        }

        private void SalvarNovoStatus(List<ProcessStatus> statusList)
        {
            foreach (var processStatus in statusList)
            {
                // Each new row gets its own instance from DBInvOne, so the object being loaded
                // keeps its own field values.
                var statusDef = DBInvOne.CreateObject<StatusConfigNfe>();
                // ProcessStatus.ID is converted with To<int> to fit the Int32 StatusId column.
                // Color and NaoListar are not set here and keep whatever the new object starts
                // with.
                statusDef.StatusId = processStatus.ID.To<int>();
                statusDef.Description = processStatus.Description;
                // Rows are added one at a time. A throw from Add ends the loop, so the remaining
                // statuses are only picked up on a later load.
                statusDef.Add();
            }
        }

        /// <summary>
        /// Construtor da Classe de dominio atraves da Classe StatusConfigNfe
        /// </summary>
        /// <param name="pStatusLineConf">Classe de dominio StatusConfigNfe</param>
        public StatusConfigNfe(StatusConfigNfe pStatusLineConf) : this() { CopyBy(pStatusLineConf); }
        #endregion

        #region MAPEAMENTO DOS CAMPOS
        #region DEFINITION > 
        public struct Definition
        {
            public static readonly string TableName = "StatusConfigNfe";
        }
        #endregion

        #region FIELDSNAME >
        public struct FieldsName
        {
            public static readonly string Id = "Id";
            public static readonly string StatusId = "StatusId";
            public static readonly string Description = "Description";
            public static readonly string Color = "Color";
            public static readonly string NaoListar = "NaoListar";
        }
        #endregion

        #region FIELDSDESCRIPTION > 
        public struct FieldsDescription
        {
            public static readonly string Id = "Nº";
            public static readonly string StatusId = "Status";
            public static readonly string Description = "Descrição";
            public static readonly string Color = "Cor";
            public static readonly string NaoListar = "Não Listar em Filtros";
        }
        #endregion

        #region FIELDS > 
        private readonly TableAdapterField _mId = new TableAdapterField(FieldsName.Id, FieldsDescription.Id, DbType.Int32, 11, 0, true, true);
        private readonly TableAdapterField _mStatusId = new TableAdapterField(FieldsName.StatusId, FieldsDescription.StatusId, DbType.Int32);
        private readonly TableAdapterField _mDescription = new TableAdapterField(FieldsName.Description, FieldsDescription.Description, 100);
        private readonly TableAdapterField _mColor = new TableAdapterField(FieldsName.Color, FieldsDescription.Color, DbType.Int32);
        /// <summary>
        /// NaoListar is the only Boolean column; its label marks the status to be left out of
        /// filter lists.
        /// </summary>
        private readonly TableAdapterField _mNaoListar = new TableAdapterField(FieldsName.NaoListar, FieldsDescription.NaoListar, DbType.Boolean);
        #endregion

        #region REFERENCES > 
        #endregion

        #region GETTERS & SETTERS >
        /// <summary>
        /// Gets and Sets Id
        /// </summary>
        public int Id { get => _mId.GetInt32(); set => _mId.Value = value; }
        /// <summary>
        /// Gets and Sets StatusId
        /// </summary>
        public int StatusId { get => _mStatusId.GetInt32(); set => _mStatusId.Value = value; }
        /// <summary>
        /// Gets and Sets Description
        /// </summary>
        public string Description { get => _mDescription.GetString(); set => _mDescription.Value = value; }
        /// <summary>
        /// Gets and Sets Color
        /// </summary>
        public int Color { get => _mColor.GetInt32(); set => _mColor.Value = value; }
        /// <summary>
        /// Gets and Sets NaoListar
        /// </summary>
        public bool NaoListar { get => _mNaoListar.GetBool(); set => _mNaoListar.Value = value; }
        #endregion
        #endregion
    }
}
