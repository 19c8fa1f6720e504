/*
 * Table adapter for a lookup of restriction types, each an auto-keyed row with a description.
 * Unlike the other adapters here, it passes true to the base constructor; TableAdapter defines
 * what that flag controls.
 */
using Nampula.DI;
using System;
using System.Data;

namespace InvoiceOne.DI.Importers.DFe.Restricao
{
    public class RestricaoTipo : TableAdapter
    {

        private TableAdapterField m_ID = new TableAdapterField("ID", "Código", DbType.Int32, 11, 0, true, true);
        /// <summary>
        /// Description text field declared with size 100.
        /// </summary>
        private TableAdapterField m_Descricao = new TableAdapterField("Descricao", "Descrição", 100);

        public RestricaoTipo() : base(Definition.TableName, true)
        {

        }

        /// <summary>
        /// Runs the default constructor first, then takes field values from the given row through
        /// CopyBy.
        /// </summary>
        public RestricaoTipo(RestricaoTipo restricaoTipo) : this()
        {
            CopyBy(restricaoTipo);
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

        public struct Definition
        {
            public static readonly String TableName = "RestricaoTipo";
        }

        public struct FieldsName
        {
            public static readonly String ID = "ID";
            public static readonly String Descricao = "Descricao";
        }

        public struct FieldsDescription
        {
            public static readonly String ID = "Código";
            public static readonly String Descricao = "Descrição";
        }

    }

}
