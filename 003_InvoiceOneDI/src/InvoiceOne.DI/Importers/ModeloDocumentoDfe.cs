/*
 * Persists one enabled document model per entity and document type, with an integration cursor and
 * integration dates, in the table named by Definition. The constructor hooks three save events.
 * Before an add, the handler checks that a model and start date are set and that the key triple
 * (EntityId, ModeloDocumentoId, TipoDocId) is new. Before an update, only the model and date are
 * checked. After an add, a companion row of type Evento is created for the same entity and model.
 * The enum properties cast the stored integer columns, and the FieldsName strings serve both as
 * column names and as lookup keys.
 */
using Nampula.DI;
using System;
using System.Collections.Generic;
using System.Linq;
using InvoiceOne.DI.Importers.DFe.ProvedorExterno;
using TaxOne.Tipos;

namespace InvoiceOne.DI.Importers
{
    public class ModeloDocumentoDfe : TableAdapter
	{ 
		private readonly TableAdapterField m_Id = new TableAdapterField(FieldsName.Id, FieldsDescription.Id, System.Data.DbType.Int32, 11, 0, true, true);
        private readonly TableAdapterField m_EntityId = new TableAdapterField(FieldsName.EntityId, FieldsDescription.EntityId, System.Data.DbType.Int32);
        private readonly TableAdapterField m_TipoDocId = new TableAdapterField(FieldsName.TipoDocId, FieldsDescription.TipoDocId, System.Data.DbType.Int32);
        private readonly TableAdapterField m_ModeloDocumentoId = new TableAdapterField(FieldsName.ModeloDocumentoId, FieldsDescription.ModeloDocumentoId, System.Data.DbType.Int32);
        private readonly TableAdapterField m_Cursor = new TableAdapterField(FieldsName.Cursor, FieldsDescription.Cursor, System.Data.DbType.Int64);
        private readonly TableAdapterField m_InicioDaIntegracao = new TableAdapterField(FieldsName.InicioDaIntegracao, FieldsDescription.InicioDaIntegracao, System.Data.DbType.DateTime);
        private readonly TableAdapterField m_UltimaIntegracao = new TableAdapterField(FieldsName.UltimaIntegracao, FieldsDescription.UltimaIntegracao, System.Data.DbType.DateTime);
        private readonly TableAdapterField m_ReiniciarIntegracao = new TableAdapterField(FieldsName.ReiniciarIntegracao, FieldsDescription.ReiniciarIntegracao, System.Data.DbType.Boolean);
        private readonly TableAdapterField m_IntegracaoSemDocumentos = new TableAdapterField(FieldsName.IntegracaoSemDocumentos, FieldsDescription.IntegracaoSemDocumentos, System.Data.DbType.DateTime);
 
        /// <summary>
        /// Definition.TableName resolves to the nested Definition struct below, which hides any
        /// Definition member of the base class.
        /// </summary>
        public ModeloDocumentoDfe()
            : base(Definition.TableName, true)
        {
            // The duplicate check runs only on add, so an update that changes EntityId,
            // ModeloDocumentoId or TipoDocId is not checked against existing rows.
            OnBeforeAdd += DocumentosHabilitados_OnBeforeSave;
            OnBeforeUpdate += DocumentosHabilitados_OnBeforeUpdate;
            OnAfterAdd += DocumentosHabilitados_OnAfterAdd;
        }

        /// <summary>
        /// This runs after the row is stored, so the lookup in CriarModeloDeEventoSeNecessario can
        /// see it. The companion's own Add fires this handler again, but the Evento type check
        /// returns at once, which stops the recursion.
        /// </summary>
        private void DocumentosHabilitados_OnAfterAdd(object sender, TableAdapterEventArgs e)
        {
            CriarModeloDeEventoSeNecessario();
        }

        /// <summary>
        /// This method is public, so it can also be called on rows that already exist. Each guard
        /// returns quietly instead of throwing, so calling it again is harmless.
        /// </summary>
        public void CriarModeloDeEventoSeNecessario()
        {
            if (TipoDocEnum == TipoDocumentoEnumEnum.Evento) return;
            // The method stops if an Evento row already exists for this entity and model. Because
            // of this, the companion's Add never reaches the duplicate exception in the before-add
            // handler.
            if (DBInvOne.GetAll<ModeloDocumentoDfe>(new []
                {
                    new KeyValuePair<string, object>(FieldsName.EntityId, EntityId),
                    new KeyValuePair<string, object>(FieldsName.ModeloDocumentoId, ModeloDocumentoId),
                    new KeyValuePair<string, object>(FieldsName.TipoDocId, TipoDocumentoEnumEnum.Evento.To<int>())
                }).Any()) return;
            // No companion is made when the model is 0 or is CTeOs, NFCe or NFCom.
            if (ModeloDocumentoIdEnum == 0 || ModeloDocumentoIdEnum == ModeloIntegracaoDfeEnum.CTeOs 
                || ModeloDocumentoIdEnum == ModeloIntegracaoDfeEnum.NFCe 
                || ModeloDocumentoIdEnum == ModeloIntegracaoDfeEnum.NFCom
                ) return;
            // Only the entity, model, start date and restart flag are copied. Cursor,
            // UltimaIntegracao and IntegracaoSemDocumentos stay at whatever CreateObject gives.
            var evento = DBInvOne.CreateObject<ModeloDocumentoDfe>();
            evento.EntityId = EntityId;
            evento.ModeloDocumentoId = ModeloDocumentoId;
            evento.InicioDaIntegracao = InicioDaIntegracao;
            evento.ReiniciarIntegracao = ReiniciarIntegracao;
            evento.TipoDocId = TipoDocumentoEnumEnum.Evento.To<int>();
            // This Add passes through the before-add validation again. That succeeds because the
            // start date is copied from a row that already passed it, and the earlier lookup found
            // no Evento row.
            evento.Add();
        }

        /// <summary>
        /// For example, with a stored row (EntityId 5, model 55, TipoDocId 1), adding another row
        /// with the same three values throws. Adding the same entity and model with a different
        /// TipoDocId is accepted.
        /// </summary>
        private void DocumentosHabilitados_OnBeforeSave(object sender, TableAdapterEventArgs e)
        {
            if (ModeloDocumentoIdEnum == 0) throw new Exception("Modelo do documento deve ser informado!");
            // DateTime.MinValue is the default DateTime value, so here it is taken to mean the
            // start date was never set.
            if (InicioDaIntegracao == DateTime.MinValue) throw new Exception("Data de inicío da integração deve ser informada!");
            if (DBInvOne.GetAll<ModeloDocumentoDfe>(new []
            {
                new KeyValuePair<string, object>(FieldsName.EntityId, EntityId), 
                new KeyValuePair<string, object>(FieldsName.ModeloDocumentoId, ModeloDocumentoId), 
                new KeyValuePair<string, object>(FieldsName.TipoDocId, TipoDocId)
            }).Any()) throw new Exception("Modelo do documento não deve ser duplicado!");
        }

        private void DocumentosHabilitados_OnBeforeUpdate(object sender, TableAdapterEventArgs e)
        {
            if (ModeloDocumentoIdEnum == 0) throw new Exception("Modelo do documento deve ser informado!");
            if (InicioDaIntegracao == DateTime.MinValue) throw new Exception("Data de inicío da integração deve ser informada!");
        }

        #region Propriedades
        public int Id
		{
			get{ return m_Id.GetInt32(); }
			set{ m_Id.Value = value; }
		}

		public int EntityId
		{
			get{ return m_EntityId.GetInt32(); }
			set{ m_EntityId.Value = value; }
		}

        public int TipoDocId
        {
            get { return m_TipoDocId.GetInt32(); }
            set { m_TipoDocId.Value = value; }
        }
        /// <summary>
        /// The cast does not check the range, so an integer with no matching enum member still
        /// converts without error.
        /// </summary>
        public TipoDocumentoEnumEnum TipoDocEnum
        {
            get { return (TipoDocumentoEnumEnum)TipoDocId; }
            set { TipoDocId = (int)value; }
        }

        public int ModeloDocumentoId
        {
            get { return m_ModeloDocumentoId.GetInt32(); }
            set { m_ModeloDocumentoId.Value = value; }
        }
        /// <summary>
        /// Model 0 has no named member in the checks above. The validators use it to mean no model
        /// was chosen.
        /// </summary>
        public ModeloIntegracaoDfeEnum ModeloDocumentoIdEnum
        {
            get { return (ModeloIntegracaoDfeEnum)ModeloDocumentoId; }
            set { ModeloDocumentoId = (int)value; }
        }
        public long Cursor
        {
            get { return m_Cursor.GetInt64(); }
            set { m_Cursor.Value = value; }
        }

        public System.DateTime InicioDaIntegracao
        {
            get { return m_InicioDaIntegracao.GetDateTime(); }
            set { m_InicioDaIntegracao.Value = value; }
        }

        public System.DateTime UltimaIntegracao
        {
            get { return m_UltimaIntegracao.GetDateTime(); }
            set { m_UltimaIntegracao.Value = value; }
        }

        public bool ReiniciarIntegracao
        {
            get { return m_ReiniciarIntegracao.GetBool(); }
            set { m_ReiniciarIntegracao.Value = value; }
        }

        public System.DateTime IntegracaoSemDocumentos
        {
            get { return m_IntegracaoSemDocumentos.GetDateTime(); }
            set { m_IntegracaoSemDocumentos.Value = value; }
        }
        #endregion

        #region Definições da classe
		public new struct Definition
		{
			public static readonly string TableName = "ModeloDocumentoDfe";
		}

		/// <summary>
		/// Renaming one of these strings changes the column that a field maps to and also the
		/// filter keys used in the GetAll lookups.
		/// </summary>
		public  struct FieldsName
		{
			public static readonly string Id = "Id";
			public static readonly string EntityId = "EntityId";
			public static readonly string TipoDocId = "TipoDocId";
			public static readonly string ModeloDocumentoId = "ModeloDocumentoId";
			public static readonly string Cursor = "Cursor";
			public static readonly string InicioDaIntegracao = "InicioDaIntegracao";
			public static readonly string UltimaIntegracao = "UltimaIntegracao";
			public static readonly string ReiniciarIntegracao = "ReiniciarIntegracao";
			public static readonly string IntegracaoSemDocumentos = "IntegracaoSemDocumentos";
		}

		/// <summary>
		/// These are human-readable labels passed to each field, separate from the column names.
		/// </summary>
		public  struct FieldsDescription
		{
			public static readonly string Id = "Id";
			public static readonly string EntityId = "Entidade";
			public static readonly string TipoDocId = "Tipo";
			public static readonly string ModeloDocumentoId = "Modelo";
			public static readonly string Cursor = "Cursor";
			public static readonly string InicioDaIntegracao = "Inicio da Integração";
			public static readonly string UltimaIntegracao = "Última Integração";
			public static readonly string ReiniciarIntegracao = "Reiniciar Integração";
			public static readonly string IntegracaoSemDocumentos = "Integração Sem Documentos";
		}
		#endregion
    }
}
