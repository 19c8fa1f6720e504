/*
 * Conversion and formatting helpers for values read from the database, fiscal XML or the screen,
 * and for text written to NF-e XML. Both To<T> forms go through Converter, which maps null, DBNull
 * and blank text to "no value" and otherwise picks a rule by target type. Enums are read by name
 * or number, bools from SAP-style flags, and decimal, double and float with a comma or dot
 * separator. Dates are read in pt-BR first, and everything else goes through ChangeType. The XML
 * writers round half away from zero and use invariant culture, so they write a dot.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace TaxOne.Tipos
{
    public static class ConvertExtentions
    {
        /// <summary>
        /// Comma decimal separator and day-first dates; used both to read and to write dates in
        /// Converter.
        /// </summary>
        private static readonly CultureInfo CulturaBrasileira = new CultureInfo("pt-BR");

        // Converte um valor do banco, do XML ou da tela: null, DBNull e texto em branco dão default(T).
        public static T To<T>(this object value)
        {
            // e.g. "  ".To<int>() gives 0 and "".To<int?>() gives null; text that fails to parse
            // still throws.
            var convertido = Converter(value, typeof(T));
            return convertido == null ? default(T) : (T)convertido;
        }

        // Forma estática simples, para quem importa a classe com "using static" (To<int>(row[0])).
        public static T To<T>(object value, T valorPadrao = default(T))
        {
            // e.g. To<int>(DBNull.Value, -1) gives -1.
            var convertido = Converter(value, typeof(T));
            return convertido == null ? valorPadrao : (T)convertido;
        }

        // Texto de um inteiro que pode faltar, na cultura dada: vazio quando não há valor.
        public static string ToString(this int? value, IFormatProvider provider)
        {
            return value.HasValue ? value.Value.ToString(provider) : string.Empty;
        }

        private static object Converter(object value, Type tipo)
        {
            if (value == null || value is DBNull)
            {
                return null;
            }

            // A string target returns the text untrimmed, even when it is blank.
            if (tipo.IsInstanceOfType(value))
            {
                return value;
            }

            var tipoBase = Nullable.GetUnderlyingType(tipo) ?? tipo;
            var texto = value as string;
            // Enums become their underlying number ("3", not the member name); other values use
            // invariant culture, so 1.5m gives "1.5".
            if (tipoBase == typeof(string))
            {
                // a data vira texto em dd/MM/yyyy, como o To<DateTime> a lê de volta
                return Convert.ToString(value is Enum ? (object)Convert.ToInt64(value) : value, value is DateTime ? CulturaBrasileira : CultureInfo.InvariantCulture);
            }

            if (texto != null)
            {
                // Trimming comes before the blank check, so "  " counts as no value for every
                // non-string target.
                texto = texto.Trim();
                if (texto.Length == 0)
                {
                    return null;
                }
            }

            if (tipoBase.IsEnum)
            {
                // Non-integer text is taken as a case-insensitive member name (Enum.Parse throws
                // if it is unknown); numbers and numeric text map by value through Enum.ToObject,
                // which accepts values that have no named member.
                if (texto != null && !long.TryParse(texto, out _))
                {
                    return Enum.Parse(tipoBase, texto, true);
                }

                return Enum.ToObject(tipoBase, Convert.ToInt64(texto ?? value, CultureInfo.InvariantCulture));
            }

            if (tipoBase == typeof(bool) && texto != null)
            {
                // Matched upper-cased, so SAP's "tYES"/"tNO" work; any other text falls through to
                // ChangeType, which accepts only "True"/"False" and throws on the rest.
                switch (texto.ToUpperInvariant())
                {
                    case "Y":
                    case "S":
                    case "1":
                    case "TRUE":
                    case "TYES":
                        return true;
                    case "N":
                    case "0":
                    case "FALSE":
                    case "TNO":
                        return false;
                }
            }

            if (texto != null && (tipoBase == typeof(decimal) || tipoBase == typeof(double) || tipoBase == typeof(float)))
            {
                // A comma without a dot means pt-BR, e.g. "1,5" gives 1.5; otherwise invariant is
                // used, so "1,234.5" gives 1234.5.
                var cultura = texto.Contains(",") && !texto.Contains(".") ? CulturaBrasileira : CultureInfo.InvariantCulture;
                // All three types are parsed as decimal first and then changed; NumberStyles.Any
                // also allows thousands separators and exponents.
                return Convert.ChangeType(decimal.Parse(texto, NumberStyles.Any, cultura), tipoBase, CultureInfo.InvariantCulture);
            }

            if (texto != null && tipoBase == typeof(DateTime))
            {
                DateTime data;
                // The day-first pt-BR reading is tried first; only text it rejects goes to
                // invariant culture, which throws on failure.
                if (DateTime.TryParse(texto, CulturaBrasileira, DateTimeStyles.None, out data))
                {
                    return data;
                }

                return DateTime.Parse(texto, CultureInfo.InvariantCulture);
            }

            if (value is Enum)
            {
                value = Convert.ToInt64(value);
            }

            // Dotted text for an integer target goes through decimal, so "10.00" gives 10 instead
            // of a FormatException; "2.7" is then rounded by ChangeType to 3.
            if (texto != null && tipoBase != typeof(bool) && texto.Contains(".") && IsInteiro(tipoBase))
            {
                value = decimal.Parse(texto, NumberStyles.Any, CultureInfo.InvariantCulture);
            }

            return Convert.ChangeType(value, tipoBase, CultureInfo.InvariantCulture);
        }

        private static bool IsInteiro(Type tipo)
        {
            return tipo == typeof(int) || tipo == typeof(long) || tipo == typeof(short) || tipo == typeof(byte);
        }

        public static bool IsZeroOrNull<T>(this T value) where T : struct
        {
            return value.Equals(default(T));
        }

        public static bool IsZeroOrNull<T>(this T? value) where T : struct
        {
            return value == null || value.Value.Equals(default(T));
        }

        public static bool IsZeroOrNull(this string value)
        {
            decimal numero;
            // Blank text or text that parses as zero ("0.00", "-0") counts; unparseable text such
            // as "abc" is not zero.
            return string.IsNullOrWhiteSpace(value)
                || (decimal.TryParse(value, NumberStyles.Any, CultureInfo.InvariantCulture, out numero) && numero == 0m);
        }

        public static bool IsDefault<T>(this T value) where T : struct
        {
            return value.Equals(default(T));
        }

        public static decimal ToDecimal(this int value)
        {
            return value;
        }

        // Um código (cUF, tpAmb...) como escrito no XML fiscal e nas tabelas de URL.
        public static string ParseToString(this short value)
        {
            return value.ToString(CultureInfo.InvariantCulture);
        }

        // O número do lote como o enviNFe o leva no idLote.
        public static string ParseLoteDaNfe(this ulong value)
        {
            return value.ToString(CultureInfo.InvariantCulture);
        }

        // Decimal como escrito no XML fiscal: separador ponto, número fixo de casas.
        public static string ParseToString(this decimal value, int casasDecimais = 2)
        {
            // Rounds half away from zero before formatting, e.g. 2.345m gives "2.35" and -2.345m
            // gives "-2.35".
            return Math.Round(value, casasDecimais, MidpointRounding.AwayFromZero).ToString("F" + casasDecimais, CultureInfo.InvariantCulture);
        }

        public static string ParseToString(this int value, int casasDecimais = 0)
        {
            // e.g. 5 with casasDecimais 2 gives "5.00".
            return ((decimal)value).ParseToString(casasDecimais);
        }

        public static string ParseDecimalToStringF2(this decimal value)
        {
            return value.ParseToString(2);
        }

        public static string ParseDecimalToStringF2(this decimal? value)
        {
            return value?.ParseToString(2);
        }

        public static decimal FormatPorcentagem(this decimal value, int casasDecimais)
        {
            return Math.Round(value, casasDecimais, MidpointRounding.AwayFromZero);
        }

        public static decimal FormatDecimalHelp(this decimal value, int casasDecimais)
        {
            // Uses Math.Round's default banker's rounding, unlike FormatPorcentagem: 2.345m to 2
            // places gives 2.34.
            return Math.Round(value, casasDecimais);
        }

        // Um número digitado na cultura dada (a da máscara do campo) ou na cultura atual, escrito com as casas decimais dadas naquela cultura.
        public static string FormatarCasasDecimais(this string value, int casasDecimais, string cultura)
        {
            decimal numero;
            // Falls back to the current culture, which throws if that parse also fails; the output
            // is always written in the given culture.
            if (!decimal.TryParse(value, NumberStyles.Number, CultureInfo.GetCultureInfo(cultura), out numero))
                numero = decimal.Parse(value, NumberStyles.Number, CultureInfo.CurrentCulture);
            return numero.ToString("F" + casasDecimais, CultureInfo.GetCultureInfo(cultura));
        }

        public static decimal ParseDecimalXml(this string value)
        {
            // Blank gives 0 instead of throwing; any other text must use a dot as the decimal
            // separator.
            if (string.IsNullOrWhiteSpace(value))
            {
                return 0m;
            }

            return decimal.Parse(value.Trim(), NumberStyles.Any, CultureInfo.InvariantCulture);
        }

        // O SAP guarda horas como números HHMM (1430 = 14:30).
        public static string ToHourString(this short value)
        {
            // Hours are value / 100 and minutes value % 100, e.g. 905 gives "09:05:00".
            return string.Format("{0:00}:{1:00}:00", value / 100, value % 100);
        }

        // Texto livre para a NF-e: sem acentos, quebras de linha ou espaços repetidos, só os caracteres que o leiaute aceita.
        public static string NormalizarTextoNFe(this string value)
        {
            if (value == null)
            {
                return null;
            }

            var texto = value.NoAccents().Replace("\r\n", " ").Replace('\n', ' ').Replace('\r', ' ').Replace('\t', ' ');
            // Keeps only printable ASCII (32 to 126); NoAccents runs before this filter.
            texto = new string(texto.Where(c => c >= ' ' && c < 127).ToArray());
            // Collapses the spaces left by replaced breaks, e.g. "a\r\n\tb" becomes "a  b" and
            // then "a b".
            return Regex.Replace(texto, " {2,}", " ").Trim();
        }

        // Como NormalizarTextoNFe; com manterQuebraDeLinha as quebras de linha são mantidas como ';' (separador do leiaute).
        public static string NormalizarTextoNfeAux(this string value, bool manterQuebraDeLinha)
        {
            if (value == null || !manterQuebraDeLinha)
            {
                // A null value with manterQuebraDeLinha true also lands here and gives null.
                return value.NormalizarTextoNFe();
            }

            // Each line is normalised on its own and empty lines are dropped, e.g. "a\r\n\r\nb"
            // gives "a; b".
            var linhas = value.Replace("\r\n", "\n").Replace('\r', '\n').Split('\n')
                .Select(l => l.NormalizarTextoNFe())
                .Where(l => l.Length > 0);
            return string.Join("; ", linhas);
        }

        public static string NormalizarTextoParaComparacao(this string value)
        {
            if (value == null)
            {
                return string.Empty;
            }

            // Null becomes empty, so two nulls compare equal; every run of whitespace, tabs and
            // breaks included, becomes one space.
            return Regex.Replace(value.NoAccents().ToUpperInvariant(), @"\s+", " ").Trim();
        }
    }
}
