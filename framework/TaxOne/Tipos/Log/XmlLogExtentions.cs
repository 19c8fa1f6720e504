/*
 * Turns objects into compact XML text and back with XmlSerializer, creating a new serializer on
 * each call.
 */
using System.IO;
using System.Xml;
using System.Xml.Serialization;

namespace TaxOne.Tipos.Log
{
    public static class XmlLogExtentions
    {
        // O objeto lido do seu XML.
        public static T GetObject<T>(this string xml)
        {
            // Blank text gives default(T), which is null for classes, instead of a parse error.
            if (string.IsNullOrWhiteSpace(xml))
            {
                return default(T);
            }

            using (var leitor = new StringReader(xml))
            {
                return (T)new XmlSerializer(typeof(T)).Deserialize(leitor);
            }
        }

        // O objeto como XML, sem a declaração, os namespaces xsi/xsd e a indentação.
        public static string GetXmlByObject<T>(this T objeto)
        {
            var namespaces = new XmlSerializerNamespaces();
            // The empty prefix mapping keeps XmlSerializer from adding xmlns:xsi and xmlns:xsd.
            namespaces.Add(string.Empty, string.Empty);
            var configuracao = new XmlWriterSettings { OmitXmlDeclaration = true, Indent = false };

            using (var texto = new StringWriter())
            {
                // The writer is disposed before ToString, so its buffered output reaches the
                // StringWriter.
                using (var escritor = XmlWriter.Create(texto, configuracao))
                {
                    new XmlSerializer(typeof(T)).Serialize(escritor, objeto, namespaces);
                }

                return texto.ToString();
            }
        }
    }
}
