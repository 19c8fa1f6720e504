/*
 * Table adapter for the child rows of a supplier visibility rule, each linking one user name to a
 * PermissaoVisualizacaoFornecedor through PermissaoID. The parent uses GetBy to reload its own
 * users. GetAll loads every row, so the permission service can group them by PermissaoID in a
 * single read.
 */
using Nampula.DI;
using System;
using System.Data;
using System.Collections.Generic;

namespace InvoiceOne.DI.Importers.DFe.PermissaoDeVisualizacao
{
    public class PermissaoVisualizacaoUsuario : TableAdapter
    {
        private readonly TableAdapterField m_ID = new TableAdapterField("ID", "Código", DbType.Int32, 11, 0, true, true);
        /// <summary>
        /// Holds the parent rule's ID, which the parent sets on each row before saving.
        /// </summary>
        private readonly TableAdapterField m_PermissaoID = new TableAdapterField("PermissaoID", "Permissão", DbType.Int32);
        private readonly TableAdapterField m_UserName = new TableAdapterField("UserName", "Usuário", 50);

        public PermissaoVisualizacaoUsuario() : base(Definition.TableName, false)
        {
        }

        /// <summary>
        /// Runs the default constructor first so the table name is set, then takes field values
        /// from the given row through CopyBy.
        /// </summary>
        public PermissaoVisualizacaoUsuario(PermissaoVisualizacaoUsuario usuario) : this()
        {
            CopyBy(usuario);
        }

        public int ID
        {
            get { return m_ID.GetInt32(); }
            set { m_ID.Value = value; }
        }

        public int PermissaoID
        {
            get { return m_PermissaoID.GetInt32(); }
            set { m_PermissaoID.Value = value; }
        }

        public string UserName
        {
            get { return m_UserName.GetString(); }
            set { m_UserName.Value = value; }
        }

        /// <summary>
        /// Filters on PermissaoID alone, returning the user rows of one rule.
        /// </summary>
        public List<PermissaoVisualizacaoUsuario> GetBy(int permissaoId)
        {
            var query = new TableQuery(this);
            query.Where.Add(new QueryParam(m_PermissaoID, permissaoId));
            return FillCollection<PermissaoVisualizacaoUsuario>(query);
        }

        public List<PermissaoVisualizacaoUsuario> GetAll()
        {
            return FillCollection<PermissaoVisualizacaoUsuario>(new TableQuery(this));
        }

        public struct Definition
        {
            public static readonly string TableName = "PermissaoVisualizacaoUsuario";
        }

        public struct FieldsName
        {
            public static readonly string ID = "ID";
            public static readonly string PermissaoID = "PermissaoID";
            public static readonly string UserName = "UserName";
        }

        public struct FieldsDescription
        {
            public static readonly string ID = "Código";
            public static readonly string PermissaoID = "Permissão";
            public static readonly string UserName = "Usuário";
        }
    }
}
