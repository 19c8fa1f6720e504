// Small replacement for Nancy 2 (over HttpListener): stateless authentication. The configured function turns
// each request into its user (null: none); it runs before every other hook of the module.
using System;
using System.Security.Claims;

namespace Nancy.Authentication.Stateless
{
    public class StatelessAuthenticationConfiguration
    {
        public StatelessAuthenticationConfiguration(Func<NancyContext, ClaimsPrincipal> getUserIdentity)
        {
            GetUserIdentity = getUserIdentity ?? throw new ArgumentNullException(nameof(getUserIdentity));
        }

        public Func<NancyContext, ClaimsPrincipal> GetUserIdentity { get; }
    }

    public static class StatelessAuthentication
    {
        public static void Enable(NancyModule module, StatelessAuthenticationConfiguration configuration)
        {
            module.Before.AddItemToStartOfPipeline(context =>
            {
                context.CurrentUser = configuration.GetUserIdentity(context);
                return null;
            });
        }
    }
}
