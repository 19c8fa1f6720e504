/*
 * Adapts a Newtonsoft JsonSerializer to RestSharp's ISerializer and IDeserializer, so request
 * bodies are written and response content is read as JSON through one configured serializer.
 * Serialize writes the object into a StringWriter through a JsonTextWriter and returns the text;
 * Deserialize reads response.Content through a JsonTextReader into the requested type. Default
 * builds a fresh instance on every read, configured to leave null values out of the output.
 */
namespace InvoiceOne.DI.Importers.DFe.NFSe
{
    using Newtonsoft.Json;
    using RestSharp.Deserializers;
    using RestSharp.Serializers;
    using System.IO;



    public class NewtonsoftJsonSerializer : ISerializer, IDeserializer
    {
        private JsonSerializer serializer;

        public NewtonsoftJsonSerializer(JsonSerializer serializer)
        {
            this.serializer = serializer;
        }

        /// <summary>
        /// The setter discards any value, so the content type stays application/json.
        /// </summary>
        public string ContentType { get { return "application/json"; } set { } }
        public string DateFormat { get; set; }
        public string Namespace { get; set; }
        public string RootElement { get; set; }

        public string Serialize(object obj)
        {
            using (var stringWriter = new StringWriter())
            {
                using (var jsonTextWriter = new JsonTextWriter(stringWriter))
                {
                    serializer.Serialize(jsonTextWriter, obj);

                    return stringWriter.ToString();
                }
            }
        }
        public T Deserialize<T>(RestSharp.IRestResponse response)
        {
            using (var stringReader = new StringReader(response.Content))
            {
                using (var jsonTextReader = new JsonTextReader(stringReader))
                {
                    return serializer.Deserialize<T>(jsonTextReader);
                }
            }
        }
        public static NewtonsoftJsonSerializer Default
        {
            get
            {
                return new NewtonsoftJsonSerializer(new JsonSerializer
                {
                    NullValueHandling = NullValueHandling.Ignore,
                });
            }
        }
    }

}
