// Small replacement for Nancy 2 (over HttpListener): a module that requires an authenticated user answers 401 without one.
namespace Nancy.Security
{
    public static class ModuleSecurity
    {
        public static void RequiresAuthentication(this NancyModule module)
        {
            module.Before.AddItemToEndOfPipeline(context =>
                context.CurrentUser?.Identity?.IsAuthenticated == true ? null : new Response { StatusCode = HttpStatusCode.Unauthorized });
        }
    }
}
