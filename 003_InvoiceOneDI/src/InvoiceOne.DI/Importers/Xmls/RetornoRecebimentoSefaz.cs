using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using System.Xml.Serialization;

namespace InvoiceOne.DI.Importers.Xmls
{
    /// <remarks/>
    [GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [SerializableAttribute()]
    [DebuggerStepThroughAttribute()]
    [DesignerCategoryAttribute("code")]
    [XmlTypeAttribute(AnonymousType=true)]
    [XmlRootAttribute("RetornoRecebimento", Namespace="", IsNullable=false)]
    public partial class RetornoRecebimento
    {
        public bool Sucesso;

        public string Mensagem;
    }

    public static class RetornoExtensions
    {
        public static string ObterXmlDoRetorno<T>(this T objeto)
        {
            var serializer = new XmlSerializer(typeof(T));
            string xml = "";

            using(var memoryStream = new MemoryStream())
            using(TextReader reader = new StreamReader(memoryStream, Encoding.UTF8))
            {
                serializer.Serialize(memoryStream, objeto);
                memoryStream.Position = 0;
                var element = System.Xml.Linq.XElement.Load(reader);
                element.Attributes().Where(x => x.Name.LocalName.Equals("xsd") || x.Name.LocalName.Equals("xsi")).Remove();
                xml = element.ToString();   
            }
                    
            return System.Xml.Linq.XElement.Parse(xml).ToString(System.Xml.Linq.SaveOptions.DisableFormatting);
        }
    } 
}
