/*
 * Converts objects to XML text and back with XmlSerializer. Each call builds its own serializer
 * and in-memory stream, so the two methods share no state.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using System.Xml.Serialization;

namespace InvoiceOne.DI.Importers.NfseWeb.ApiInvent
{
    public static class Extensoes
    {
        public static string GetXmlByObject<T>(this T objeto)
        {
            XElement xmlObj;
            XmlSerializer xSer = new XmlSerializer(typeof(T));

            using (MemoryStream memoryStream = new MemoryStream())
            {

                using (TextReader textReader = new StreamReader(memoryStream, Encoding.UTF8))
                {
                    xSer.Serialize(memoryStream, objeto);

                    // Serialize leaves the stream at its end, so the position is reset before the
                    // reader loads the element.
                    memoryStream.Position = 0;
                    xmlObj = XElement.Load(textReader);
                    // Drops root attributes named xsd or xsi, which removes the schema namespace
                    // declarations the serializer adds.
                    xmlObj.Attributes()
                          .Where(x => x.Name.LocalName.Equals("xsd")
                                   || x.Name.LocalName.Equals("xsi"))
                          .Remove();
                }
            }

            // Reparsing and saving with DisableFormatting gives the XML on one line, without
            // indentation.
            return XElement.Parse(xmlObj.ToString()).ToString(SaveOptions.DisableFormatting);
        }

        public static TT GetObject<TT>(this string xml)
        {
            MemoryStream stream = new MemoryStream(Encoding.UTF8.GetBytes(xml));

            stream.Seek(0, SeekOrigin.Begin);

            XmlSerializer xSer = new XmlSerializer(typeof(TT));

            return (TT)xSer.Deserialize(stream);
        }
    }
}
