/*
 * Holds the state codes as two-digit strings and the two environment values as integers. A key is
 * built by joining a UF constant, an underscore, and either Producao or Homologacao.
 */
namespace InvoiceOne.DI.Helpers
{
    // Códigos pelos quais as URLs de consulta da NFC-e são indexadas: "{cUF}_{tpAmb}" (código IBGE do estado, ambiente da SEFAZ).
    public static class Validate
    {
        /// <summary>
        /// Joined with a state code, this gives keys such as "35_1" for UF.SP in production and
        /// "35_2" with Homologacao.
        /// </summary>
        public const int Producao = 1;
        public const int Homologacao = 2;

        /// <summary>
        /// Kept as strings so they concatenate straight into the key text with no number
        /// formatting.
        /// </summary>
        public static class UF
        {
            public const string RO = "11";
            public const string AC = "12";
            public const string AM = "13";
            public const string RR = "14";
            public const string PA = "15";
            public const string AP = "16";
            public const string TO = "17";
            public const string MA = "21";
            public const string PI = "22";
            public const string CE = "23";
            public const string RN = "24";
            public const string PB = "25";
            public const string PE = "26";
            public const string AL = "27";
            public const string SE = "28";
            public const string BA = "29";
            public const string MG = "31";
            public const string ES = "32";
            public const string RJ = "33";
            public const string SP = "35";
            public const string PR = "41";
            public const string SC = "42";
            public const string RS = "43";
            public const string MS = "50";
            public const string MT = "51";
            public const string GO = "52";
            public const string DF = "53";
        }
    }
}
