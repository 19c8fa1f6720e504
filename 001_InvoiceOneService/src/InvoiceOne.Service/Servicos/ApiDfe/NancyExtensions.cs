/*
 * Extends Nancy modules so that, after each route runs, every response lets browsers on any origin
 * read it.
 */
using Nancy;

namespace InvoiceOne.Service.Servicos.ApiDfe
{
    public static class NancyExtensions
    {
        public static void EnableCors(this NancyModule module)
        {
            module.After.AddItemToEndOfPipeline(x => x.Response.WithHeader("Access-Control-Allow-Origin", "*"));
        }
    }
}
