/*
 * Maps numeric document object type codes to the name of their line table, for example 13 to INV1
 * and 22 to POR1.
 */
using Nampula.DI;
using System.Collections.Generic;

namespace InvoiceOne.DI.Importers
{
    public class TabelaLinhasPorObjType
    {
        public TabelaLinhasPorObjType()
        {
        }

        /// <summary>
        /// Static and not readonly, so all callers share this one dictionary; reading a code it
        /// lacks through the indexer throws KeyNotFoundException.
        /// </summary>
        public static Dictionary<int, string> TabelaLinhaPorObjType = new Dictionary<int, string>
        {
            { 13, "INV1" },
            { 14, "RIN1" },

            { 15, "DLN1" },
            { 16, "RDN1" },

            { 17, "RDR1" },
            { 18, "PCH1" },
            { 19, "RPC1" },

            { 20, "PDN1" },

            { 21, "RPD1" },
            { 22, "POR1" },

            { 203,"DPI1" },
            { 204,"DPO1" },

            { 540000006, "PQT1"},
            { 1470000113, "PRQ1"}
        };
    }
}
