/*
 * A public static lookup from state code text to its two-letter abbreviation, with 27 entries.
 */
using System.Collections.Generic;

namespace TaxOne.Tipos
{
    // Código IBGE de cada estado (UF) e a sua sigla.
    public static class CodigoDoEstado
    {
        /// <summary>
        /// Keys are two-digit strings, so "35" gives "SP" but "035" is not found; the indexer
        /// throws KeyNotFoundException for an absent key, while TryGetValue does not.
        /// </summary>
        public static readonly Dictionary<string, string> codigosESiglas = new Dictionary<string, string>
        {
            { "11", "RO" }, { "12", "AC" }, { "13", "AM" }, { "14", "RR" }, { "15", "PA" }, { "16", "AP" }, { "17", "TO" },
            { "21", "MA" }, { "22", "PI" }, { "23", "CE" }, { "24", "RN" }, { "25", "PB" }, { "26", "PE" }, { "27", "AL" },
            { "28", "SE" }, { "29", "BA" }, { "31", "MG" }, { "32", "ES" }, { "33", "RJ" }, { "35", "SP" }, { "41", "PR" },
            { "42", "SC" }, { "43", "RS" }, { "50", "MS" }, { "51", "MT" }, { "52", "GO" }, { "53", "DF" }
        };
    }
}
