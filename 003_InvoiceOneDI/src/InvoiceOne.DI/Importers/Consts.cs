/*
 * Shared constants for the importers: TX_ field names, document model codes, draft object and
 * line-table names, a batch size limit and a small image.
 */
using System.Collections.Generic;
using System.Drawing;
using TaxOne.Tipos;

namespace InvoiceOne.DI.Importers
{
    public static class Consts
    {
        /// <summary>
        /// These hold the same values as CamposCombustivel below. The const form can be used where
        /// a compile-time constant is required, such as switch cases or attribute arguments.
        /// </summary>
        public const string percentualGlp = "TX_pGLP";
        public const string percentualGnn = "TX_pGNn";
        public const string percentualGni = "TX_pGNi";
        public const string valorPart = "TX_vPart";
        public const string ufCons = "TX_UFCons";

        public struct CamposCombustivel
        {
            public static readonly string PercentualGlp = "TX_pGLP";
            public static readonly string PercentualGnn = "TX_pGNn";
            public static readonly string PercentualGni = "TX_pGNi";
            public static readonly string ValorPart = "TX_vPart";
            public static readonly string UfCons = "TX_UFCons";
        }

        /// <summary>
        /// Built from the CamposCombustivel fields in declaration order, so it holds all five
        /// names; every caller shares this one list instance.
        /// </summary>
        public static List<string> ListaCamposCombustivel = new List<string>()
        {
            CamposCombustivel.PercentualGlp,
            CamposCombustivel.PercentualGnn,
            CamposCombustivel.PercentualGni,
            CamposCombustivel.ValorPart,
            CamposCombustivel.UfCons
        };


        public const string BacenBrasil = "1058";

        public const string MODELO_NFSE = "99";

        public const int EmTodasTransacoes = 1;

        public const string CodEANTrib = "U_TX_CodEANTrib";

        public const string MODELO_NFCOM = "62";

        public const string MODELO_NFE = "55";

        public const string MODELO_CTE = "57";

        public const int NENHUM = 0;

        public const int DESPESAS_DOCUMENTO_RODAPE = 99;

        public const int TamanhoMaximoLoteIn = 1000;

        public const string ObjTypeRascunho = "112";

        public const string TabelaLinhasRascunho = "DRF1";

        /// <summary>
        /// Decoded once, during type initialization of Consts, from the embedded Base64 text via
        /// StringExtentions.Base64ToImage; every reader gets the same Image instance.
        /// </summary>
        public static readonly Image imageChoose = StringExtentions.Base64ToImage("iVBORw0KGgoAAAANSUhEUgAAAA8AAAAPCAYAAAA71pVKAAAAAXNSR0IArs4c6QAAAARnQU1BAACxjwv8YQUAAAAJcEhZcwAADsMAAA7DAcdvqGQAAAAYdEVYdFNvZnR3YXJlAHBhaW50Lm5ldCA0LjAuNWWFMmUAAAC4SURBVDhPpZKxEcMgDEW9SsbIPFmHNVKmdMkKlJRpKSkpFR534gSBxi7+2aD/vkD2ISJ/cs7JrNmDhoUavf9IjEFKTpJSlBD8MmQAz/PdzDl/G1hKVX2yZp+6DRjABgFsRN0GdJjkFTALX4d54Y7a9fF8bUUdH364ButwbIetqg9/h+2RVx1V6tGj3+98+c63pq3w5e9sA0huITqD+mTNvgUHGFFA/MuYEcPRO1oQDbBKjVazR0SOHx99yDQxYsFkAAAAAElFTkSuQmCC");
    }
}
