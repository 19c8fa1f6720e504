using TaxOne.Tipos;

namespace TaxOne.Sefaz
{
    // (Des)serialização XML das classes de schema dos documentos fiscais.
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
