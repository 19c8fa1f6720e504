/*
 * Serializer output is rebuilt in the SEFAZ namespace, and values are read from SEFAZ XML by local
 * name, whatever its prefix or namespace. A missing or unparsable value reads as an empty string,
 * zero or DateTime.MinValue. Dates are read and written as wall-clock text, and Adicionar builds
 * the elements of outgoing messages.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Xml;
using System.Xml.Linq;

namespace TaxOne.Sefaz
{
    // Utilitários para o XML das mensagens da SEFAZ: namespaces, leitura de valores pelo nome local e datas.
    public static class XmlDaSefaz
    {
        public const string NamespaceNfe = "http://www.portalfiscal.inf.br/nfe";
        public const string NamespaceCte = "http://www.portalfiscal.inf.br/cte";

        // Passa cada elemento para o namespace da SEFAZ e tira as declarações xsi/xsd do serializador
        // (os mapeadores serializam com o namespace oobj ou o repetem em elementos internos).
        public static XmlDocument ParaNamespaceDaSefaz(string xml, string ns = NamespaceNfe)
        {
            var origem = XDocument.Parse(xml);
            XNamespace destino = ns;
            var raiz = Converter(origem.Root, destino);
            var documento = new XmlDocument { PreserveWhitespace = false };
            documento.LoadXml(raiz.ToString(SaveOptions.DisableFormatting));
            return documento;
        }

        private static XElement Converter(XElement elemento, XNamespace ns)
        {
            // Only the local name is kept, so every element moves into ns whatever its source
            // namespace.
            var novo = new XElement(ns + elemento.Name.LocalName);
            // Namespace declarations and prefixed attributes such as xsi:type are dropped. Plain
            // attributes like Id and versao are kept.
            foreach (var atributo in elemento.Attributes().Where(a => !a.IsNamespaceDeclaration && a.Name.Namespace == XNamespace.None))
            {
                novo.SetAttributeValue(atributo.Name, atributo.Value);
            }

            // Text is copied only for leaf elements. Text mixed in with child elements, comments
            // and processing instructions are lost.
            if (elemento.HasElements)
            {
                foreach (var filho in elemento.Elements())
                {
                    novo.Add(Converter(filho, ns));
                }
            }
            else if (!elemento.IsEmpty)
            {
                novo.Value = elemento.Value;
            }

            return novo;
        }

        public static XmlElement Elemento(XmlNode raiz, string nome)
        {
            if (raiz == null)
                return null;
            // The starting element itself counts as a match before its descendants are searched.
            if (raiz is XmlElement proprio && proprio.LocalName == nome)
                return proprio;
            // Returns the first match in document order, at any depth and in any namespace.
            return raiz.SelectSingleNode(".//*[local-name()='" + nome + "']") as XmlElement;
        }

        public static string Valor(XmlNode raiz, string nome)
        {
            return Elemento(raiz, nome)?.InnerText ?? string.Empty;
        }

        public static short ValorShort(XmlNode raiz, string nome)
        {
            // Text that does not parse, or a missing element, gives 0.
            short.TryParse(Valor(raiz, nome), out var valor);
            return valor;
        }

        public static long ValorLong(XmlNode raiz, string nome)
        {
            long.TryParse(Valor(raiz, nome), out var valor);
            return valor;
        }

        public static decimal ValorDecimal(XmlNode raiz, string nome)
        {
            // Parsing is done with the invariant culture and NumberStyles.Any, so "1,234.50" reads
            // as 1234.50. A failure gives 0.
            decimal.TryParse(Valor(raiz, nome), NumberStyles.Any, CultureInfo.InvariantCulture, out var valor);
            return valor;
        }

        /// <summary>
        /// The first 19 characters are parsed as the local clock time, so a trailing offset such as
        /// -03:00 is ignored and the result has unspecified Kind. When that fails, a general parse
        /// is tried, and if that fails too the result is DateTime.MinValue.
        /// </summary>
        public static DateTime Data(string valor)
        {
            if (string.IsNullOrWhiteSpace(valor))
                return DateTime.MinValue;
            // as datas da SEFAZ levam o fuso do emitente: mantém a hora de relógio como enviada
            if (valor.Length >= 19 && DateTime.TryParseExact(valor.Substring(0, 19), "yyyy-MM-ddTHH:mm:ss", CultureInfo.InvariantCulture, DateTimeStyles.None, out var data))
                return data;
            DateTime.TryParse(valor, CultureInfo.InvariantCulture, DateTimeStyles.None, out data);
            return data;
        }

        public static DateTime ValorData(XmlNode raiz, string nome)
        {
            return Data(Valor(raiz, nome));
        }

        public static string DataW3C(DateTime data)
        {
            // Writes seconds precision followed by an offset in the form -03:00, which the zzz
            // specifier takes from the local time zone for values that are not UTC.
            return data.ToString("yyyy-MM-ddTHH:mm:sszzz", CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Elements default to the NF-e namespace, so CT-e callers must pass ns. A null valor
        /// creates an empty element that serves as a container. The new child is returned so that
        /// calls can be nested.
        /// </summary>
        public static XmlElement Adicionar(XmlElement pai, string nome, object valor, string ns = NamespaceNfe)
        {
            var filho = pai.OwnerDocument.CreateElement(nome, ns);
            if (valor != null)
                filho.InnerText = Convert.ToString(valor, CultureInfo.InvariantCulture);
            pai.AppendChild(filho);
            return filho;
        }
    }
}
