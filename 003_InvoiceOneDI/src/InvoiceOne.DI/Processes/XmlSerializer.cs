/*
 * Generic helpers that turn one T, or a list of T, into XML strings and back with
 * System.Xml.Serialization. The serializers are held in static fields, so all instances of the
 * same closed type share them. Serialize writes indented UTF-8 into memory and reads it back as a
 * string. SerializeList returns the XML as compact markup, and DeSerializeList reads that form
 * back.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Serialization;

namespace InvoiceOne.DI.Processes
{
    public class XmlSerializer<T>
    {
        /// <summary>
        /// Built once per closed generic type and shared by every instance of it.
        /// </summary>
        private static XmlSerializer _serializer = new XmlSerializer(typeof(T));
        private static XmlSerializer _listSerializer = new XmlSerializer(typeof(List<T>), new Type[] { typeof(T) });

        public string Serialize(T myobject)
        {
            string ret = null;

            // A null object yields a null string instead of XML.
            if (myobject != null)
            {
                using (MemoryStream ms = new MemoryStream())
                using (XmlTextWriter tw = new XmlTextWriter(ms, Encoding.UTF8))
                {
                    tw.Formatting = Formatting.Indented;
                    _serializer.Serialize(tw, myobject);
                    // The stream is rewound so the reader starts at the first byte written.
                    ms.Seek(0, SeekOrigin.Begin);
                    using (StreamReader sr = new StreamReader(ms, Encoding.UTF8))
                    {
                        ret = sr.ReadToEnd();
                        tw.Close();
                        sr.Close();
                    }
                }
            }

            return ret;
        }

        public T Deserialize(string xml)
        {
            try
            {
                if (!string.IsNullOrEmpty(xml))
                {
                    using (StringReader strReader = new StringReader(xml))
                    {
                        return (T)_serializer.Deserialize(strReader);
                    }
                }

                // Null or empty input returns default(T) instead of throwing.
                return default(T);
            }
            catch (Exception)
            {
                throw;
            }
        }

        public string SerializeList(IList<T> obj)
        {
            var xmlDoc = new XmlDocument();

            try
            {
                using (var stream = new MemoryStream())
                {
                    // The items are copied into a List<T> because _listSerializer was built for
                    // List<T>; other IList implementations are converted this way. A null obj
                    // makes InsertRange throw.
                    var tempList = new List<T>();
                    tempList.InsertRange(0, obj);
                    _listSerializer.Serialize(stream, tempList);
                    stream.Position = 0;
                    xmlDoc.Load(stream);
                    // Loading into XmlDocument and taking InnerXml produces unindented markup.
                    return xmlDoc.InnerXml;
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        public IList<T> DeSerializeList(string serializedData)
        {
            IList<T> list;
            // A null serializedData makes the StringReader constructor throw.
            using (XmlReader reader = XmlReader.Create(new StringReader(serializedData)))
            {
                list = (IList<T>)_listSerializer.Deserialize(reader);
            }
            return list;
        }
    }
}
