// Small replacement for Nancy 2 (over HttpListener): the default bootstrapper. It serves the modules of the
// loaded assemblies (classes deriving from NancyModule with a public parameterless constructor); each
// request gets a new instance of the module whose route matches best.
using System;
using System.Collections.Generic;
using System.Linq;
using Nancy.Bootstrapper;
using Nancy.Configuration;
using Nancy.Responses.Negotiation;

namespace Nancy
{
    /// <summary>
    /// Initialise creates each module once, only to list its routes as (type, index, route). Handle
    /// then picks the highest score among routes of the request's method whose path matches. A
    /// Before hook that answers skips the action and negotiation, but After still runs. No match
    /// gives 404.
    /// </summary>
    public class DefaultNancyBootstrapper : INancyBootstrapper
    {
        private readonly List<Tuple<Type, int, Routing.Route>> _routes = new List<Tuple<Type, int, Routing.Route>>();
        private readonly INancyEnvironment _environment = new DefaultNancyEnvironment();

        public void Initialise()
        {
            _routes.Clear();
            var modules = AppDomain.CurrentDomain.GetAssemblies()
                .Where(a => !a.IsDynamic)
                .SelectMany(a =>
                {
                    try
                    {
                        return a.GetTypes();
                    }
                    catch (System.Reflection.ReflectionTypeLoadException e)
                    {
                        return e.Types.Where(t => t != null).ToArray();
                    }
                })
                .Where(t => typeof(NancyModule).IsAssignableFrom(t) && !t.IsAbstract && t.GetConstructor(Type.EmptyTypes) != null);
            foreach (var type in modules)
            {
                var module = (NancyModule)Activator.CreateInstance(type);
                for (var i = 0; i < module.Routes.Count; i++)
                {
                    _routes.Add(Tuple.Create(type, i, module.Routes[i]));
                }
            }
        }

        public void Handle(NancyContext context)
        {
            context.Environment = _environment;
            var found = _routes
                .Where(r => string.Equals(r.Item3.Method, context.Request.Method, StringComparison.OrdinalIgnoreCase))
                .Select(r => new { Route = r, Match = r.Item3.Match(context.Request.Url.Path) })
                .Where(r => r.Match.Success)
                .OrderByDescending(r => r.Match.Score)
                .FirstOrDefault();
            if (found == null)
            {
                context.Response = new Response { StatusCode = HttpStatusCode.NotFound };
                return;
            }

            var module = (NancyModule)Activator.CreateInstance(found.Route.Item1);
            module.Context = context;
            context.Parameters = found.Match.Parameters;
            var response = module.Before.Invoke(context);
            if (response == null)
            {
                var result = module.Routes[found.Route.Item2].Action(found.Match.Parameters);
                response = Negotiator.ToResponse(result, context);
            }

            context.Response = response;
            module.After.Invoke(context);
        }
    }
}
