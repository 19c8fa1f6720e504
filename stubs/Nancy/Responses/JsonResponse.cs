// Small replacement for Nancy 2 (over HttpListener): JSON and file responses. JSON is written by Newtonsoft.Json
// with Nancy 2's default casing (camelCase names).
using System.IO;
using System.Text;
using Nancy.Configuration;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace Nancy.Responses
{
    public class DefaultJsonSerializer : ISerializer
    {
        private static readonly JsonSerializerSettings Settings = new JsonSerializerSettings
        {
            ContractResolver = new CamelCasePropertyNamesContractResolver()
        };

        public DefaultJsonSerializer(INancyEnvironment environment)
        {
        }

        public void Serialize<TModel>(string mediaRange, TModel model, Stream outputStream)
        {
            var bytes = new UTF8Encoding(false).GetBytes(JsonConvert.SerializeObject(model, Settings));
            outputStream.Write(bytes, 0, bytes.Length);
        }
    }

    public class JsonResponse : Response
    {
        public JsonResponse(object model, ISerializer serializer, INancyEnvironment environment)
        {
            ContentType = "application/json; charset=utf-8";
            Contents = stream => serializer.Serialize("application/json", model, stream);
        }
    }

    // The file's contents when the file is there; otherwise 404 (callers may set their own contents).
    public class GenericFileResponse : Response
    {
        public GenericFileResponse(string filePath, NancyContext context)
        {
            ContentType = "application/octet-stream";
            if (!File.Exists(filePath))
            {
                StatusCode = HttpStatusCode.NotFound;
                return;
            }

            Contents = stream =>
            {
                using (var file = File.OpenRead(filePath))
                {
                    file.CopyTo(stream);
                }
            };
            Headers["Content-Length"] = new FileInfo(filePath).Length.ToString();
        }
    }
}
