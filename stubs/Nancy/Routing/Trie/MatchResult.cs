// Small replacement for Nancy 2 (over HttpListener): matching a request path with a route template
// ("/api/v2/{ambiente}/nfe"): literal segments without case, "{name}" takes one segment.
using System;

namespace Nancy.Routing.Trie
{
    public class MatchResult
    {
        public bool Success { get; private set; }

        // Literal segments matched: the more, the more specific the route.
        public int Score { get; private set; }

        public DynamicDictionary Parameters { get; } = new DynamicDictionary();

        public static MatchResult Of(string template, string path)
        {
            var result = new MatchResult();
            var wanted = template.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
            var given = path.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
            if (wanted.Length != given.Length)
            {
                return result;
            }

            for (var i = 0; i < wanted.Length; i++)
            {
                var segment = Uri.UnescapeDataString(given[i]);
                if (wanted[i].StartsWith("{") && wanted[i].EndsWith("}"))
                {
                    result.Parameters[wanted[i].Substring(1, wanted[i].Length - 2)] = segment;
                }
                else if (string.Equals(wanted[i], segment, StringComparison.OrdinalIgnoreCase))
                {
                    result.Score++;
                }
                else
                {
                    return result;
                }
            }

            result.Success = true;
            return result;
        }
    }
}
