/*
 * Runs database lookups over received documents, receipt settings and enabled document models, and
 * returns each result as a list. Every method creates an empty entity through
 * DBInvOne.CreateObject, adds QueryParam filters to a TableQuery, and fills a collection from it.
 * An entidadeId of zero or less adds no entity filter. Lookups that take several statuses, events
 * or integration statuses add one sub-query per value to an outer query aliased T_AL. The model
 * lists that cover events first run GarantirModelosDeEvento, so each model row gets to create its
 * event model before the list is read.
 */
using InvoiceOne.DI.Processes;
using Nampula.DI;
using System.Collections.Generic;
using System.Linq;
using TaxOne.DI;
using TaxOne.DI.Entidades;
using TaxOne.Tipos;

namespace InvoiceOne.DI.Importers.DFe
{
    public class ServicoDeRecebimento
    {
        /// <summary>
        /// Codes matched against the Modelo column; the two CTE codes are always queried together
        /// as one In list.
        /// </summary>
        private const string MDELO_NFE = "55";
        private const string MDELO_CTE_57 = "57";
        private const string MDELO_CTE_67 = "67";

        /// <summary>
        /// Keeps only rows whose Id is among receivedIds and whose Modelo is one of the two CTE
        /// codes; both filters go into the same Where list.
        /// </summary>
        public List<DocReceived> ObterDocumentosPorModeloCte(params int[] receivedIds)
        {
            var modelos = new[] { MDELO_CTE_57, MDELO_CTE_67 };

            var docReceived = DBInvOne.CreateObject<DocReceived>();
            var query = new TableQuery(docReceived, false);
            query.Where.Add(new QueryParam(docReceived.Collumns[DocReceived.FieldsName.Id], eCondition.In, receivedIds));
            query.Where.Add(new QueryParam(docReceived.Collumns[DocReceived.FieldsName.Modelo], eCondition.In, modelos));
            return docReceived.FillCollection<DocReceived>(query).ToList();
        }

        /// <summary>
        /// Same Id filter as the CTE lookup, but Modelo is matched to the single NFE code through
        /// the two-argument QueryParam form that this class uses for single-value matches.
        /// </summary>
        public List<DocReceived> ObterDocumentosPorModeloNfe(params int[] receivedIds)
        {
            var docReceived = DBInvOne.CreateObject<DocReceived>();
            var query = new TableQuery(docReceived, false);
            query.Where.Add(new QueryParam(docReceived.Collumns[DocReceived.FieldsName.Id], eCondition.In, receivedIds));
            query.Where.Add(new QueryParam(docReceived.Collumns[DocReceived.FieldsName.Modelo], MDELO_NFE));
            return docReceived.FillCollection<DocReceived>(query).ToList();
        }

        /// <summary>
        /// Filters on Id alone, so it returns rows of every model.
        /// </summary>
        public List<DocReceived> ObterDocumentos(params int[] receivedIds)
        {
            var docReceived = DBInvOne.CreateObject<DocReceived>();
            var query = new TableQuery(docReceived, false);
            query.Where.Add(new QueryParam(docReceived.Collumns[DocReceived.FieldsName.Id], eCondition.In, receivedIds));
            return docReceived.FillCollection<DocReceived>(query).ToList();
        }

        /// <summary>
        /// Returns settings that have at least one receiving flag on. For example, entidadeId 7
        /// gives EntityId = 7 together with the group (SefazEnabled or SefazCteEnabled or
        /// HabilitarNftsAdn or IncluirNoSapAposRecebimentoApi).
        /// </summary>
        public List<ReceiptSetting> ObterEntidadesConfiguradas(int entidadeId)
        {
            var config = DBInvOne.CreateObject<ReceiptSetting>();
            var query = new TableQuery(config, false);

            if (entidadeId > 0)
            {
                query.Where.Add(new QueryParam(config.Collumns[ReceiptSetting.FieldsName.EntityId], entidadeId));
            }

            // The flags sit in their own WhereCollection, each marked Or, so they form one group
            // instead of being joined one by one with the entity filter.
            var wheres = new WhereCollection
            {
                new QueryParam(config.Collumns[ReceiptSetting.FieldsName.SefazEnabled], eCondition.Equal, true) { Relationship = eRelationship.Or },
                new QueryParam(config.Collumns[ReceiptSetting.FieldsName.SefazCteEnabled], eCondition.Equal, true) { Relationship = eRelationship.Or },
                new QueryParam(config.Collumns[ReceiptSetting.FieldsName.HabilitarNftsAdn], eCondition.Equal, true) { Relationship = eRelationship.Or },
                new QueryParam(config.Collumns[ReceiptSetting.FieldsName.IncluirNoSapAposRecebimentoApi], eCondition.Equal, true) { Relationship = eRelationship.Or },
            };
            // Joins the whole flag group to the outer conditions with And, so the optional entity
            // filter still applies to every flag.
            wheres.Relation = eRelationship.And;
            query.Wheres.Add(wheres);

            return config.FillCollection<ReceiptSetting>(query).ToList();
        }

        /// <summary>
        /// Same shape as ObterEntidadesConfiguradas, but the group holds only HabilitarNftsAdn, so
        /// only settings with that flag set come back.
        /// </summary>
        public List<ReceiptSetting> ObterEntidadesNfseConfiguradas(int entidadeId)
        {
            var config = DBInvOne.CreateObject<ReceiptSetting>();
            var query = new TableQuery(config, false);

            if (entidadeId > 0)
            {
                query.Where.Add(new QueryParam(config.Collumns[ReceiptSetting.FieldsName.EntityId], entidadeId));
            }

            var wheres = new WhereCollection
            {
                new QueryParam(config.Collumns[ReceiptSetting.FieldsName.HabilitarNftsAdn], eCondition.Equal, true) { Relationship = eRelationship.Or },
            };
            wheres.Relation = eRelationship.And;
            query.Wheres.Add(wheres);

            return config.FillCollection<ReceiptSetting>(query).ToList();
        }

        /// <summary>
        /// Keeps settings whose ProvedorIntegracaoId differs from the integer value of
        /// ProvedorIntegracaoEnum.Nenhum.
        /// </summary>
        public List<ReceiptSetting> ObterEntidadesConfiguradasComIntegracao(int entidadeId)
        {
            var config = DBInvOne.CreateObject<ReceiptSetting>();
            var query = new TableQuery(config, false);

            if (entidadeId > 0)
            {
                query.Where.Add(new QueryParam(config.Collumns[ReceiptSetting.FieldsName.EntityId], entidadeId));
            }

            query.Where.Add(new QueryParam(config.Collumns[ReceiptSetting.FieldsName.ProvedorIntegracaoId], eCondition.Different, ProvedorIntegracaoEnum.Nenhum.To<int>()));

            return config.FillCollection<ReceiptSetting>(query).ToList();
        }

        /// <summary>
        /// Same as the integration lookup, but tests ProvedorExternoId against
        /// ProvedorExternoEnum.Nenhum.
        /// </summary>
        public List<ReceiptSetting> ObterEntidadesConfiguradasComProvedorExterno(int entidadeId)
        {
            var config = DBInvOne.CreateObject<ReceiptSetting>();
            var query = new TableQuery(config, false);

            if (entidadeId > 0)
            {
                query.Where.Add(new QueryParam(config.Collumns[ReceiptSetting.FieldsName.EntityId], entidadeId));
            }

            query.Where.Add(new QueryParam(config.Collumns[ReceiptSetting.FieldsName.ProvedorExternoId], eCondition.Different, ProvedorExternoEnum.Nenhum.To<int>()));

            return config.FillCollection<ReceiptSetting>(query).ToList();
        }

        /// <summary>
        /// Matches TipoDocId against every given direction through an In list of their integer
        /// values. A call with exactly one InOrOutEnum binds to the non-params overload below,
        /// because C# prefers an overload in its normal form.
        /// </summary>
        public List<ModeloDocumentoDfe> ObterDocumentosHabilitados(int entidadeId, params InOrOutEnum[] inOrOutEnum)
        {
            var modelo = DBInvOne.CreateObject<ModeloDocumentoDfe>();
            var query = new TableQuery(modelo, false);

            if (entidadeId > 0)
            {
                query.Where.Add(new QueryParam(modelo.Collumns[ModeloDocumentoDfe.FieldsName.EntityId], entidadeId));
            }

            query.Where.Add(new QueryParam(modelo.Collumns[ModeloDocumentoDfe.FieldsName.TipoDocId], eCondition.In, inOrOutEnum.Select(e => e.To<int>()).ToArray()));

            return modelo.FillCollection<ModeloDocumentoDfe>(query).ToList();
        }

        /// <summary>
        /// Single-direction form: TipoDocId must equal the integer value of inOrOutEnum.
        /// </summary>
        public List<ModeloDocumentoDfe> ObterDocumentosHabilitados(int entidadeId, InOrOutEnum inOrOutEnum)
        {
            var modelo = DBInvOne.CreateObject<ModeloDocumentoDfe>();
            var query = new TableQuery(modelo, false);

            if (entidadeId > 0)
            {
                query.Where.Add(new QueryParam(modelo.Collumns[ModeloDocumentoDfe.FieldsName.EntityId], entidadeId));
            }

            query.Where.Add(new QueryParam(modelo.Collumns[ModeloDocumentoDfe.FieldsName.TipoDocId], inOrOutEnum.To<int>()));

            return modelo.FillCollection<ModeloDocumentoDfe>(query).ToList();
        }

        /// <summary>
        /// Filters the same TipoDocId column, but with the integer value of a
        /// ProvedorExterno.TipoDocumentoEnumEnum.
        /// </summary>
        public List<ModeloDocumentoDfe> ObterDocumentosHabilitados(int entidadeId, ProvedorExterno.TipoDocumentoEnumEnum tipoDocumento)
        {
            var modelo = DBInvOne.CreateObject<ModeloDocumentoDfe>();
            var query = new TableQuery(modelo, false);

            if (entidadeId > 0)
            {
                query.Where.Add(new QueryParam(modelo.Collumns[ModeloDocumentoDfe.FieldsName.EntityId], entidadeId));
            }

            query.Where.Add(new QueryParam(modelo.Collumns[ModeloDocumentoDfe.FieldsName.TipoDocId], tipoDocumento.To<int>()));

            return modelo.FillCollection<ModeloDocumentoDfe>(query).ToList();
        }

        /// <summary>
        /// Creating the event models comes before the read, so models made by
        /// GarantirModelosDeEvento are already in the list filtered to the Evento type.
        /// </summary>
        public List<ModeloDocumentoDfe> ObterDocumentosDeEventoHabilitados(int entidadeId)
        {
            GarantirModelosDeEvento(entidadeId);

            return ObterDocumentosHabilitados(entidadeId, ProvedorExterno.TipoDocumentoEnumEnum.Evento);
        }

        /// <summary>
        /// Walks every model row of the entity (or of all entities when entidadeId is zero or less)
        /// with no type filter. Each row decides in CriarModeloDeEventoSeNecessario whether it
        /// needs an event model.
        /// </summary>
        public void GarantirModelosDeEvento(int entidadeId)
        {
            var modelosDeEventoHabilitados = ObterModelosHabilitados(entidadeId);
            foreach (var modeloDocumento in modelosDeEventoHabilitados)
            {
                modeloDocumento.CriarModeloDeEventoSeNecessario();
            }
        }

        /// <summary>
        /// Queries the models twice: once inside GarantirModelosDeEvento and again here, so rows
        /// created in between are included.
        /// </summary>
        public List<ModeloDocumentoDfe> ObterTodosOsDocumentosHabilitados(int entidadeId)
        {
            GarantirModelosDeEvento(entidadeId);

            return ObterModelosHabilitados(entidadeId);
        }

        /// <summary>
        /// Shared by the event-model pass and ObterTodosOsDocumentosHabilitados; it filters only by
        /// entity.
        /// </summary>
        private List<ModeloDocumentoDfe> ObterModelosHabilitados(int entidadeId)
        {
            var modelo = DBInvOne.CreateObject<ModeloDocumentoDfe>();
            var query = new TableQuery(modelo, false);

            if (entidadeId > 0)
            {
                query.Where.Add(new QueryParam(modelo.Collumns[ModeloDocumentoDfe.FieldsName.EntityId], entidadeId));
            }

            return modelo.FillCollection<ModeloDocumentoDfe>(query).ToList();
        }

        /// <summary>
        /// Every status becomes its own sub-query on StatusId and CompanyId, and the outer query
        /// selects all fields from them under the alias T_AL. The setting's EntityId is the value
        /// compared to CompanyId.
        /// </summary>
        public List<DocReceived> ObterDocumentosPorStatus(ReceiptSetting settingEntity, params DocReceivedStatusEnum[] pStatus)
        {
            DocReceived docReceived = DBInvOne.CreateObject<DocReceived>();
            var query = new TableQuery { Fields = { AllFields = true }, Alias = "T_AL" };

            foreach (var status in pStatus)
            {
                query.InternalQuery.Add(GetDocQuery(docReceived, settingEntity, status));
            }

            return docReceived.FillCollection<DocReceived>(query);
        }

        /// <summary>
        /// Builds a single sub-query for one status that also requires EnvioConfirmacaoAuto to be
        /// true.
        /// </summary>
        public List<DocReceived> ObterDocumentosImportados(ReceiptSetting settingEntity, DocReceivedStatusEnum pStatus)
        {
            DocReceived docReceived = DBInvOne.CreateObject<DocReceived>();
            var query = new TableQuery { Fields = { AllFields = true }, Alias = "T_AL" };

            query.InternalQuery.Add(GetDocQueryImportados(docReceived, settingEntity, pStatus));

            return docReceived.FillCollection<DocReceived>(query);

        }

        /// <summary>
        /// Same filters as GetDocQuery for a status, plus EnvioConfirmacaoAuto = true.
        /// </summary>
        private TableQuery GetDocQueryImportados(DocReceived docReceived, ReceiptSetting receiptSetting, DocReceivedStatusEnum status)
        {
            var query = new TableQuery(docReceived, false);
            query.Where.Add(new QueryParam(docReceived.Collumns[DocReceived.FieldsName.StatusId], status.To<int>()));
            query.Where.Add(new QueryParam(docReceived.Collumns[DocReceived.FieldsName.CompanyId], receiptSetting.EntityId));
            query.Where.Add(new QueryParam(docReceived.Collumns[DocReceived.FieldsName.EnvioConfirmacaoAuto], true));
            return query;
        }

        /// <summary>
        /// Builds a new query bound to the caller's docReceived. The receipt setting's EntityId is
        /// matched against the document's CompanyId column.
        /// </summary>
        private TableQuery GetDocQuery(DocReceived docReceived, ReceiptSetting receiptSetting, DocReceivedStatusEnum status)
        {
            var query = new TableQuery(docReceived, false);
            query.Where.Add(new QueryParam(docReceived.Collumns[DocReceived.FieldsName.StatusId], status.To<int>()));
            query.Where.Add(new QueryParam(docReceived.Collumns[DocReceived.FieldsName.CompanyId], receiptSetting.EntityId));
            return query;
        }

        /// <summary>
        /// One sub-query per event on DocEventoId, with no company filter, so documents of every
        /// company are returned.
        /// </summary>
        public List<DocReceived> ObterDocumentosParaEnvioDeEventos(params DocReceivedEventEnum[] eventos)
        {
            DocReceived docReceived = DBInvOne.CreateObject<DocReceived>();
            var query = new TableQuery { Fields = { AllFields = true }, Alias = "T_AL" };

            foreach (var evento in eventos)
            {
                query.InternalQuery.Add(this.GetDocQuery(docReceived, evento));
            }

            return docReceived.FillCollection<DocReceived>(query);
        }

        /// <summary>
        /// Filters on DocEventoId alone, using the integer value of the event.
        /// </summary>
        private TableQuery GetDocQuery(DocReceived docReceived, DocReceivedEventEnum evento)
        {
            var query = new TableQuery(docReceived, false);
            query.Where.Add(new QueryParam(docReceived.Collumns[DocReceived.FieldsName.DocEventoId], evento.To<int>()));
            return query;
        }

        /// <summary>
        /// Reads from DBTaxOne instead of the DBInvOne accessor used elsewhere, passing the key
        /// with the literal "Entidade".
        /// </summary>
        public Entidade ObterEntidade(int entidadeId)
        {
            return DBTaxOne.GetByKey<Entidade>(entidadeId, "Entidade");
        }

        /// <summary>
        /// One sub-query per integration status on StatusIntegracaoId, across all companies.
        /// </summary>
        public List<DocReceived> ObterDocumentosPorStatusDaIntegracao(params DocReceivedStatusIntegracaoEnum[] statusIntegracaoEnum)
        {
            DocReceived docReceived = DBInvOne.CreateObject<DocReceived>();
            var query = new TableQuery { Fields = { AllFields = true }, Alias = "T_AL" };

            foreach (var statusEnum in statusIntegracaoEnum)
            {
                query.InternalQuery.Add(GetDocQuery(docReceived, statusEnum));
            }

            return docReceived.FillCollection<DocReceived>(query);
        }

        /// <summary>
        /// Matches StatusIntegracaoId to the integer value of the given integration status.
        /// </summary>
        private TableQuery GetDocQuery(DocReceived docReceived, DocReceivedStatusIntegracaoEnum statusEnum)
        {
            var query = new TableQuery(docReceived, false);
            query.Where.Add(new QueryParam(docReceived.Collumns[DocReceived.FieldsName.StatusIntegracaoId], statusEnum.To<int>()));
            return query;
        }
    }
}
