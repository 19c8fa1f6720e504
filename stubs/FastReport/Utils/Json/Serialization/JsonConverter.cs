// Plain stand-in for the FastReport .NET renderer: its JSON helper, here over Newtonsoft.Json.
using Newtonsoft.Json;

namespace FastReport.Utils.Json.Serialization
{
    public static class JsonConverter
    {
        public static string Serialize(object value)
        {
            return JsonConvert.SerializeObject(value);
        }

        public static T Deserialize<T>(string json)
        {
            return JsonConvert.DeserializeObject<T>(json);
        }
    }
}
