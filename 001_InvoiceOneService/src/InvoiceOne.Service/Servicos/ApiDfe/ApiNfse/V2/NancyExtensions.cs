namespace InvoiceOne.Service.Servicos.ApiDfe.ApiNfse.V2
{
    using Nancy;

    /// <summary>
    /// Extensões para nancy.
    /// </summary>
    public static class NancyExtensions
    {
        /// <summary>
        /// Ativa o cors.
        /// </summary>
        /// <param name="module">Módulo.</param>
        public static void EnableCors(this NancyModule module)
        {
            module.After.AddItemToEndOfPipeline(ctx =>
                ctx.Response.WithHeader("Access-Control-Allow-Origin", "*"));
        }
    }
}
