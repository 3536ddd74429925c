/*
 * Runs a self-hosted Nancy HTTP server on a given URL and port and can block the thread that
 * starts it. HttpServer builds the address and creates a NancyHost with a Bootstrap that can leave
 * named assemblies out of auto-registration. When isWait is set, a ManualResetEvent makes Start
 * block until Stop is called from another thread. Bootstrap adds permissive CORS headers to every
 * response and serves static files from a Views folder at the site root.
 */
using System;
using System.Collections.Generic;
using System.Linq;

    using Nancy;
using Nancy.Hosting.Self;
using Nancy.ViewEngines;

using Browser.Utils.SysCommon;
using System.Reflection;
using Nancy.ViewEngines.SuperSimpleViewEngine;
using Nancy.Extensions;
using Nancy.Conventions;
using Nancy.Bootstrapper;
using Nancy.TinyIoc;

namespace Browser.Utils.HttpHost
{
    public class HttpServer
    {
        /// <summary>
        /// Created only when isWait is true, and Start and Stop use it only under that same flag.
        /// </summary>
        private readonly System.Threading.ManualResetEvent signal;

        /// <summary>
        /// Nancy通信Host
        /// </summary>
        private NancyHost _NancyHost;

        /// <summary>
        /// 服务器绑定的URI地址
        /// </summary>
        private Uri _Uri;
        /// <summary>
        /// 是否阻塞当前线程。
        /// </summary>
        private bool _IsWait;

        /// <summary>
        /// 构造HTTP的Host对象
        /// </summary>
        /// <param name="url">URL</param>
        /// <param name="port">端口</param>
        /// <param name="isWait">是否阻塞</param>
        /// <param name="ignoredAssembliesNames"></param>
        public HttpServer(string url, int port, bool isWait = true, string[] ignoredAssembliesNames = null)
        {
            _IsWait = isWait;
            _Uri = new Uri($"{url}:{port}/");
            _NancyHost = new NancyHost(_Uri, new Bootstrap(ignoredAssembliesNames));
            if (_IsWait)
            {
                signal = new System.Threading.ManualResetEvent(false);
            }
        }

        /// <summary>
        /// 添加忽略的类库
        /// </summary>
        /// <param name="assemblies"></param>
        public static void AddIgnoreAssemblies(params Assembly[] assemblies)
        {

            foreach (Assembly asm in assemblies)
            {
                // Adds to a static list shared across the whole process, not to this instance.
                ResourceViewLocationProvider.Ignore.Add(asm);
            }
        }

        /// <summary>
        /// The body is empty, so calling this has no effect.
        /// </summary>
        [Obsolete("2.0.0版本未发现此设置")]
        public static void SetScanAssemblies(params string[] assemblyNames)
        {
        }

        /// <summary>
        /// 启动服务器
        /// </summary>
        public void Start(string runlog)
        {
            _NancyHost.Start();
            LogManager.WriteLogEx(LOGLEVEL.INFOR, $"{runlog}," + _Uri.ToString());
            //阻塞线程
            if (_IsWait)
            {
                // The calling thread stays here until Stop signals the event, so with isWait, Stop
                // has to be called on another thread.
                signal.WaitOne();
            }
        }

        /// <summary>
        /// 停止服务器
        /// </summary>
        public void Stop()
        {
            _NancyHost.Stop();
            LogManager.WriteLogEx(LOGLEVEL.INFOR, "停止采集器," + _Uri.ToString());
            //结束阻塞
            if (_IsWait)
            {
                signal.Set();
            }
        }
    }

    /// <summary>
    /// 启动程序注册接口
    /// </summary>
    public class Bootstrap : DefaultNancyBootstrapper
    {
        private readonly string[] ignoredAssembliesNames;
        /// <summary>
        /// Null keeps Nancy's default ignore rules; otherwise each entry is an assembly name later
        /// passed to Assembly.Load.
        /// </summary>
        public Bootstrap(string[] assemblyNames = null)
        {
            ignoredAssembliesNames = assemblyNames;
        }

        protected override void ApplicationStartup(TinyIoCContainer container, IPipelines pipelines)
        {
            // Every response gets Access-Control-Allow-Origin "*" with the listed methods and
            // headers, so browser pages from any origin can call the server.
            pipelines.AfterRequest += (ctx) => { ctx.Response.WithHeader("Access-Control-Allow-Origin", "*").WithHeader("Access-Control-Allow-Methods", "POST,GET,OPTIONS").WithHeader("Access-Control-Allow-Headers", "Accept, Origin, Content-type"); };
        }

        protected override IEnumerable<Func<Assembly, bool>> AutoRegisterIgnoredAssemblies
        {
            get
            {
                if (ignoredAssembliesNames == null)
                {
                    return base.AutoRegisterIgnoredAssemblies;
                }
                // For each scanned assembly, every configured name is loaded again and compared by
                // reference, and a match keeps that assembly out of auto-registration.
                return base.AutoRegisterIgnoredAssemblies.Concat(new[] { (Func<Assembly, bool>)(assembly => ignoredAssembliesNames.Any(asm => assembly == Assembly.Load(asm))) });
            }
        }

        protected override void ConfigureConventions(NancyConventions nancyConventions)
        {
            base.ConfigureConventions(nancyConventions);
            // Maps request paths under "/" to files in the Views directory.
            nancyConventions.StaticContentsConventions.Add(StaticContentConventionBuilder.AddDirectory("/", "Views", new string[] { }));
        }
    }
}
