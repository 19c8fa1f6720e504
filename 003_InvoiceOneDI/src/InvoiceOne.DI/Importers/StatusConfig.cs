/*
 * Keeps one configuration row per received-document status, holding a description, a color and a
 * flag that hides the status from filters. Before the table's values load, the handler reads every
 * existing StatusConfig and asks DocReceivedStatus for the statuses whose IDs are not yet among
 * those StatusId values. It then inserts one new row for each status it finds. New rows get only
 * StatusId and Description, so Color and NaoListar stay at their field defaults until edited.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Nampula.DI;
using TaxOne.Tipos;

namespace InvoiceOne.DI.Importers
{
    public class StatusConfig : TableAdapter
    {
        private readonly TableAdapterField _mId = new TableAdapterField(FieldsName.Id, FieldsDescription.Id, DbType.Int32,
                                                                        11, 0, true, true);

        /// <summary>
        /// StatusId links the row to DocReceivedStatus.ID. The sync handler compares against this
        /// column, so a status that already has a row here is not inserted again.
        /// </summary>
        private readonly TableAdapterField _mStatusId = new TableAdapterField(FieldsName.StatusId, FieldsDescription.StatusId, DbType.Int32);
        private readonly TableAdapterField _mDescription = new TableAdapterField(FieldsName.Description, FieldsDescription.Description,  100);
        private readonly TableAdapterField _mColor = new TableAdapterField(FieldsName.Color, FieldsDescription.Color, DbType.Int32);
        private readonly TableAdapterField _mNaoListar = new TableAdapterField(FieldsName.NaoListar, FieldsDescription.NaoListar, DbType.Boolean);

        public struct Definition
        {
            public static readonly string TableName = "StatusConfig";
        }

        public struct FieldsName
        {
            public static readonly string Id = "Id";
            public static readonly string StatusId = "StatusId";
            public static readonly string Description = "Description";
            public static readonly string Color = "Color";
            public static readonly string NaoListar = "NaoListar";
        }
        public struct FieldsDescription
        {
            public static readonly string Id = "Nº";
            public static readonly string StatusId = "Status";
            public static readonly string Description = "Descrição";
            public static readonly string Color = "Cor";
            public static readonly string NaoListar = "Não Listar em Filtros";
        }


        public StatusConfig()
            : base(Definition.TableName)
        {
            //No load Values para entregar os valores iniciais.
            InicialValue = true;


            //Se declarar manter os valores da tabela ao subir o form.
            OnBeforeLoadValues += Config_OnBeforeLoadValues;
        }

        /// <summary>
        /// Synchronises the config table with DocReceivedStatus. Example: existing StatusId values
        /// {1, 2} and statuses {1, 2, 3} produce a query with ID NOT IN (1, 2). That query returns
        /// status 3, which then gets a new row.
        /// </summary>
        void Config_OnBeforeLoadValues(object sender, TableAdapterEventArgs tableAdapterEventArgs)
        {
            var allConfigs = DBInvOne.GetAll<StatusConfig>();

            var currentStatusIdList = allConfigs.Select(c => c.StatusId).ToArray();
            
            //Busca o que existe de novo no DocReceivedStatus
            var dbReceivedStatus = DBInvOne.CreateObject<DocReceivedStatus>();
            var receivedStatusQuery = new TableQuery(dbReceivedStatus);

            // The NOT IN filter is added only when configs already exist. On an empty table no
            // filter is sent, so every status is returned and inserted.
            if (allConfigs.Any())
            {
                receivedStatusQuery.Where.Add(new QueryParam(dbReceivedStatus.Collumns[DocReceivedStatus.FieldsName.ID],
                                                             eCondition.NotIn, currentStatusIdList));
            }

            var statusList = dbReceivedStatus.FillCollection<DocReceivedStatus>(receivedStatusQuery);


            // When no new status is found, the handler returns without writing anything.
            if (!statusList.Any())
            {
                return;
            }

            SalvarNovoStatus(statusList);
        }

        /// <summary>
        /// Creates one StatusConfig per status and calls Add on each. The status ID is converted to
        /// int for StatusId, and the status description is copied unchanged.
        /// </summary>
        private void SalvarNovoStatus(List<DocReceivedStatus> statusList)
        {
            foreach (var docReceivedStatus in statusList)
            {
                var dbConfig = DBInvOne.CreateObject<StatusConfig>();

                dbConfig.StatusId = docReceivedStatus.ID.To<int>();
                dbConfig.Description = docReceivedStatus.Description;
                dbConfig.Add();
            }
        }

        /// <summary>
        /// Copy constructor. It runs the default constructor first, so the table name and the event
        /// subscription are in place, and then copies the field values of the given instance.
        /// </summary>
        public StatusConfig(StatusConfig pStatusLineConf)
            : this()
        {
            CopyBy(pStatusLineConf);
        }
        public int Id
        {
            get
            {
                return _mId.GetInt32();
            }
            set
            {
                _mId.Value = value;
            }
        }

        public int StatusId
        {
            get
            {
                return _mStatusId.GetInt32();
            }
            set
            {
                _mStatusId.Value = value;
            }
        }

        public string Description
        {
            get
            {
                return _mDescription.GetString();
            }
            set
            {
                _mDescription.Value = value;
            }
        }

        public int Color
        {
            get
            {
                return _mColor.GetInt32();
            }
            set
            {
                _mColor.Value = value;
            }
        }
            
        /// <summary>
        /// By its caption, a true value keeps the status out of filter lists.
        /// </summary>
        public bool NaoListar
        {
            get
            {
                return _mNaoListar.GetBool();
            }
            set
            {
                _mNaoListar.Value = value;
            }
        }
    }
}
