// Small replacement for Nancy 2 (over HttpListener): responses, status codes and the module's formatter.
using System;
using System.Collections.Generic;
using System.IO;
using Nancy.Responses;

namespace Nancy
{
    /// <summary>
    /// Only six codes exist in this stub, whereas Nancy's HttpStatusCode lists the standard codes,
    /// such as 201 Created or 403 Forbidden.
    /// </summary>
    public enum HttpStatusCode
    {
        OK = 200,
        BadRequest = 400,
        Unauthorized = 401,
        NotFound = 404,
        InternalServerError = 500,
        ServiceUnavailable = 503
    }

    public class Response
    {
        public Response()
        {
            StatusCode = HttpStatusCode.OK;
            ContentType = "text/html";
            Contents = stream => { };
            Headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        }

        public HttpStatusCode StatusCode { get; set; }

        public string ContentType { get; set; }

        public Action<Stream> Contents { get; set; }

        public IDictionary<string, string> Headers { get; set; }
    }

    public static class ResponseExtensions
    {
        public static Response WithHeader(this Response response, string header, string value)
        {
            response.Headers[header] = value;
            return response;
        }
    }

    public interface ISerializer
    {
        void Serialize<TModel>(string mediaRange, TModel model, Stream outputStream);
    }

    public interface IResponseFormatter
    {
        NancyContext Context { get; }
    }

    internal class DefaultResponseFormatter : IResponseFormatter
    {
        public DefaultResponseFormatter(NancyContext context)
        {
            Context = context;
        }

        public NancyContext Context { get; }
    }

    public static class FormatterExtensions
    {
        public static Response AsJson<TModel>(this IResponseFormatter formatter, TModel model, HttpStatusCode statusCode = HttpStatusCode.OK)
        {
            var environment = formatter.Context?.Environment;
            return new JsonResponse(model, new DefaultJsonSerializer(environment), environment) { StatusCode = statusCode };
        }
    }
}
