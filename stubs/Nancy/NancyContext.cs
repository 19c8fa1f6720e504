// Small replacement for Nancy 2 (over HttpListener): the request, its context and the route parameters.
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.IO;
using System.Linq;
using System.Security.Claims;
using Nancy.Configuration;

namespace Nancy
{
    public class NancyContext
    {
        public Request Request { get; set; }

        public Response Response { get; set; }

        public IDictionary<string, object> Items { get; } = new Dictionary<string, object>();

        public INancyEnvironment Environment { get; set; }

        public ClaimsPrincipal CurrentUser { get; set; }

        public dynamic Parameters { get; set; } = new DynamicDictionary();
    }

    public class Request
    {
        public Request(string method, Url url, Stream body, IDictionary<string, IEnumerable<string>> headers, string userHostAddress)
        {
            Method = method;
            Url = url;
            Body = body;
            Headers = new RequestHeaders(headers);
            UserHostAddress = userHostAddress;
            Query = DynamicDictionary.FromQueryString(url.Query);
        }

        public string Method { get; }

        public Url Url { get; }

        public Stream Body { get; }

        public RequestHeaders Headers { get; }

        public dynamic Query { get; }

        public string UserHostAddress { get; }
    }

    public class RequestHeaders
    {
        private readonly IDictionary<string, IEnumerable<string>> _headers;

        public RequestHeaders(IDictionary<string, IEnumerable<string>> headers)
        {
            _headers = new Dictionary<string, IEnumerable<string>>(headers, StringComparer.OrdinalIgnoreCase);
        }

        public IEnumerable<string> this[string name] => _headers.TryGetValue(name, out var values) ? values : Enumerable.Empty<string>();

        public string Authorization => this["Authorization"].FirstOrDefault() ?? string.Empty;

        public string ContentType => this["Content-Type"].FirstOrDefault() ?? string.Empty;
    }

    public class Url
    {
        public string Scheme { get; set; }

        public string HostName { get; set; }

        public int? Port { get; set; }

        public string Path { get; set; }

        // With its leading "?" (empty when there is none).
        public string Query { get; set; }

        public override string ToString()
        {
            return Scheme + "://" + HostName + (Port.HasValue ? ":" + Port : string.Empty) + Path + Query;
        }

        public static implicit operator string(Url url)
        {
            return url?.ToString();
        }
    }

    // Route parameters and query values: a missing name reads as null.
    public class DynamicDictionary : DynamicObject
    {
        private readonly Dictionary<string, object> _values = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);

        public object this[string name]
        {
            // For a missing name this stub gives null, whereas Nancy's DynamicDictionary gives a
            // DynamicDictionaryValue whose HasValue is false.
            get => _values.TryGetValue(name, out var value) ? value : null;
            set => _values[name] = value;
        }

        public IEnumerable<string> Keys => _values.Keys;

        public override bool TryGetMember(GetMemberBinder binder, out object result)
        {
            // The result is the stored object itself, a string for route and query values, not
            // Nancy's DynamicDictionaryValue, so a dynamic cast such as (int)parameters.id throws
            // here where Nancy converts the value.
            result = this[binder.Name];
            return true;
        }

        public override bool TrySetMember(SetMemberBinder binder, object value)
        {
            this[binder.Name] = value;
            return true;
        }

        public override IEnumerable<string> GetDynamicMemberNames()
        {
            return _values.Keys;
        }

        internal static DynamicDictionary FromQueryString(string query)
        {
            var dictionary = new DynamicDictionary();
            foreach (var pair in (query ?? string.Empty).TrimStart('?').Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries))
            {
                var parts = pair.Split(new[] { '=' }, 2);
                dictionary[Uri.UnescapeDataString(parts[0].Replace('+', ' '))] = parts.Length > 1 ? Uri.UnescapeDataString(parts[1].Replace('+', ' ')) : string.Empty;
            }

            return dictionary;
        }
    }
}
