using System;
using System.Collections.Generic;
using System.Globalization;
using System.Security;
using System.Text;

namespace TaxOne.Tipos
{
    // Builds the XML of SAP's DI objects (<BOM><BO><OITM><row>...</row></OITM></BO></BOM>).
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

        // <nome>valor</nome>, left out when the value is empty
        public static StringBuilder Append<T, TValor>(this StringBuilder stringBuilder, string nome, T objeto, Func<T, TValor> valor)
        {
            var texto = ComoTexto(valor(objeto));
            return texto == null ? stringBuilder : stringBuilder.AppendGroup(nome, sb => sb.Append(SecurityElement.Escape(texto)));
        }

        // as above, and left out when the value is the one SAP already holds (objetoDoBanco), unless somenteSeAlterado is false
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
