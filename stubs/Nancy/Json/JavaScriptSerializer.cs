// Small replacement for Nancy 2 (over HttpListener): Nancy.Json's serializer; the callers only keep one in a field.
namespace Nancy.Json
{
    public class JavaScriptSerializer
    {
    }
}
