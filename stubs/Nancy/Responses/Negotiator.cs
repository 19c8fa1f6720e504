// Small replacement for Nancy 2 (over HttpListener): what a route's result becomes (Nancy's negotiation
// reduced to its defaults): a Response as it is, a status code, a string as text/html, anything else as JSON.
using System.IO;
using System.Text;

namespace Nancy.Responses.Negotiation
{
    public static class Negotiator
    {
        public static Response ToResponse(object result, NancyContext context)
        {
            switch (result)
            {
                case Response response:
                    return response;
                case HttpStatusCode statusCode:
                    return new Response { StatusCode = statusCode };
                case string text:
                    var bytes = new UTF8Encoding(false).GetBytes(text);
                    return new Response { ContentType = "text/html; charset=utf-8", Contents = stream => stream.Write(bytes, 0, bytes.Length) };
                default:
                    return new JsonResponse(result, new DefaultJsonSerializer(context.Environment), context.Environment);
            }
        }
    }
}
