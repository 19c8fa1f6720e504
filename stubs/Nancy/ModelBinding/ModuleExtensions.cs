// Small replacement for Nancy 2 (over HttpListener): model binding. The JSON body (Newtonsoft.Json, names
// matched without case) comes first; properties it leaves unset are taken from the route parameters and
// the query string.
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Text;
using Newtonsoft.Json;

namespace Nancy.ModelBinding
{
    public static class ModuleExtensions
    {
        public static T Bind<T>(this NancyModule module)
        {
            var request = module.Request;
            var text = string.Empty;
            if (request.Body != null && request.Body.CanSeek)
            {
                request.Body.Position = 0;
                text = new StreamReader(request.Body, Encoding.UTF8).ReadToEnd();
                request.Body.Position = 0;
            }

            var trimmed = text.TrimStart();
            // A form-encoded body is not bound in this stub; Nancy's default binder also takes
            // values from the request form.
            var model = trimmed.StartsWith("{") || trimmed.StartsWith("[") || request.Headers.ContentType.Contains("json")
                ? JsonConvert.DeserializeObject<T>(text)
                : default(T);
            if (model == null)
            {
                if (typeof(T) == typeof(string))
                {
                    return (T)(object)text;
                }

                model = Activator.CreateInstance<T>();
            }

            var parameters = (DynamicDictionary)module.Context.Parameters;
            var query = (DynamicDictionary)request.Query;
            foreach (var property in typeof(T).GetProperties().Where(p => p.CanWrite && p.GetIndexParameters().Length == 0))
            {
                var current = property.GetValue(model);
                var empty = property.PropertyType.IsValueType ? Activator.CreateInstance(property.PropertyType) : null;
                if (!Equals(current, empty))
                {
                    continue;
                }

                var value = parameters[property.Name] ?? query[property.Name];
                if (value == null)
                {
                    continue;
                }

                var converter = TypeDescriptor.GetConverter(property.PropertyType);
                if (converter.CanConvertFrom(typeof(string)))
                {
                    property.SetValue(model, converter.ConvertFromInvariantString((string)value));
                }
            }

            return model;
        }
    }
}
