/*
 * Maps a DeclaracaoExportacao header row and saves its item rows with it. The constructor
 * subscribes SalvarItens to OnAfterAdd and OnAfterUpdate. So after the header is written, each
 * cached item takes the header's DBName and Id and is then added or updated. Items come from the
 * lazy Itens property, which loads DeclaracaoExportacaoItens rows by DeclaracaoExportacaoId on
 * first read. Itens must be read before saving for any item to be written.
 */
using System;
using System.Data;
using Nampula.DI;
using System.Collections.Generic;

namespace TaxOne.DI.DeclaracaoExportacoes
{
    public class DeclaracaoExportacao : TableAdapter
    {
        public struct Definition
        {
            public static readonly String TableName = "DeclaracaoExportacao";
        }

        public struct FieldsName
        {
            public static readonly String Id = "Id";
            public static readonly String EntidadeId = "EntidadeId";
            public static readonly String NumeroDeclaracao = "NumeroDeclaracao";
            public static readonly String DataDeclaracao = "DataDeclaracao";
            public static readonly String NumeroRegistro = "NumeroRegistro";
            public static readonly String DataRegistro = "DataRegistro";
            public static readonly String NumeroConhecimento = "NumeroConhecimento";
            public static readonly String DataConhecimento = "DataConhecimento";
            public static readonly String DataAverbacao = "DataAverbacao";
            public static readonly String PaisDestino = "PaisDestino";
            public static readonly String UFDestino = "UFDestino";
            public static readonly String Local = "Local";
            public static readonly String NaturezaId = "NaturezaId";
            public static readonly String TipoConhecimentoId = "TipoConhecimentoId";
            public static readonly String TipoDocumentoId = "TipoDocumentoId";
        }

        private TableAdapterField m_Id = new TableAdapterField(FieldsName.Id, "Código", DbType.Int32, 11, 0, true, true);
        private TableAdapterField m_EntidadeId = new TableAdapterField(FieldsName.EntidadeId, "Entidade", DbType.Int32);
        /// <summary>
        /// Each number field is text of length 30, paired with a DateTime field for its date;
        /// DataAverbacao has no number of its own.
        /// </summary>
        private TableAdapterField m_NumeroDeclaracao = new TableAdapterField(FieldsName.NumeroDeclaracao, "Nº da Declaração", 30);
        private TableAdapterField m_DataDeclaracao = new TableAdapterField(FieldsName.DataDeclaracao, "Data da Declaração", DbType.DateTime);
        private TableAdapterField m_NumeroRegistro = new TableAdapterField(FieldsName.NumeroRegistro, "Nº do Registro", 30);
        private TableAdapterField m_DataRegistro = new TableAdapterField(FieldsName.DataRegistro, "Data do Registro", DbType.DateTime);
        private TableAdapterField m_NumeroConhecimento = new TableAdapterField(FieldsName.NumeroConhecimento, "Nº do Conhecimento", 30);
        private TableAdapterField m_DataConhecimento = new TableAdapterField(FieldsName.DataConhecimento, "Data do Conhecimento", DbType.DateTime);
        private TableAdapterField m_DataAverbacao = new TableAdapterField(FieldsName.DataAverbacao, "Data da Averbação", DbType.DateTime);
        /// <summary>
        /// PaisDestino is declared with length 10, UFDestino with 2 and Local with 100.
        /// </summary>
        private TableAdapterField m_PaisDestino = new TableAdapterField(FieldsName.PaisDestino, "País de Destino", 10);
        private TableAdapterField m_UFDestino = new TableAdapterField(FieldsName.UFDestino, "UF de Destino", 2);
        private TableAdapterField m_Local = new TableAdapterField(FieldsName.Local, "Local", 100);
        /// <summary>
        /// NaturezaId, TipoConhecimentoId and TipoDocumentoId are plain Int32 codes with no enum
        /// given in this class.
        /// </summary>
        private TableAdapterField m_NaturezaId = new TableAdapterField(FieldsName.NaturezaId, "Natureza", DbType.Int32);
        private TableAdapterField m_TipoConhecimentoId = new TableAdapterField(FieldsName.TipoConhecimentoId, "Tipo do Conhecimento", DbType.Int32);
        private TableAdapterField m_TipoDocumentoId = new TableAdapterField(FieldsName.TipoDocumentoId, "Tipo do Documento", DbType.Int32);

        public DeclaracaoExportacao() : base(Definition.TableName, false)
        {
            // Because the handler runs after the header write, SalvarItens copies whatever Id the
            // header holds once Add or Update has run.
            OnAfterAdd += SalvarItens;
            OnAfterUpdate += SalvarItens;
        }

        /// <summary>
        /// Null until Itens is first read; SalvarItens treats null as nothing to save.
        /// </summary>
        private List<DeclaracaoExportacaoItens> m_Itens;

        // a tela preencheu a declaração: ela deve ser gravada com o documento
        public bool FillClass { get; set; }

        public List<DeclaracaoExportacaoItens> Itens
        {
            get
            {
                // Id 0 means an unsaved header, so an empty list is started instead of a query.
                // Otherwise GetAll loads rows by DeclaracaoExportacaoId from the database named by
                // DBTaxOne.Instance, whatever this header's DBName is. The list is cached, so a
                // later change of Id does not reload it.
                if (m_Itens == null)
                    m_Itens = Id == 0 ? new List<DeclaracaoExportacaoItens>()
                        : DBTaxOne.GetAll<DeclaracaoExportacaoItens>(new KeyValuePair<string, object>(DeclaracaoExportacaoItens.FieldsName.DeclaracaoExportacaoId, Id));
                return m_Itens;
            }
        }

        private void SalvarItens(object sender, TableAdapterEventArgs e)
        {
            // If the list was never read, nothing is loaded or saved.
            if (m_Itens == null)
                return;
            foreach (var item in m_Itens)
            {
                // Each item takes the header's DBName and Id, so it is written to the same
                // database and linked to this header.
                item.DBName = DBName;
                item.DeclaracaoExportacaoId = Id;
                // Id 0 marks an item that was never saved, so it is added; any other Id is
                // updated. Only items in the list are touched; an item removed from it keeps its
                // row.
                if (item.Id == 0)
                    item.Add();
                else
                    item.Update();
            }
        }

        /// <summary>
        /// Id 0 is how both Itens and SalvarItens recognise a header that has not been stored.
        /// </summary>
        public Int32 Id { get => m_Id.GetInt32(); set => m_Id.Value = value; }
        public Int32 EntidadeId { get => m_EntidadeId.GetInt32(); set => m_EntidadeId.Value = value; }
        public String NumeroDeclaracao { get => m_NumeroDeclaracao.GetString(); set => m_NumeroDeclaracao.Value = value; }
        public DateTime DataDeclaracao { get => m_DataDeclaracao.GetDateTime(); set => m_DataDeclaracao.Value = value; }
        public String NumeroRegistro { get => m_NumeroRegistro.GetString(); set => m_NumeroRegistro.Value = value; }
        public DateTime DataRegistro { get => m_DataRegistro.GetDateTime(); set => m_DataRegistro.Value = value; }
        public String NumeroConhecimento { get => m_NumeroConhecimento.GetString(); set => m_NumeroConhecimento.Value = value; }
        public DateTime DataConhecimento { get => m_DataConhecimento.GetDateTime(); set => m_DataConhecimento.Value = value; }
        public DateTime DataAverbacao { get => m_DataAverbacao.GetDateTime(); set => m_DataAverbacao.Value = value; }
        public String PaisDestino { get => m_PaisDestino.GetString(); set => m_PaisDestino.Value = value; }
        public String UFDestino { get => m_UFDestino.GetString(); set => m_UFDestino.Value = value; }
        public String Local { get => m_Local.GetString(); set => m_Local.Value = value; }
        public Int32 NaturezaId { get => m_NaturezaId.GetInt32(); set => m_NaturezaId.Value = value; }
        public Int32 TipoConhecimentoId { get => m_TipoConhecimentoId.GetInt32(); set => m_TipoConhecimentoId.Value = value; }
        public Int32 TipoDocumentoId { get => m_TipoDocumentoId.GetInt32(); set => m_TipoDocumentoId.Value = value; }
    }
}
