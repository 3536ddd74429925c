// Small working replacement for Nancy, written for this project: the self-host over
// System.Net.HttpListener. Per request: static content, else the route matching method and
// path (no case) answered by a new module, its After pipeline, then the application's
// AfterRequest; an unknown path gives 404, a failing handler 500, OPTIONS lists the methods.
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using Nancy.Routing;

namespace Nancy.Hosting.Self
{
    public class NancyHost
    {
        private readonly Uri baseUri;
        private readonly DefaultNancyBootstrapper bootstrapper;
        private HttpListener listener;

        public NancyHost(Uri baseUri, DefaultNancyBootstrapper bootstrapper)
        {
            this.baseUri = baseUri;
            this.bootstrapper = bootstrapper;
        }

        public void Start()
        {
            bootstrapper.Initialise();
            var prefix = baseUri.GetLeftPart(UriPartial.Path);
            listener = new HttpListener();
            listener.Prefixes.Add(prefix.EndsWith("/") ? prefix : prefix + "/");
            listener.Start();
            var running = listener;
            new Thread(() => Listen(running)) { IsBackground = true, Name = "NancyHost " + baseUri }.Start();
        }

        public void Stop()
        {
            listener?.Close();
            listener = null;
        }

        private void Listen(HttpListener running)
        {
            while (running.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = running.GetContext();
                }
                catch (Exception)
                {
                    return; // stopped
                }
                ThreadPool.QueueUserWorkItem(_ => Answer(context));
            }
        }

        private void Answer(HttpListenerContext listenerContext)
        {
            try
            {
                var request = ReadRequest(listenerContext.Request);
                var context = new NancyContext(request);
                context.Response = Dispatch(context);
                bootstrapper.Pipelines.AfterRequest.Invoke(context);
                Write(context.Response, listenerContext.Response);
            }
            catch (Exception)
            {
                listenerContext.Response.Abort(); // the host was stopped meanwhile, or the client left
            }
        }

        private Request ReadRequest(HttpListenerRequest listenerRequest)
        {
            var body = new MemoryStream();
            listenerRequest.InputStream.CopyTo(body);
            var path = Uri.UnescapeDataString(listenerRequest.Url.AbsolutePath);
            var basePath = baseUri.AbsolutePath.TrimEnd('/');
            if (basePath.Length > 0 && path.StartsWith(basePath, StringComparison.OrdinalIgnoreCase))
            {
                path = path.Substring(basePath.Length);
            }
            return new Request(listenerRequest.HttpMethod, Route.Normalise(path), listenerRequest.Url.Query, listenerRequest.Headers, body.ToArray());
        }

        private Response Dispatch(NancyContext context)
        {
            var request = context.Request;
            if (string.Equals(request.Method, "GET", StringComparison.OrdinalIgnoreCase))
            {
                foreach (var convention in bootstrapper.Conventions.StaticContentsConventions)
                {
                    var file = convention(context, AppDomain.CurrentDomain.BaseDirectory);
                    if (file != null)
                    {
                        return file;
                    }
                }
            }

            if (string.Equals(request.Method, "OPTIONS", StringComparison.OrdinalIgnoreCase))
            {
                var methods = bootstrapper.Routes.Where(r => string.Equals(r.Key.Path, request.Path, StringComparison.OrdinalIgnoreCase))
                    .Select(r => r.Key.Method).Distinct().ToList();
                return methods.Count == 0 ? new Response { StatusCode = 404 } : new Response().WithHeader("Allow", string.Join(", ", methods));
            }

            var match = bootstrapper.Routes.FirstOrDefault(r => r.Key.Matches(request.Method, request.Path));
            if (match.Key == null)
            {
                return new Response { StatusCode = 404 };
            }

            try
            {
                var module = (NancyModule)Activator.CreateInstance(match.Value);
                module.Context = context;
                var route = module.Routes.First(r => r.Matches(request.Method, request.Path));
                context.Response = Response.FromResult(route.Action(new DynamicDictionary()));
                module.After.Invoke(context);
                return context.Response;
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.TraceError($"Nancy: {request.Method} {request.Path} failed: {ex}");
                return new Response { StatusCode = 500 };
            }
        }

        private static void Write(Response response, HttpListenerResponse listenerResponse)
        {
            listenerResponse.StatusCode = response.StatusCode;
            if (response.ContentType != null)
            {
                listenerResponse.ContentType = response.ContentType;
            }
            foreach (var header in response.Headers)
            {
                listenerResponse.AddHeader(header.Key, header.Value);
            }
            listenerResponse.ContentLength64 = response.Contents.Length;
            listenerResponse.OutputStream.Write(response.Contents, 0, response.Contents.Length);
            listenerResponse.Close();
        }
    }
}
