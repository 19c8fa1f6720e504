/*
 * Error body whose lowercase property names match a problem-details JSON shape.
 */
using System.Collections.Generic;

namespace InvoiceOne.DI.ApiRest
{
    public class ProblemDetails
    {
        public string type { get; set; }
        public string title { get; set; }
        public int status { get; set; }
        public string detail { get; set; }
        public string instance { get; set; }
        /// <summary>
        /// This property is get-only, with no initializer and no constructor, so nothing here
        /// assigns it and it reads null.
        /// </summary>
        public IDictionary<string, object> extensions { get; }
    }
}
