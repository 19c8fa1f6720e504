/*
 * Table adapter for a per-supplier visibility rule: one row per supplier CardCode, with its
 * allowed users held in child PermissaoVisualizacaoUsuario rows. The handlers wired in the
 * constructor keep parent and children in step. Saving validates first, then stamps the parent ID
 * on each user row and passes them to SaveLines. Selecting reloads the users, and removing loads
 * and deletes the user rows before the parent. DefinirUsuarios only edits the in-memory list by
 * marking row states, so its changes reach the database on the next add or update.
 */
using Nampula.DI;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace InvoiceOne.DI.Importers.DFe.PermissaoDeVisualizacao
{
    public class PermissaoVisualizacaoFornecedor : TableAdapter
    {
        /// <summary>
        /// Key of the rule; each user row stores it as PermissaoID.
        /// </summary>
        private readonly TableAdapterField m_ID = new TableAdapterField("ID", "Código", DbType.Int32, 11, 0, true, true);
        private readonly TableAdapterField m_CardCode = new TableAdapterField("CardCode", "Fornecedor", 50);
        private readonly TableAdapterField m_CardName = new TableAdapterField("CardName", "Nome do Fornecedor", 100);

        public PermissaoVisualizacaoFornecedor() : base(Definition.TableName, false)
        {
            Usuarios = new List<PermissaoVisualizacaoUsuario>();
            // The same before and after handlers serve both add and update, so both paths validate
            // and save the child rows alike.
            OnBeforeAdd += PermissaoVisualizacaoFornecedor_OnBeforeSave;
            OnBeforeUpdate += PermissaoVisualizacaoFornecedor_OnBeforeSave;
            OnAfterAdd += PermissaoVisualizacaoFornecedor_OnAfterSave;
            OnAfterUpdate += PermissaoVisualizacaoFornecedor_OnAfterSave;
            OnAfterSelect += PermissaoVisualizacaoFornecedor_OnAfterSelect;
            OnBeforeRemove += PermissaoVisualizacaoFornecedor_OnBeforeRemove;
        }

        public PermissaoVisualizacaoFornecedor(PermissaoVisualizacaoFornecedor permissao) : this()
        {
            CopyBy(permissao);
        }

        public int ID
        {
            get { return m_ID.GetInt32(); }
            set { m_ID.Value = value; }
        }

        public string CardCode
        {
            get { return m_CardCode.GetString(); }
            set { m_CardCode.Value = value; }
        }

        public string CardName
        {
            get { return m_CardName.GetString(); }
            set { m_CardName.Value = value; }
        }

        public List<PermissaoVisualizacaoUsuario> Usuarios { get; set; }

        private void PermissaoVisualizacaoFornecedor_OnBeforeSave(object sender, TableAdapterEventArgs e)
        {
            Validar();
        }

        /// <summary>
        /// Runs after the parent row is written, so ID is read from it and copied to every user row
        /// before SaveLines. The list is then reloaded, so it matches what is stored and rows
        /// marked Delete drop out.
        /// </summary>
        private void PermissaoVisualizacaoFornecedor_OnAfterSave(object sender, TableAdapterEventArgs e)
        {
            Usuarios.ForEach(c => c.PermissaoID = ID);
            SaveLines(Usuarios);
            PreencherLinhas();
        }

        private void PermissaoVisualizacaoFornecedor_OnAfterSelect(object sender, TableAdapterEventArgs e)
        {
            PreencherLinhas();
        }

        /// <summary>
        /// Reloads the users from the database first, so pending in-memory edits are discarded and
        /// every stored child row is removed before the parent.
        /// </summary>
        private void PermissaoVisualizacaoFornecedor_OnBeforeRemove(object sender, TableAdapterEventArgs e)
        {
            PreencherLinhas();
            Usuarios.ForEach(c => c.Remove());
            Usuarios.Clear();
        }

        public void PreencherLinhas()
        {
            Usuarios = DBInvOne.CreateObject<PermissaoVisualizacaoUsuario>().GetBy(ID);
        }

        /// <summary>
        /// Example: with rows ana (Unchanged), bob (Unchanged) and cid (New), and input "ANA ",
        /// "dan" and "", the result is ana kept, bob marked Delete, cid dropped and a New row for
        /// dan.
        /// </summary>
        public void DefinirUsuarios(IEnumerable<string> userNames)
        {
            // Blank names are dropped and the rest trimmed; names that differ only by case
            // collapse to one.
            var novosUsuarios = new HashSet<string>((userNames ?? Enumerable.Empty<string>())
                .Where(c => !string.IsNullOrWhiteSpace(c))
                .Select(c => c.Trim()), StringComparer.OrdinalIgnoreCase);

            var linhas = new List<PermissaoVisualizacaoUsuario>();

            foreach (var linha in Usuarios)
            {
                // Taking the match out of the set stops it from also being added as a new row
                // below; a row earlier marked Delete is revived.
                if (novosUsuarios.Remove(linha.UserName ?? string.Empty))
                {
                    if (linha.StateRecord == eState.Delete)
                        linha.StateRecord = eState.Unchanged;

                    linhas.Add(linha);
                    continue;
                }

                // An unwanted row that is already stored stays in the list, marked Delete so it
                // can be removed on save; an unsaved New row is simply dropped.
                if (linha.StateRecord != eState.New)
                {
                    linha.StateRecord = eState.Delete;
                    linhas.Add(linha);
                }
            }

            // Names still left in the set have no row yet.
            foreach (var novoUsuario in novosUsuarios)
            {
                var linha = DBInvOne.CreateObject<PermissaoVisualizacaoUsuario>();
                linha.PermissaoID = ID;
                linha.UserName = novoUsuario;
                linha.StateRecord = eState.New;
                linhas.Add(linha);
            }

            Usuarios = linhas;
        }

        /// <summary>
        /// Returns the names as shown on screen: rows pending deletion and blank names are skipped,
        /// and the rest are trimmed, de-duplicated and sorted, ignoring case.
        /// </summary>
        public List<string> ObterUsuariosVinculados()
        {
            return Usuarios
                .Where(c => c.StateRecord != eState.Delete && !string.IsNullOrWhiteSpace(c.UserName))
                .Select(c => c.UserName.Trim())
                .Distinct(StringComparer.OrdinalIgnoreCase)
                .OrderBy(c => c, StringComparer.OrdinalIgnoreCase)
                .ToList();
        }

        /// <summary>
        /// Throws instead of returning false, so a blank CardCode aborts the add or update; the
        /// method never returns false.
        /// </summary>
        public bool Validar()
        {
            if (string.IsNullOrWhiteSpace(CardCode))
                throw new InvalidOperationException("Informe o fornecedor.");

            return true;
        }

        public List<PermissaoVisualizacaoFornecedor> ObterTodas()
        {
            return FillCollection<PermissaoVisualizacaoFornecedor>(new TableQuery(this));
        }

        /// <summary>
        /// Returns the first row for that supplier, or null when there is none; cardCode is passed
        /// to the query untrimmed.
        /// </summary>
        public PermissaoVisualizacaoFornecedor ObterPorFornecedor(string cardCode)
        {
            var query = new TableQuery(this);
            query.Where.Add(new QueryParam(m_CardCode, cardCode));
            return FillCollection<PermissaoVisualizacaoFornecedor>(query).FirstOrDefault();

        }

        public struct Definition
        {
            public static readonly string TableName = "PermissaoVisualizacaoFornecedor";
        }

        public struct FieldsName
        {
            public static readonly string ID = "ID";
            public static readonly string CardCode = "CardCode";
            public static readonly string CardName = "CardName";
        }

        public struct FieldsDescription
        {
            public static readonly string ID = "Código";
            public static readonly string CardCode = "Fornecedor";
            public static readonly string CardName = "Nome do Fornecedor";
        }

        /// <summary>
        /// Key and caption of the screen column that lists the linked users.
        /// </summary>
        public struct ColunasDaTela
        {
            public static readonly string Usuarios = "Usuarios";
            public static readonly string UsuariosDescricao = "Usuários";
        }
    }
}
