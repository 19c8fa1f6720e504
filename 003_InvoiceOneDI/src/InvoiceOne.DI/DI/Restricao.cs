/*
 * Each public query differs only in the rule-type constant it passes to ObterAtivas. ObterAtivas
 * first gathers the restriction ids linked to the entity in RestricaoEntidade, then queries this
 * table by those ids, the document type, the rule type and Ativo. The property accessors read and
 * write the TableAdapterField instances, which use the column names in FieldsName.
 */
using Nampula.DI;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace InvoiceOne.DI.Importers.DFe.Restricao
{
    // Uma regra que mantém um documento recebido fora do SAP: um script executado sobre o documento prestes a ser incluído
    // (RestricaoService; responde 1 quando o documento pode entrar) ou uma regra automática aplicada no download
    // (item ou parceiro não encontrado). Vale para as entidades ligadas em RestricaoEntidade.
    public class Restricao : TableAdapter
    {
        /// <summary>
        /// These are the values matched against the TipoRegra column, and each public query fixes
        /// one of them.
        /// </summary>
        private const int REGRA_SCRIPT = 1;
        private const int REGRA_ITEM_NAO_ENCONTRADO = 2;
        private const int REGRA_PARCEIRO_NAO_ENCONTRADO = 3;

        private readonly TableAdapterField m_ID = new TableAdapterField(FieldsName.ID, FieldsDescription.ID, DbType.Int32, 11, 0, true, true);
        private readonly TableAdapterField m_Descricao = new TableAdapterField(FieldsName.Descricao, FieldsDescription.Descricao, 100);
        private readonly TableAdapterField m_TipoRegra = new TableAdapterField(FieldsName.TipoRegra, FieldsDescription.TipoRegra, DbType.Int32);
        private readonly TableAdapterField m_TipoDocumento = new TableAdapterField(FieldsName.TipoDocumento, FieldsDescription.TipoDocumento, DbType.Int32);
        /// <summary>
        /// This column holds the script text for rules of type REGRA_SCRIPT.
        /// </summary>
        private readonly TableAdapterField m_Query = new TableAdapterField(FieldsName.Query, FieldsDescription.Query, DbType.String);
        /// <summary>
        /// ObterAtivas neither filters nor sorts on this column.
        /// </summary>
        private readonly TableAdapterField m_Ordernacao = new TableAdapterField(FieldsName.Ordernacao, FieldsDescription.Ordernacao, DbType.Int32);
        private readonly TableAdapterField m_Ativo = new TableAdapterField(FieldsName.Ativo, FieldsDescription.Ativo, DbType.Boolean);

        /// <summary>
        /// Binds the adapter to the table named in Definition.TableName.
        /// </summary>
        public Restricao() : base(Definition.TableName, false)
        {
        }

        public int ID
        {
            get { return m_ID.GetInt32(); }
            set { m_ID.Value = value; }
        }

        public string Descricao
        {
            get { return m_Descricao.GetString(); }
            set { m_Descricao.Value = value; }
        }

        public int TipoRegra
        {
            get { return m_TipoRegra.GetInt32(); }
            set { m_TipoRegra.Value = value; }
        }

        public int TipoDocumento
        {
            get { return m_TipoDocumento.GetInt32(); }
            set { m_TipoDocumento.Value = value; }
        }

        public string Query
        {
            get { return m_Query.GetString(); }
            set { m_Query.Value = value; }
        }

        public int Ordernacao
        {
            get { return m_Ordernacao.GetInt32(); }
            set { m_Ordernacao.Value = value; }
        }

        public bool Ativo
        {
            get { return m_Ativo.GetBoolean(); }
            set { m_Ativo.Value = value; }
        }

        /// <summary>
        /// Returns the active script rules for the entity and document type.
        /// </summary>
        public List<Restricao> ObterRestricoesAtivas(int entidade, int tipoDocumento)
        {
            return ObterAtivas(entidade, tipoDocumento, REGRA_SCRIPT);
        }

        /// <summary>
        /// Returns the active automatic rules of the item-not-found type.
        /// </summary>
        public List<Restricao> ObterRestricoesAutomaticasDoItemAtivas(int entidade, int tipoDocumento)
        {
            return ObterAtivas(entidade, tipoDocumento, REGRA_ITEM_NAO_ENCONTRADO);
        }

        /// <summary>
        /// Returns the active automatic rules of the partner-not-found type.
        /// </summary>
        public List<Restricao> ObterRestricoesAutomaticasDoParceiroAtivas(int entidade, int tipoDocumento)
        {
            return ObterAtivas(entidade, tipoDocumento, REGRA_PARCEIRO_NAO_ENCONTRADO);
        }

        /// <summary>
        /// Example: entity 5 is linked to restrictions 3 and 8, and the call passes document type 1
        /// and rule type 2. The query then asks for ID in (3, 8), TipoDocumento 1, TipoRegra 2 and
        /// Ativo true. If restriction 8 is inactive, only restriction 3 comes back.
        /// </summary>
        private List<Restricao> ObterAtivas(int entidade, int tipoDocumento, int tipoRegra)
        {
            // Only RestricaoID is kept from each link row, and a restriction linked twice appears
            // twice in the IN list.
            var restricoesDaEntidade = DBInvOne.GetAll<RestricaoEntidade>(new KeyValuePair<string, object>(RestricaoEntidade.FieldsName.Entidade, entidade))
                .Select(c => c.RestricaoID)
                .ToList();

            // An entity with no links returns a new empty list without querying Restricao, so no
            // empty IN list is built and null is never returned.
            if (!restricoesDaEntidade.Any())
            {
                return new List<Restricao>();
            }

            // The query is built on this instance, so a caller needs a Restricao object even to
            // read other rows.
            var query = new TableQuery(this);
            query.Where.Add(new QueryParam(m_ID, eCondition.In, restricoesDaEntidade));
            query.Where.Add(new QueryParam(m_TipoDocumento, tipoDocumento));
            query.Where.Add(new QueryParam(m_TipoRegra, tipoRegra));
            query.Where.Add(new QueryParam(m_Ativo, true));

            return FillCollection<Restricao>(query);
        }

        /// <summary>
        /// Definition and FieldsName hold the table and column names that the TableAdapterField
        /// instances map to.
        /// </summary>
        public struct Definition
        {
            public static readonly String TableName = "Restricao";
        }

        public struct FieldsName
        {
            public static readonly String ID = "ID";
            public static readonly String Descricao = "Descricao";
            public static readonly String TipoRegra = "TipoRegra";
            public static readonly String TipoDocumento = "TipoDocumento";
            public static readonly String Query = "Query";
            public static readonly String Ordernacao = "Ordernacao";
            public static readonly String Ativo = "Ativo";
        }

        /// <summary>
        /// These labels are the descriptions passed to each TableAdapterField. They do not affect
        /// the queries.
        /// </summary>
        public struct FieldsDescription
        {
            public static readonly String ID = "Código";
            public static readonly String Descricao = "Descrição";
            public static readonly String TipoRegra = "Tipo de regra";
            public static readonly String TipoDocumento = "Tipo de documento";
            public static readonly String Query = "Script";
            public static readonly String Ordernacao = "Ordenação";
            public static readonly String Ativo = "Ativo";
        }
    }
}
