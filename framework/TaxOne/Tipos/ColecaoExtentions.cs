/*
 * Small LINQ helpers: emptiness tests that accept null, and a Distinct that keeps one element per
 * key.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace TaxOne.Tipos
{
    public static class ColecaoExtentions
    {
        public static bool IsEmpty<T>(this IEnumerable<T> colecao)
        {
            // Any stops at the first element, so a lazy sequence is not fully enumerated;
            // ListNulaOuVazia does the same.
            return colecao == null || !colecao.Any();
        }

        public static bool ListNulaOuVazia<T>(this IEnumerable<T> colecao)
        {
            return colecao == null || !colecao.Any();
        }

        // o primeiro elemento de cada chave, em ordem
        public static IEnumerable<T> Distinct<T, TKey>(this IEnumerable<T> colecao, Func<T, TKey> chave)
        {
            return colecao.GroupBy(chave).Select(g => g.First());
        }
    }
}
