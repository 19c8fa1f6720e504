// Small replacement for Nancy 2 (over HttpListener): a route of a module (method, path template, action).
using System;
using System.Linq;
using Nancy.Routing.Trie;

namespace Nancy.Routing
{
    public class Route
    {
        public Route(string method, string path, Func<dynamic, object> action)
        {
            Method = method;
            Path = "/" + string.Join("/", path.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries));
            Action = action;
        }

        public string Method { get; }

        public string Path { get; }

        public Func<dynamic, object> Action { get; }

        public MatchResult Match(string path)
        {
            return MatchResult.Of(Path, path);
        }
    }
}
