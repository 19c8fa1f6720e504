/*
 * Immutable, because every value is set once in the constructor and exposed through get-only
 * properties.
 */
using System;
using Nampula.DI;

namespace InvoiceOne.DI.Atualizacao
{
    // Um produto cujas atualizações são publicadas por um manifesto (ProdutosDeAtualizacao os lista).
    public class ProdutoDeAtualizacao
    {
        public ProdutoDeAtualizacao(string nome, string descricao, string arquivoDeManifesto, string pasta, string modulo, Func<DataBaseAdapter> bancoDeDados, bool principal)
        {
            Nome = nome;
            Descricao = descricao;
            ArquivoDeManifesto = arquivoDeManifesto;
            Pasta = pasta;
            Modulo = modulo;
            BancoDeDados = bancoDeDados;
            Principal = principal;
        }

        public string Nome { get; }
        public string Descricao { get; }
        public string ArquivoDeManifesto { get; }
        public string Pasta { get; }
        public string Modulo { get; }
        /// <summary>
        /// This is a factory rather than an adapter, so the database is reached only when a caller
        /// invokes it, not when the product is built.
        /// </summary>
        public Func<DataBaseAdapter> BancoDeDados { get; }
        public bool Principal { get; }
    }
}
