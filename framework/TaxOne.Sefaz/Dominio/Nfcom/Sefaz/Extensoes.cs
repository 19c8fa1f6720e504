using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using TaxOne.Tipos;

namespace TaxOne.Dominio.Nfcom.Sefaz
{
    // Valores dos tipos decimais do leiaute da NFCom, como escritos no XML (separador ponto).
    public static class ExtensoesParaDecimais
    {
        // TDec_1204Opc: até 12 dígitos inteiros e até 4 casas decimais.
        public static string ParseTo_TDec_1204Opc(decimal? value)
        {
            if (value == null)
            {
                return null;
            }

            return Math.Round(value.Value, 4, MidpointRounding.AwayFromZero).ToString("0.####", CultureInfo.InvariantCulture);
        }
    }

    // Textos do XML da NFCom como a sua impressão os mostra.
    public static class ExtensoesParaImpressao
    {
        private static readonly CultureInfo CulturaBrasileira = new CultureInfo("pt-BR");

        // Máscaras da inscrição estadual (IE) por estado e número de dígitos; '#' é um dígito.
        private static readonly Dictionary<string, string> MascarasDeIe = new Dictionary<string, string>
        {
            { "AC13", "##.###.###/###-##" }, { "AM9", "##.###.###-#" }, { "BA8", "######-##" }, { "BA9", "#######-##" },
            { "CE9", "########-#" }, { "DF13", "###########-##" }, { "ES9", "###.###.##-#" }, { "GO9", "##.###.###-#" },
            { "MG13", "###.###.###/####" }, { "MS9", "##.###.###-#" }, { "MT11", "##########-#" }, { "PA9", "##-######-#" },
            { "PB9", "########-#" }, { "PE9", "#######-##" }, { "PR10", "########-##" }, { "RJ8", "##.###.##-#" },
            { "RN9", "##.###.###-#" }, { "RN10", "##.#.###.###-#" }, { "RO14", "#############-#" }, { "RR9", "########-#" },
            { "RS10", "###/#######" }, { "SC9", "###.###.###" }, { "SE9", "########-#" }, { "SP12", "###.###.###.###" },
            { "TO11", "##########-#" }
        };

        // Chave de acesso em grupos de quatro dígitos.
        public static string FormataChaveAcesso(this string value, string separador)
        {
            var numeros = value.FiltrarNumeros();
            if (string.IsNullOrEmpty(numeros))
            {
                return string.Empty;
            }

            var grupos = Enumerable.Range(0, (numeros.Length + 3) / 4)
                .Select(i => numeros.Substring(i * 4, Math.Min(4, numeros.Length - i * 4)));
            return string.Join(separador, grupos);
        }

        // Data e hora do XML como escritas (sem considerar o fuso): dd/MM/yyyy HH:mm:ss; uma data sozinha: dd/MM/yyyy.
        public static string ToDateTimePtBr(this string value)
        {
            var data = value.ParseToDateTimeIgnoreUtc();
            if (data == null)
            {
                return value.ToStringEmpty();
            }

            return data.Value.ToString(value.Trim().Length > 10 ? "dd/MM/yyyy HH:mm:ss" : "dd/MM/yyyy", CulturaBrasileira);
        }

        // A parte de data de uma data ou data-hora do XML: dd/MM/yyyy.
        public static string ToDatePtBr(this string value)
        {
            var data = value.ParseToDateTimeIgnoreUtc();
            if (data == null)
            {
                return value.ToStringEmpty();
            }

            return data.Value.ToString("dd/MM/yyyy", CulturaBrasileira);
        }

        public static string FiltrarNumeros(this string value)
        {
            if (value == null)
            {
                return null;
            }

            return new string(value.Where(char.IsDigit).ToArray());
        }

        // No máximo maxLength caracteres; null quando não há texto.
        public static string MaxLengthOrNull(this string value, int maxLength)
        {
            if (string.IsNullOrEmpty(value))
            {
                return null;
            }

            return value.Length > maxLength ? value.Substring(0, maxLength) : value;
        }

        // Inscrição estadual com a máscara do seu estado; como escrita quando não há máscara para ela ("ISENTO", outros tamanhos).
        public static string FormatarInscricaoEstadual(this string value, string uf)
        {
            var numeros = value.FiltrarNumeros();
            string mascara;
            if (string.IsNullOrEmpty(numeros) || numeros.Length != value.Trim().Length
                || !MascarasDeIe.TryGetValue((uf ?? string.Empty).Trim().ToUpperInvariant() + numeros.Length, out mascara))
            {
                return value;
            }

            var digito = 0;
            return new string(mascara.Select(c => c == '#' ? numeros[digito++] : c).ToArray());
        }
    }
}
