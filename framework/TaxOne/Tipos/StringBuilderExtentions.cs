using System;
using System.Collections.Generic;
using System.Globalization;
using System.Security;
using System.Text;

namespace TaxOne.Tipos
{
    // Monta o XML dos objetos da DI do SAP (<BOM><BO><OITM><row>...</row></OITM></BO></BOM>).
    public static class StringBuilderExtentions
    {
        public static StringBuilder AppendGroup(this StringBuilder stringBuilder, string nome, Action<StringBuilder> conteudo)
        {
            stringBuilder.Append('<').Append(nome).Append('>');
            conteudo(stringBuilder);
            return stringBuilder.Append("</").Append(nome).Append('>');
        }

        public static StringBuilder AppendRow(this StringBuilder stringBuilder, Action<StringBuilder> conteudo)
        {
            return stringBuilder.AppendGroup("row", conteudo);
        }

        // <nome>valor</nome>, deixado de fora quando o valor é vazio
        public static StringBuilder Append<T, TValor>(this StringBuilder stringBuilder, string nome, T objeto, Func<T, TValor> valor)
        {
            var texto = ComoTexto(valor(objeto));
            return texto == null ? stringBuilder : stringBuilder.AppendGroup(nome, sb => sb.Append(SecurityElement.Escape(texto)));
        }

        // como acima, e deixado de fora quando o valor é o que o SAP já tem (objetoDoBanco), a não ser que somenteSeAlterado seja false
        public static StringBuilder Append<T, TValor>(this StringBuilder stringBuilder, string nome, T objeto, T objetoDoBanco, Func<T, TValor> valor, bool somenteSeAlterado = true)
        {
            if (somenteSeAlterado && EqualityComparer<TValor>.Default.Equals(valor(objeto), valor(objetoDoBanco)))
            {
                return stringBuilder;
            }

            return stringBuilder.Append(nome, objeto, valor);
        }

        private static string ComoTexto<TValor>(TValor valor)
        {
            if (valor == null || EqualityComparer<TValor>.Default.Equals(valor, default(TValor)))
            {
                return null;
            }

            var texto = valor is IFormattable formatavel ? formatavel.ToString(null, CultureInfo.InvariantCulture) : valor.ToString();
            return string.IsNullOrEmpty(texto) ? null : texto;
        }
    }
}
