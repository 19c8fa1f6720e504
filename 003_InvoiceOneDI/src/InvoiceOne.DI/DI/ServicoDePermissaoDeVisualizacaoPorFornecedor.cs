/*
 * Decides which users may see documents from restricted suppliers.
 * ObterUsuariosPorFornecedorRestrito reads all supplier rules and all user rows once and builds a
 * case-insensitive map from trimmed CardCode to allowed user names. UsuarioPodeVisualizar then
 * checks one document against that map without touching the database, and documents whose model is
 * not ModeloNfse are never restricted.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Nampula.DI;

namespace InvoiceOne.DI.Importers.DFe.PermissaoDeVisualizacao
{
    public class ServicoDePermissaoDeVisualizacaoPorFornecedor
    {
        public const string ModeloNfse = "99";

        public Dictionary<string, HashSet<string>> ObterUsuariosPorFornecedorRestrito()
        {
            var usuariosPorFornecedor = new Dictionary<string, HashSet<string>>(StringComparer.OrdinalIgnoreCase);
            var permissoes = DBInvOne.CreateObject<PermissaoVisualizacaoFornecedor>().ObterTodas();

            if (!permissoes.Any())
                return usuariosPorFornecedor;

            // Grouped once by PermissaoID, so each rule's users are found by key and not by a
            // query per rule.
            var usuariosDaPermissao = DBInvOne.CreateObject<PermissaoVisualizacaoUsuario>().GetAll()
                .GroupBy(c => c.PermissaoID)
                .ToDictionary(c => c.Key, c => c.ToList());

            foreach (var permissao in permissoes)
            {
                if (string.IsNullOrWhiteSpace(permissao.CardCode))
                    continue;

                var cardCode = permissao.CardCode.Trim();

                // A supplier with a rule but no users still gets an empty set, which makes
                // UsuarioPodeVisualizar deny every user. Two rules whose trimmed codes match merge
                // their users.
                if (!usuariosPorFornecedor.ContainsKey(cardCode))
                    usuariosPorFornecedor.Add(cardCode, new HashSet<string>(StringComparer.OrdinalIgnoreCase));

                if (!usuariosDaPermissao.TryGetValue(permissao.ID, out var linhasUsuarios))
                    continue;

                foreach (var linhaUsuario in linhasUsuarios.Where(c => !string.IsNullOrWhiteSpace(c.UserName)))
                {
                    usuariosPorFornecedor[cardCode].Add(linhaUsuario.UserName.Trim());
                }
            }

            return usuariosPorFornecedor;
        }

        /// <summary>
        /// Example: with the map {"F1": {"ana"}}, modelo " 99 ", cardCode "f1 " and userName "ANA"
        /// give true, while userName "bob" gives false. Modelo "55" or cardCode "F2" gives true,
        /// since only listed suppliers are restricted.
        /// </summary>
        public static bool UsuarioPodeVisualizar(
            string modelo,
            string cardCode,
            string userName,
            Dictionary<string, HashSet<string>> usuariosPorFornecedorRestrito)
        {
            if (usuariosPorFornecedorRestrito == null || !usuariosPorFornecedorRestrito.Any())
                return true;

            if (EhNfse(modelo) == false)
                return true;

            if (string.IsNullOrWhiteSpace(cardCode))
                return true;

            if (!usuariosPorFornecedorRestrito.TryGetValue(cardCode.Trim(), out var usuarios))
                return true;

            // Once the supplier is restricted, a missing user name is denied.
            if (string.IsNullOrWhiteSpace(userName))
                return false;

            return usuarios.Contains(userName.Trim());
        }

        /// <summary>
        /// Trims before comparing, so " 99 " counts; null or blank gives false.
        /// </summary>
        public static bool EhNfse(string modelo)
        {
            return !string.IsNullOrWhiteSpace(modelo) && modelo.Trim() == ModeloNfse;
        }
    }
}
