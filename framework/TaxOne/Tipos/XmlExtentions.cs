/*
 * Converts between objects and XML text with XmlSerializer, and cleans XML text before sending it:
 * it removes namespaces, strips the declaration and adds a UTF-8 one. AtualizarCabecalhoSefaz
 * strips first through RemoverEncondeXml, so a document that already had a declaration ends up
 * with exactly one.
 */
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;
using System.Xml.Serialization;

namespace TaxOne.Tipos
{
    public static class XmlExtentions
    {
        private const string CABECALHO_XML = "<?xml version=\"1.0\" encoding=\"UTF-8\"?>";

        // O objeto como o seu XML (UTF-8, sem declaração, sem namespaces xsi/xsd), como os leiautes fiscais esperam.
        public static string ClasseParaXmlString<T>(this T objeto)
        {
            if (objeto == null)
            {
                return null;
            }

            var namespaces = new XmlSerializerNamespaces();
            // An empty prefix mapped to an empty namespace stops the serializer from adding the
            // xsi and xsd declarations.
            namespaces.Add(string.Empty, string.Empty);
            var configuracao = new XmlWriterSettings { OmitXmlDeclaration = true, Encoding = new UTF8Encoding(false) };
            using (var texto = new StringWriter())
            using (var escritor = XmlWriter.Create(texto, configuracao))
            {
                new XmlSerializer(objeto.GetType()).Serialize(escritor, objeto, namespaces);
                // The writer buffers, so it has to be flushed before the text is read.
                escritor.Flush();
                return texto.ToString();
            }
        }

        public static T XmlStringParaClasse<T>(this string xml)
        {
            if (string.IsNullOrWhiteSpace(xml))
            {
                return default(T);
            }

            using (var leitor = new StringReader(xml))
            {
                // A root element that doesn't match T makes Deserialize throw
                // InvalidOperationException.
                return (T)new XmlSerializer(typeof(T)).Deserialize(leitor);
            }
        }

        // Remove as declarações de namespace e os prefixos dos elementos.
        public static string RemoverNameSpaces(this string xml)
        {
            if (string.IsNullOrEmpty(xml))
            {
                return xml;
            }

            // First the xmlns and xmlns:prefix attributes go, in either quote style.
            var semDeclaracoes = Regex.Replace(xml, @"\s+xmlns(:\w+)?\s*=\s*(""[^""]*""|'[^']*')", string.Empty);
            // Then prefixes on opening and closing tags go: "<ns:a xmlns:ns='x'></ns:a>" gives
            // "<a></a>". Prefixes on attributes stay.
            return Regex.Replace(semDeclaracoes, @"<(/?)\w+:", "<$1");
        }

        public static string RemoverEncondeXml(this string xml)
        {
            if (string.IsNullOrEmpty(xml))
            {
                return xml;
            }

            // Only a declaration at the very start is removed, together with the whitespace after
            // it.
            return Regex.Replace(xml, @"^\s*<\?xml[^>]*\?>", string.Empty).TrimStart();
        }

        // O XML como a SEFAZ o espera: com a declaração UTF-8 no início.
        public static string AtualizarCabecalhoSefaz(this string xml)
        {
            if (xml == null)
            {
                return null;
            }

            return CABECALHO_XML + xml.RemoverEncondeXml();
        }
    }
}
