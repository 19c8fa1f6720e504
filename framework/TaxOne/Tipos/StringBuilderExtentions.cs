using System;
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
    }
}
