using System.Collections.Generic;
using System.Linq;

namespace TaxOne.Tipos
{
    public static class ColecaoExtentions
    {
        public static bool IsEmpty<T>(this IEnumerable<T> colecao)
        {
            return colecao == null || !colecao.Any();
        }

        public static bool ListNulaOuVazia<T>(this IEnumerable<T> colecao)
        {
            return colecao == null || !colecao.Any();
        }
    }
}
