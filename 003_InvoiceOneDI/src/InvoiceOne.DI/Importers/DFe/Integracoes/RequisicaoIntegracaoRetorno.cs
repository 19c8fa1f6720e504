/*
 * Carries the result of one integration request: the raw response text, paging counters, an error
 * flag with its message, and a map from document key to page number.
 */
using System.Collections.Generic;

namespace InvoiceOne.DI.Importers.DFe.Integracoes
{
    public class RequisicaoIntegracaoRetorno
    {
        public int EntidadeId { get; set; }
        public string data { get; set; } // resultado da requisição
        /// <summary>
        /// Starts empty rather than null, so entries can be added right away without a null check.
        /// </summary>
        public Dictionary<string, int> PaginaDoDocumento { get; set; } = new Dictionary<string, int>();

        public int count { get; set; }

        public int limit { get; set; }

        public int page { get; set; }

        public int totalPages { get; set; }

        public bool Erro { get; set; }

        public string Mensagem { get; set; }

        public int PaginaInicial { get; set; }
    }
}
