// Small working replacement for Nancy, written for this project: the bootstrapper a host
// overrides (application pipelines, conventions, assemblies skipped by the module scan),
// the after-request pipeline and the container handed to ApplicationStartup.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Nancy.Bootstrapper;
using Nancy.Conventions;
using Nancy.Extensions;
using Nancy.TinyIoc;

namespace Nancy
{
    public class DefaultNancyBootstrapper
    {
        /// <summary>Called once when the host starts.</summary>
        protected virtual void ApplicationStartup(TinyIoCContainer container, IPipelines pipelines)
        {
        }

        /// <summary>
        /// Assemblies the module scan skips. Only assemblies that reference Nancy are scanned,
        /// so nothing more needs skipping by default.
        /// </summary>
        protected virtual IEnumerable<Func<Assembly, bool>> AutoRegisterIgnoredAssemblies => new Func<Assembly, bool>[0];

        protected virtual void ConfigureConventions(NancyConventions nancyConventions)
        {
        }

        internal NancyConventions Conventions { get; private set; }

        internal IPipelines Pipelines { get; private set; }

        /// <summary>Each route of every module found, with the module type that answers it.</summary>
        internal List<KeyValuePair<Routing.Route, Type>> Routes { get; private set; }

        internal void Initialise()
        {
            if (Routes != null)
            {
                return;
            }
            Conventions = new NancyConventions();
            ConfigureConventions(Conventions);
            Pipelines = new Pipelines();
            ApplicationStartup(new TinyIoCContainer(), Pipelines);

            var ignored = AutoRegisterIgnoredAssemblies.ToList();
            var routes = new List<KeyValuePair<Routing.Route, Type>>();
            foreach (var type in ModuleScanner.ModuleTypes(assembly => ignored.Any(ignore => ignore(assembly))))
            {
                try
                {
                    var module = (NancyModule)Activator.CreateInstance(type);
                    routes.AddRange(module.Routes.Select(route => new KeyValuePair<Routing.Route, Type>(route, type)));
                }
                catch (Exception ex)
                {
                    System.Diagnostics.Trace.TraceError($"Nancy: module {type.FullName} was not created: {ex.GetBaseException().Message}");
                }
            }
            Routes = routes;
        }
    }
}

namespace Nancy.Bootstrapper
{
    public interface IPipelines
    {
        AfterPipeline AfterRequest { get; set; }
    }

    internal class Pipelines : IPipelines
    {
        public AfterPipeline AfterRequest { get; set; } = new AfterPipeline();
    }

    public class AfterPipeline
    {
        private readonly List<Action<NancyContext>> items = new List<Action<NancyContext>>();

        public void AddItemToEndOfPipeline(Action<NancyContext> item)
        {
            items.Add(item);
        }

        public static AfterPipeline operator +(AfterPipeline pipeline, Action<NancyContext> item)
        {
            pipeline.AddItemToEndOfPipeline(item);
            return pipeline;
        }

        internal void Invoke(NancyContext context)
        {
            foreach (var item in items)
            {
                item(context);
            }
        }
    }
}

namespace Nancy.TinyIoc
{
    /// <summary>The container handed to ApplicationStartup; this project registers nothing in it.</summary>
    public class TinyIoCContainer
    {
        internal TinyIoCContainer()
        {
        }
    }
}
