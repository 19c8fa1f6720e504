using TaxOne.Tipos;

namespace TaxOne.Sefaz
{
    // XML (de)serialization of the schema classes of the fiscal documents.
    public static class SerializacaoDeXml
    {
        public static string ClasseParaXmlString<T>(T objeto)
        {
            return objeto.ClasseParaXmlString();
        }

        public static T XmlStringParaClasse<T>(string xml)
        {
            return xml.XmlStringParaClasse<T>();
        }
    }
}
