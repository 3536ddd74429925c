// Small working replacement for Nancy, written for this project: the module base class.
// A module registers its routes (method + path under its base path) in its constructor;
// the host makes one module per request and calls the matching handler.
using System;
using System.Collections.Generic;
using Nancy.Bootstrapper;
using Nancy.Routing;

namespace Nancy
{
    public abstract class NancyModule
    {
        private readonly string modulePath;

        internal readonly List<Route> Routes = new List<Route>();

        protected NancyModule()
            : this("")
        {
        }

        protected NancyModule(string modulePath)
        {
            this.modulePath = modulePath ?? "";
        }

        /// <summary>Runs after a route of this module has answered.</summary>
        public AfterPipeline After { get; } = new AfterPipeline();

        public Request Request => Context?.Request;

        public ResponseFormatter Response { get; } = new ResponseFormatter();

        internal NancyContext Context { get; set; }

        public void Get(string path, Func<dynamic, object> action) => AddRoute("GET", path, action);

        public void Get<T>(string path, Func<dynamic, T> action) => AddRoute("GET", path, p => action((object)p));

        public void Post(string path, Func<dynamic, object> action) => AddRoute("POST", path, action);

        public void Post<T>(string path, Func<dynamic, T> action) => AddRoute("POST", path, p => action((object)p));

        private void AddRoute(string method, string path, Func<dynamic, object> action)
        {
            Routes.Add(new Route(method, Route.Normalise(modulePath + "/" + path), action));
        }
    }
}
