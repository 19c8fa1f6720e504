/*
 * Static string extension methods that clean text for fiscal XML, cut and slice text, format
 * Brazilian identifiers and money, read XML dates and pack text as gzip plus Base64. Each method
 * works only on its arguments and holds no state, and several just call another (RemoverAcentos
 * calls NoAccents, FormatValor calls FormatValorNFCom). The methods treat null in different ways:
 * some return null, some return an empty string and some return the original text, so check the
 * chosen method before using it on optional fields.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Security;
using System.Text;
using System.Text.RegularExpressions;

namespace TaxOne.Tipos
{
    public static class StringExtentions
    {
        /// <summary>
        /// True for null, for "" and for text made only of whitespace such as "  ".
        /// </summary>
        public static bool IsEmpty(this string value)
        {
            return string.IsNullOrWhiteSpace(value);
        }

        public static string Fmt(this string format, params object[] args)
        {
            // The text is the format, so a placeholder with no matching argument throws
            // FormatException.
            return string.Format(format, args);
        }

        public static string MaxLength(this string value, int maxLength)
        {
            // Null passes through as null, and "ABCDEF" with 4 gives "ABCD"; a negative maxLength
            // makes Substring throw.
            if (value == null || value.Length <= maxLength)
            {
                return value;
            }

            return value.Substring(0, maxLength);
        }

        // Os últimos maxLength caracteres.
        public static string MaxLengthRight(this string value, int maxLength)
        {
            // "0001234" with 4 gives "1234"; null and shorter texts come back unchanged.
            if (value == null || value.Length <= maxLength)
            {
                return value;
            }

            return value.Substring(value.Length - maxLength);
        }

        // Mantém letras, dígitos e espaços ("12.345.678/0001-90" -> "12345678000190").
        public static string NoSimbols(this string value)
        {
            if (value == null)
            {
                return null;
            }

            return new string(value.Where(c => char.IsLetterOrDigit(c) || char.IsWhiteSpace(c)).ToArray());
        }

        public static string NoSpaces(this string value)
        {
            if (value == null)
            {
                return null;
            }

            // Drops every whitespace character, including tabs and line breaks, not only spaces.
            return new string(value.Where(c => !char.IsWhiteSpace(c)).ToArray());
        }

        public static string RemoverTodosOsCaracteresEspacos(this string value)
        {
            return value.NoSpaces();
        }

        public static string NoAccents(this string value)
        {
            if (value == null)
            {
                return null;
            }

            // FormD splits a letter from its accent, so "ã" becomes "a" plus a combining tilde;
            // the marks are skipped and FormC recomposes the rest, so "ação" gives "acao".
            var decomposto = value.Normalize(NormalizationForm.FormD);
            var texto = new StringBuilder(decomposto.Length);
            foreach (var c in decomposto)
            {
                if (CharUnicodeInfo.GetUnicodeCategory(c) != UnicodeCategory.NonSpacingMark)
                {
                    texto.Append(c);
                }
            }

            return texto.ToString().Normalize(NormalizationForm.FormC);
        }

        public static string RemoverAcentos(this string value)
        {
            return value.NoAccents();
        }

        public static string SomenteNumeros(this string value)
        {
            if (value == null)
            {
                return null;
            }

            // Null stays null here, while RemoverLetrasDoCnpj gives an empty string.
            return new string(value.Where(char.IsDigit).ToArray());
        }

        public static string RemoverFormatacao(this string value)
        {
            if (value == null)
            {
                return null;
            }

            // Keeps letters and digits only, so unlike NoSimbols the spaces go too: "Av. Brasil,
            // 10" gives "AvBrasil10".
            return new string(value.Where(char.IsLetterOrDigit).ToArray());
        }

        // Mantém letras, dígitos, espaços e a pontuação usual de uma descrição.
        public static string RemoverCaracteresEspeciais(this string value)
        {
            if (value == null)
            {
                return null;
            }

            // "Café #1 (50%)!" gives "Café 1 (50%)", because # and ! are not in the allowed set.
            return Regex.Replace(value, @"[^\p{L}\p{N}\s\.,;:\-/\(\)%\$]", string.Empty);
        }

        // Troca cada um dos caracteres em caracteres.
        public static string RemoveCharacter(this string value, string caracteres, string substituto = "")
        {
            if (value == null || string.IsNullOrEmpty(caracteres))
            {
                return value;
            }

            var texto = new StringBuilder(value.Length);
            foreach (var c in value)
            {
                // With ".-", "12.345-6" gives "123456", and with substituto " " it gives "12 345
                // 6"; substituto may be longer than one character.
                if (caracteres.IndexOf(c) >= 0)
                {
                    texto.Append(substituto);
                }
                else
                {
                    texto.Append(c);
                }
            }

            return texto.ToString();
        }

        public static string SafeTrim(this string value)
        {
            return value?.Trim();
        }

        public static string SafeTrimStart(this string value, params char[] caracteres)
        {
            return value?.TrimStart(caracteres);
        }

        public static string SafeToUpper(this string value)
        {
            return value?.ToUpper();
        }

        public static string SafeReplace(this string value, string antigo, string novo)
        {
            return value?.Replace(antigo, novo);
        }

        public static string GetNullIfIsEmpty(this string value)
        {
            // Whitespace-only text also becomes null, which matches IsEmpty.
            return string.IsNullOrWhiteSpace(value) ? null : value;
        }

        public static string GetEmptyIfNull(this string value)
        {
            return value ?? string.Empty;
        }

        public static string ToStringEmpty(this string value)
        {
            return value ?? string.Empty;
        }

        public static string ConvertNullCharacterToEmpty(this string value)
        {
            // Removes only NUL characters; other control characters stay.
            return value?.Replace("\0", string.Empty);
        }

        public static string SemQuebraDeLinhaNoInicio(this string value)
        {
            // Removes only CR and LF at the start; leading spaces stay.
            return value?.TrimStart('\r', '\n');
        }

        public static string RemoverQuebraDeLinhas(this string value)
        {
            // Line breaks are removed with nothing put in their place, so "a\r\nb" gives "ab";
            // ObterTextoSemQuebraDeLinha puts a space there instead.
            return value?.Replace("\r", string.Empty).Replace("\n", string.Empty);
        }

        // Um valor (ex. uma senha) pronto para uma string de conexão do HANA: entre aspas, aspas internas dobradas, quando tem ; = " ou espaços nas pontas.
        public static string EscaparValorDaConexaoHana(this string value)
        {
            // ab;c comes back wrapped in double quotes, and a"b becomes "a""b" with the inner
            // quote doubled.
            if (string.IsNullOrEmpty(value) || (value.IndexOfAny(new[] { ';', '=', '"' }) < 0 && value.Trim() == value))
            {
                return value;
            }

            return "\"" + value.Replace("\"", "\"\"") + "\"";
        }

        // Os primeiros quantidade caracteres (todos quando o texto é menor).
        public static string SubStringInicioAte(this string value, int quantidade)
        {
            if (value == null)
            {
                // Null gives an empty string here, unlike MaxLength, which keeps null.
                return string.Empty;
            }

            return value.Length <= quantidade ? value : value.Substring(0, quantidade);
        }

        // O texto antes da primeira ocorrência de ate (todo ele quando ate não aparece).
        public static string SubStringInicioAte(this string value, string ate)
        {
            if (value == null)
            {
                return string.Empty;
            }

            // The search is ordinal and case-sensitive: "0001-ABC" with "-" gives "0001". A null
            // or empty ate gives the whole text.
            var posicao = string.IsNullOrEmpty(ate) ? -1 : value.IndexOf(ate, System.StringComparison.Ordinal);
            return posicao < 0 ? value : value.Substring(0, posicao);
        }

        // Da posição inicio até o fim (vazio quando o texto é menor).
        public static string SubStringAteFinal(this string value, int inicio)
        {
            // A negative inicio gets past this check and makes Substring throw.
            if (value == null || value.Length <= inicio)
            {
                return string.Empty;
            }

            return value.Substring(inicio);
        }

        public static string SubstringOrEmpty(this string value, int inicio, int tamanho)
        {
            if (value == null || value.Length <= inicio)
            {
                return string.Empty;
            }

            // The length is clamped to what is left: "ABCDEF" from 4 with length 10 gives "EF".
            return value.Substring(inicio, Math.Min(tamanho, value.Length - inicio));
        }

        // O texto antes do primeiro separador (todo ele quando não há).
        public static string BeforeOrEmpty(this string value, string separador)
        {
            if (value == null)
            {
                return string.Empty;
            }

            // A null separador makes IndexOf throw ArgumentNullException; it does not give an
            // empty string.
            var posicao = value.IndexOf(separador, StringComparison.Ordinal);
            return posicao < 0 ? value : value.Substring(0, posicao);
        }

        // O texto depois do primeiro separador (todo ele quando não há), ex. o CST de "0.60".
        public static string AfterOrEmpty(this string value, string separador)
        {
            if (value == null)
            {
                return string.Empty;
            }

            var posicao = value.IndexOf(separador, StringComparison.Ordinal);
            // "0.60" with "." finds the dot at 1 and returns from 2, giving "60"; when the
            // separador is missing the whole text comes back, not an empty string.
            return posicao < 0 ? value : value.Substring(posicao + separador.Length);
        }

        // Os dígitos de um CNPJ/CPF sem as letras e marcas em volta.
        public static string RemoverLetrasDoCnpj(this string value)
        {
            // Same digits as SomenteNumeros, except that null gives an empty string.
            return value == null ? string.Empty : new string(value.Where(char.IsDigit).ToArray());
        }

        // O texto que segue a posição, descartado o que vem antes dela (o número da NFS-e depois do ano); vazio quando é mais curto.
        public static string BeforeIndexOrEmpty(this string value, int posicao)
        {
            // When the length equals posicao the result is empty; "ABCD12345" with 4 gives
            // "12345".
            if (value == null || value.Length < posicao)
            {
                return string.Empty;
            }

            return value.Substring(posicao);
        }

        // Corta em maxLength, terminando com "..." quando o texto é maior.
        public static string FormatarTextoOuReticencias(this string value, int maxLength)
        {
            if (value == null || value.Length <= maxLength)
            {
                return value ?? string.Empty;
            }

            // "Descrição longa" with 10 keeps 7 characters plus "...", 10 in all; a maxLength
            // below 3 gives just "...".
            return value.Substring(0, Math.Max(0, maxLength - 3)) + "...";
        }

        // Observações enviadas no XML: uma linha, caracteres especiais do XML escapados (a não ser que desligado), cortada em maxLength.
        public static string CommentsAndMaxLength(this string value, int maxLength, bool naoRealizarEscape = false)
        {
            if (value == null)
            {
                return null;
            }

            // CRLF is replaced first so that it becomes one space, then lone LF and CR; runs of
            // spaces collapse to one and the ends are trimmed.
            var texto = Regex.Replace(value.Replace("\r\n", " ").Replace('\n', ' ').Replace('\r', ' '), " {2,}", " ").Trim();
            if (!naoRealizarEscape)
            {
                texto = SecurityElement.Escape(texto);
            }

            // The cut is made on the escaped text, so "&" counts as the five characters of its
            // entity.
            return texto.MaxLength(maxLength);
        }

        public static string FormataCpfCnpj(this string value)
        {
            // The digits are turned into a number and formatted; the 0 placeholders put leading
            // zeros back, so "01234567000189" gives "01.234.567/0001-89". Any other count of
            // digits returns the original text, null included.
            var numeros = value.SomenteNumeros() ?? string.Empty;
            if (numeros.Length == 11)
            {
                return Convert.ToUInt64(numeros).ToString(@"000\.000\.000\-00");
            }

            if (numeros.Length == 14)
            {
                return Convert.ToUInt64(numeros).ToString(@"00\.000\.000\/0000\-00");
            }

            return value;
        }

        public static string FormatarCep(this string value)
        {
            var numeros = value.SomenteNumeros() ?? string.Empty;
            // "01310100" gives "01310-100"; any other count of digits returns the original text.
            return numeros.Length == 8 ? numeros.Substring(0, 5) + "-" + numeros.Substring(5) : value;
        }

        // Código NBS: 9 dígitos como 1.0101.11.00.
        public static string FormatarCodigoNbs(this string value)
        {
            // "101011100" gives "1.0101.11.00".
            return value.FormatNumberRex(@"^(\d{1})(\d{4})(\d{2})(\d{2})$", "$1.$2.$3.$4");
        }

        // Código de tributação nacional da NFS-e: 6 dígitos como 01.01.01.
        public static string FormatarCodigoTributacaoNacional(this string value)
        {
            return value.FormatNumberRex(@"^(\d{2})(\d{2})(\d{2})$", "$1.$2.$3");
        }

        // Aplica a máscara (expressão regular e substituição) aos dígitos do texto.
        public static string FormatNumberRex(this string value, string padrao, string substituicao)
        {
            if (string.IsNullOrEmpty(value))
            {
                return value;
            }

            // Only the digits are matched, so formatted input is formatted again from its digits;
            // digits that don't fit the pattern come back bare, not as the original text.
            return Regex.Replace(value.SomenteNumeros(), padrao, substituicao);
        }

        // Separa um número de telefone em DDD (2 dígitos) e número, sem o código do país 55.
        public static (string ddd, string phone) DddPhonePartner(this string value)
        {
            var numeros = value.SomenteNumeros() ?? string.Empty;
            // The country code is dropped only when there are more than 11 digits: "+55 (11)
            // 98888-7777" gives 5511988887777 and then 11988887777.
            if (numeros.Length > 11 && numeros.StartsWith("55"))
            {
                numeros = numeros.Substring(2);
            }

            // Leading zeros of a long-distance prefix are dropped: 01133334444 becomes 1133334444.
            numeros = numeros.TrimStart('0');
            // Fewer than 10 digits means there is no DDD, so the number comes back with an empty
            // DDD; otherwise 11988887777 splits into 11 and 988887777.
            if (numeros.Length < 10)
            {
                return (string.Empty, numeros);
            }

            return (numeros.Substring(0, 2), numeros.Substring(2));
        }

        // Valores da NFCom para a sua impressão: pt-BR com duas casas.
        public static string FormatValorNFCom(this string value)
        {
            if (string.IsNullOrWhiteSpace(value))
            {
                return string.Empty;
            }

            decimal numero;
            // The invariant culture reads "." as the decimal point; text that can't be read comes
            // back unchanged.
            if (!decimal.TryParse(value, NumberStyles.Any, CultureInfo.InvariantCulture, out numero))
            {
                return value;
            }

            return numero.ToString("N2", new CultureInfo("pt-BR"));
        }

        public static bool CfopEhInterno(this string cfop)
        {
            var numeros = cfop.SomenteNumeros();
            // Looks at the first digit after the non-digits are removed: "5.102" gives true,
            // "6.102" gives false, and null or text with no digits gives false.
            return !string.IsNullOrEmpty(numeros) && (numeros[0] == '1' || numeros[0] == '5');
        }

        public static bool CfopEhExportacao(this string cfop)
        {
            var numeros = cfop.SomenteNumeros();
            return !string.IsNullOrEmpty(numeros) && numeros[0] == '7';
        }

        public static byte[] ZipStr(this string value)
        {
            if (value == null)
            {
                return null;
            }

            var bytes = Encoding.UTF8.GetBytes(value);
            using (var saida = new MemoryStream())
            {
                // The inner using closes the GZipStream before ToArray so the gzip trailer is
                // written; ToArray still works on the closed MemoryStream.
                using (var gzip = new GZipStream(saida, CompressionMode.Compress))
                {
                    gzip.Write(bytes, 0, bytes.Length);
                }

                return saida.ToArray();
            }
        }

        public static string UnZipStr(this byte[] value)
        {
            if (value == null)
            {
                return null;
            }

            using (var entrada = new MemoryStream(value))
            using (var gzip = new GZipStream(entrada, CompressionMode.Decompress))
            using (var leitor = new StreamReader(gzip, Encoding.UTF8))
            {
                // Reads as UTF-8 to match ZipStr, so ZipStr followed by UnZipStr gives back the
                // original text.
                return leitor.ReadToEnd();
            }
        }

        // Os arquivos da distribuição da NFS-e nacional vêm como Base64 do GZip do XML.
        public static string Desencriptar(this string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return value;
            }

            // Text that is not valid Base64 throws FormatException; null and empty pass through.
            return Convert.FromBase64String(value).UnZipStr();
        }

        // O caminho inverso: o que é enviado à NFS-e nacional (pedidoRegistroEventoXmlGZipB64, ...).
        public static string Encriptar(this string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return value;
            }

            // The reverse of Desencriptar: UTF-8, then gzip, then Base64.
            return Convert.ToBase64String(value.ZipStr());
        }

        public static DateTime ParseToDateTimeW3c(this string value, DateTime valorPadrao)
        {
            DateTimeOffset data;
            if (DateTimeOffset.TryParse(value, CultureInfo.InvariantCulture, DateTimeStyles.None, out data))
            {
                // DateTime keeps the clock time as written and drops the offset: 10:15:00-03:00
                // gives 10:15 with Kind Unspecified. Null or unreadable text gives valorPadrao.
                return data.DateTime;
            }

            return valorPadrao;
        }

        // Data e hora do XML como escritas, sem o fuso ("2024-05-02T10:15:00-03:00" -> 10:15).
        public static DateTime? ParseToDateTimeIgnoreUtc(this string value)
        {
            if (string.IsNullOrWhiteSpace(value))
            {
                return null;
            }

            var texto = value.Trim();
            DateTime data;
            // The first 19 characters hold the date and the time to the second, so any fraction or
            // offset after them is ignored.
            if (texto.Length >= 19 && DateTime.TryParseExact(texto.Substring(0, 19), "yyyy-MM-ddTHH:mm:ss", CultureInfo.InvariantCulture, DateTimeStyles.None, out data))
            {
                return data;
            }

            // Fallback for texts that don't fit the exact form, such as a date alone; an offset,
            // if there is one, is converted to local time here.
            if (DateTime.TryParse(texto, CultureInfo.InvariantCulture, DateTimeStyles.None, out data))
            {
                return data;
            }

            return null;
        }

        // Dinheiro e quantidades das impressões: pt-BR com duas casas ("1234.5" -> "1.234,50").
        public static string FormatValor(this string value)
        {
            return value.FormatValorNFCom();
        }

        public static string SafeToLower(this string value)
        {
            return value?.ToLower();
        }

        public static string ComZerosAEsquerda(this string value, int tamanho)
        {
            // PadLeft never cuts: "123" with 5 gives "00123", "123456" stays as it is, and null
            // gives "00000".
            return (value ?? string.Empty).PadLeft(tamanho, '0');
        }

        public static bool InicieCom(this string value, params string[] inicios)
        {
            // The comparison is ordinal and case-sensitive; an empty list gives false.
            return value != null && inicios.Any(i => value.StartsWith(i, StringComparison.Ordinal));
        }

        public static string ObterTextoSemQuebraDeLinha(this string value)
        {
            if (value == null)
            {
                return null;
            }

            // Flattens like CommentsAndMaxLength but does not escape or cut: "a\r\n\r\nb" gives "a
            // b".
            return Regex.Replace(value.Replace("\r\n", " ").Replace('\n', ' ').Replace('\r', ' '), " {2,}", " ").Trim();
        }

        // Texto para um campo do XML fiscal: sem caracteres de controle e sem os caracteres especiais do XML
        // (& < > " '); com manterEspacos = false também sem espaços (códigos como o código de barras).
        public static string ToParserSimbol(this string value, bool manterEspacos = true)
        {
            if (value == null)
            {
                return null;
            }

            // Characters below the space (tab, CR, LF, NUL) are dropped, along with & < > " ':
            // "A&B\tC" gives "ABC".
            var texto = new string(value.Where(c => c >= ' ' && "&<>\"'".IndexOf(c) < 0).ToArray());
            return manterEspacos ? texto : texto.NoSpaces();
        }

        // Data e hora do XML (com o seu fuso) no horário de Brasília (UTC-3); valorPadrao quando não pode ser lida.
        public static DateTime ConverterDataXmlParaHorarioDeBrasilia(this string value, DateTime valorPadrao)
        {
            DateTimeOffset data;
            if (string.IsNullOrWhiteSpace(value) || !DateTimeOffset.TryParse(value.Trim(), CultureInfo.InvariantCulture, DateTimeStyles.None, out data))
            {
                return valorPadrao;
            }

            // Uses a fixed -3 hours with no daylight saving rule: 13:15:00Z gives 10:15.
            return data.ToOffset(TimeSpan.FromHours(-3)).DateTime;
        }

        public static Image Base64ToImage(string base64)
        {
            using (var stream = new MemoryStream(Convert.FromBase64String(base64)))
            {
                // Image.FromStream needs its stream for as long as the image lives, so the copy
                // into a new Bitmap lets the result outlive the disposed MemoryStream.
                return new Bitmap(Image.FromStream(stream));
            }
        }
    }
}
