/*
 * Table adapter for rows that tie a restriction, by RestricaoID, to an entity number, so one
 * restriction can hold many entities. Each property reads and writes its typed backing field.
 * GetBy returns all rows for a given restriction. The Definition, FieldsName and FieldsDescription
 * structs repeat the table name, column names and captions given to the fields.
 */
using Nampula.DI;
using System;
using System.Collections.Generic;
using System.Data;

namespace InvoiceOne.DI.Importers.DFe.Restricao
{
    public class RestricaoEntidade : TableAdapter
    {

        private TableAdapterField m_ID = new TableAdapterField("ID", "Código", DbType.Int32, 11, 0, true, true);
        private TableAdapterField m_RestricaoID = new TableAdapterField("RestricaoID", "Restrição", DbType.Int32);
        /// <summary>
        /// Entity number stored as a plain integer.
        /// </summary>
        private TableAdapterField m_Entidade = new TableAdapterField("Entidade", "Entidade", DbType.Int32);

        public RestricaoEntidade() : base(Definition.TableName, false)
        {
        }

        /// <summary>
        /// Runs the default constructor first so the table name is set, then takes field values
        /// from the given row through CopyBy.
        /// </summary>
        public RestricaoEntidade(RestricaoEntidade restricaoEntidade) : this()
        {
            CopyBy(restricaoEntidade);
        }

        public int ID
        {
            get { return m_ID.GetInt32(); }
            set { m_ID.Value = value; }
        }

        public int RestricaoID
        {
            get { return m_RestricaoID.GetInt32(); }
            set { m_RestricaoID.Value = value; }
        }


        public int Entidade
        {
            get { return m_Entidade.GetInt32(); }
            set { m_Entidade.Value = value; }
        }

        /// <summary>
        /// Filters on RestricaoID only, returning every entity row of that restriction; callers
        /// read Entidade from each.
        /// </summary>
        public List<RestricaoEntidade> GetBy(int restricaoId)
        {
            var query = new TableQuery(this);
            query.Where.Add(new QueryParam(m_RestricaoID, restricaoId));
            return FillCollection<RestricaoEntidade>(query);
        }


        public struct Definition
        {
            public static readonly String TableName = "RestricaoEntidade";
        }

        public struct FieldsName
        {
            public static readonly String ID = "ID";
            public static readonly String RestricaoID = "RestricaoID";
            public static readonly String Entidade = "Entidade";
        }

        public struct FieldsDescription
        {
            public static readonly String ID = "Código";
            public static readonly String RestricaoID = "Restrição";
            public static readonly String Entidade = "Entidade";
        }


    }
}
