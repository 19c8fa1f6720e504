// Small replacement for Nancy 2 (over HttpListener): the environment handed to serializers and responses.
using System.Collections.Generic;

namespace Nancy.Configuration
{
    public interface INancyEnvironment : IDictionary<string, object>
    {
    }

    public class DefaultNancyEnvironment : Dictionary<string, object>, INancyEnvironment
    {
    }
}
