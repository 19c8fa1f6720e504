// Small replacement for Nancy 2 (over HttpListener): the module. A module registers its routes in its
// constructor (Get/Post/Put/Delete with "/path/{param}" templates under the module's base path); the host
// creates a new module for each request, runs its Before hooks, the route and its After hooks.
using System;
using System.Collections.Generic;
using Nancy.Routing;

namespace Nancy
{
    public abstract class NancyModule
    {
        private NancyContext _context;

        protected NancyModule() : this(string.Empty)
        {
        }

        protected NancyModule(string modulePath)
        {
            ModulePath = modulePath;
            Before = new BeforePipeline();
            After = new AfterPipeline();
        }

        public string ModulePath { get; }

        public List<Route> Routes { get; } = new List<Route>();

        public BeforePipeline Before { get; set; }

        public AfterPipeline After { get; set; }

        public NancyContext Context
        {
            get => _context;
            set
            {
                _context = value;
                Response = new DefaultResponseFormatter(value);
            }
        }

        public Request Request => Context?.Request;

        public IResponseFormatter Response { get; private set; }

        /// <summary>
        /// Only the synchronous form exists in this stub; Nancy 2's Get also takes an optional
        /// condition and route name and has async overloads, as do Post, Put and Delete.
        /// </summary>
        public void Get(string path, Func<dynamic, object> action)
        {
            AddRoute("GET", path, action);
        }

        public void Get<T>(string path, Func<dynamic, T> action)
        {
            AddRoute("GET", path, args => action(args));
        }

        public void Post(string path, Func<dynamic, object> action)
        {
            AddRoute("POST", path, action);
        }

        public void Post<T>(string path, Func<dynamic, T> action)
        {
            AddRoute("POST", path, args => action(args));
        }

        public void Put(string path, Func<dynamic, object> action)
        {
            AddRoute("PUT", path, action);
        }

        public void Delete(string path, Func<dynamic, object> action)
        {
            AddRoute("DELETE", path, action);
        }

        private void AddRoute(string method, string path, Func<dynamic, object> action)
        {
            Routes.Add(new Route(method, ModulePath + "/" + path, action));
        }
    }

    public class BeforePipeline
    {
        private readonly List<Func<NancyContext, Response>> _items = new List<Func<NancyContext, Response>>();

        public void AddItemToStartOfPipeline(Func<NancyContext, Response> item)
        {
            _items.Insert(0, item);
        }

        public void AddItemToEndOfPipeline(Func<NancyContext, Response> item)
        {
            _items.Add(item);
        }

        public static BeforePipeline operator +(BeforePipeline pipeline, Func<NancyContext, Response> item)
        {
            pipeline.AddItemToEndOfPipeline(item);
            return pipeline;
        }

        // The first hook that answers ends the request before the route.
        public Response Invoke(NancyContext context)
        {
            foreach (var item in _items)
            {
                var response = item(context);
                if (response != null)
                {
                    return response;
                }
            }

            return null;
        }
    }

    public class AfterPipeline
    {
        private readonly List<Action<NancyContext>> _items = new List<Action<NancyContext>>();

        /// <summary>
        /// This stub only appends; Nancy's AfterPipeline can also insert an item at the start.
        /// </summary>
        public void AddItemToEndOfPipeline(Action<NancyContext> item)
        {
            _items.Add(item);
        }

        public static AfterPipeline operator +(AfterPipeline pipeline, Action<NancyContext> item)
        {
            pipeline.AddItemToEndOfPipeline(item);
            return pipeline;
        }

        public void Invoke(NancyContext context)
        {
            foreach (var item in _items)
            {
                item(context);
            }
        }
    }
}
