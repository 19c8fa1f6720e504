using System.IO;
using System.Xml.Serialization;

namespace TaxOne.Tipos.Log
{
    public static class XmlLogExtentions
    {
        // The object read from its XML.
        public static T GetObject<T>(this string xml)
        {
            if (string.IsNullOrWhiteSpace(xml))
            {
                return default(T);
            }

            using (var leitor = new StringReader(xml))
            {
                return (T)new XmlSerializer(typeof(T)).Deserialize(leitor);
            }
        }
    }
}
