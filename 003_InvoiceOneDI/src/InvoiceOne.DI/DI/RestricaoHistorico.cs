/*
 * Table adapter for history rows of restrictions applied to received documents. Each row records
 * the document ID, the restriction ID, a Motivo text declared with size 100, a rule-type number, a
 * manual flag and an added date. Properties read and write typed backing fields. One constructor
 * takes a database name and sets DBName after the defaults, and the copy constructor takes its
 * values from another row through CopyBy.
 */
using Nampula.DI;
using System;
using System.Data;

namespace InvoiceOne.DI.Importers.DFe.Restricao
{
    public class RestricaoHistorico : TableAdapter
    {

        private readonly TableAdapterField m_ID = new TableAdapterField("ID", "Código", DbType.Int32, 11, 0, true, true);
        /// <summary>
        /// ID of the received document the restriction was applied to.
        /// </summary>
        private readonly TableAdapterField m_DocReceivedID = new TableAdapterField("DocReceivedID", "Documento", DbType.Int32);
        private readonly TableAdapterField m_RestricaoID = new TableAdapterField("RestricaoID", "Restrição", DbType.Int32);
        private readonly TableAdapterField m_Motivo = new TableAdapterField("Motivo", "Motivo", 100);
        /// <summary>
        /// Stored as a plain integer; no enum is applied here, so callers decide what each value
        /// means.
        /// </summary>
        private readonly TableAdapterField m_TipoRegra = new TableAdapterField("TipoRegra", "Tipo de regra", DbType.Int32);
        /// <summary>
        /// Boolean column, read back through GetBool.
        /// </summary>
        private readonly TableAdapterField m_Manual = new TableAdapterField("Manual", "Manual", DbType.Boolean);
        /// <summary>
        /// Nothing in this class fills the date, so it holds whatever the caller sets before
        /// saving.
        /// </summary>
        private readonly TableAdapterField m_DataDeAdicao = new TableAdapterField("DataDeAdicao", "Data", DbType.DateTime);

        public RestricaoHistorico() : base(Definition.TableName, false)
        {

        }

        /// <summary>
        /// Sets DBName after the default constructor has run, so the table name from Definition is
        /// already in place.
        /// </summary>
        public RestricaoHistorico(string dbName) : this()
        {
            DBName = dbName;
        }

        public RestricaoHistorico(RestricaoHistorico restricaoHistorico) : this()
        {
            CopyBy(restricaoHistorico);
        }

        public int ID
        {
            get { return m_ID.GetInt32(); }
            set { m_ID.Value = value; }
        }

        public int DocReceivedID
        {
            get { return m_DocReceivedID.GetInt32(); }
            set { m_DocReceivedID.Value = value; }
        }

        public int RestricaoID
        {
            get { return m_RestricaoID.GetInt32(); }
            set { m_RestricaoID.Value = value; }
        }


        public string Motivo
        {
            get { return m_Motivo.GetString(); }
            set { m_Motivo.Value = value; }
        }

        public int TipoRegra
        {
            get { return m_TipoRegra.GetInt32(); }
            set { m_TipoRegra.Value = value; }
        }

        public Boolean Manual
        {
            get { return m_Manual.GetBool(); }
            set { m_Manual.Value = value; }
        }

        public DateTime DataDeAdicao
        {
            get { return m_DataDeAdicao.GetDateTime(); }
            set { m_DataDeAdicao.Value = value; }
        }

        /// <summary>
        /// Table name passed to the base constructor.
        /// </summary>
        public struct Definition
        {
            public static readonly String TableName = "RestricaoHistorico";
        }

        public struct FieldsName
        {
            public static readonly String ID = "ID";
            public static readonly String DocReceivedID = "DocReceivedID";
            public static readonly String RestricaoID = "RestricaoID";
            public static readonly String Motivo = "Motivo";
            public static readonly String TipoRegra = "TipoRegra";
            public static readonly String Manual = "Manual";
            public static readonly String DataDeAdicao = "DataDeAdicao";
        }

        /// <summary>
        /// Captions for the fields, matching those given when each field is declared.
        /// </summary>
        public struct Description
        {
            public static readonly String ID = "Código";
            public static readonly String DocReceivedID = "Documento";
            public static readonly String RestricaoID = "Restrição";
            public static readonly String Motivo = "Motivo";
            public static readonly String Department = "Depto.";
            public static readonly String TipoRegra = "Tipo de regra";
            public static readonly String Manual = "Manual";
            public static readonly String DataDeAdicao = "Data";
        }

    }
}
