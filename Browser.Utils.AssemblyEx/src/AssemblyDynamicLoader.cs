/*
 * Creates child application domains under unique friendly names and loads assemblies into them.
 * AssemblyDynamicLoader builds a domain, creates a RemoteLoader proxy inside it and asks that
 * proxy to load the listed assemblies, so later reflective calls run in the child domain.
 * DomainExtensionHost builds a shadow-copying domain, loads assemblies into it by name, and finds
 * types there by full-name prefix to create instances or call public static methods. Each class
 * keeps its own static list of friendly names in use: a name is added when its domain is created
 * and removed by UnloadAppDomain, which the constructors also call when loading fails.
 */
using Browser.Utils.SysCommon;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Security.Policy;
using System.Text;

namespace Browser.Utils.AssemblyEx
{
    /// <summary>
    /// 动态程序集跨域加载
    /// </summary>
    public class AssemblyDynamicLoader
    {
        /// <summary>
        /// Friendly names of domains this class has created and not yet unloaded. The list is
        /// shared by every instance and is separate from the list in DomainExtensionHost, so the
        /// same name can be taken once in each class.
        /// </summary>
        private static List<string> domainFriendlyNames = new List<string>();
        private AppDomain domain;
        private string _FriendlyName = null;

        public RemoteLoader Remoter;

        public AssemblyDynamicLoader(string friendlyName, bool ShadowCopyFiles = false)
        {
            // A second loader whose name is still registered is rejected before any domain is
            // created.
            if (domainFriendlyNames.Contains(friendlyName))
            {
                throw new ArgumentException($"The friendlyName '{friendlyName}' has been created!");
            }
            // The bool is passed in its string form because AppDomainSetup.ShadowCopyFiles is a
            // string property.
            var setps = new AppDomainSetup() { ShadowCopyFiles = ShadowCopyFiles.ToString() };
            this.domain = AppDomain.CreateDomain(friendlyName, null, setps);
            _FriendlyName = friendlyName;
            domainFriendlyNames.Add(friendlyName);
        }
        public AssemblyDynamicLoader(string friendlyName, string[] assemblyFullNames, bool ShadowCopyFiles = false)
            : this(friendlyName, ShadowCopyFiles)
        {
            try
            {
                // RemoteLoader derives from MarshalByRefObject, so the object is constructed
                // inside the new domain and a proxy comes back. Its type is found through the full
                // name of the assembly that contains this code.
                this.Remoter = (RemoteLoader)domain.CreateInstanceAndUnwrap(Assembly.GetExecutingAssembly().GetName().FullName, typeof(RemoteLoader).FullName);
                this.Remoter.LoadAssemblies(assemblyFullNames);
            }
            catch
            {
                // Unloading here also frees the friendly name, so the same name can be used again
                // after a failed load; the original exception is then rethrown.
                UnloadAppDomain();
                throw;
            }
        }

        public void UnloadAppDomain()
        {
            AppDomain.Unload(this.domain);
            domainFriendlyNames.Remove(_FriendlyName);
        }
    }

    /// <summary>
    /// Unlike AssemblyDynamicLoader, this class creates no remote proxy. Its lookups run in the
    /// calling domain over the Assembly objects that domain.GetAssemblies returns.
    /// </summary>
    public class DomainExtensionHost
    {
        private static List<string> domainFriendlyNames = new List<string>();
        private AppDomain domain;
        private string _FriendlyName = null;
        private Dictionary<string, object> ExtensionInstances = new Dictionary<string, object>();
        private DomainExtensionHost(string friendlyName)
        {
            if (domainFriendlyNames.Contains(friendlyName))
            {
                throw new ArgumentException($"The friendlyName '{friendlyName}' has been created!");
            }
            // Shadow copying is always on for this class.
            var setps = new AppDomainSetup() { ShadowCopyFiles = "true" };
            this.domain = AppDomain.CreateDomain(friendlyName, null, setps);
            _FriendlyName = friendlyName;
            domainFriendlyNames.Add(friendlyName);
        }


        public DomainExtensionHost(string friendlyName, string assemblyFullName)
            : this(friendlyName)
        {
            try
            {
                LoadAssemblies(new string[] { assemblyFullName });
            }
            catch
            {
                UnloadAppDomain();
                throw;
            }
        }

        public DomainExtensionHost(string friendlyName, string[] assemblyFullNames)
            : this(friendlyName)
        {
            try
            {
                LoadAssemblies(assemblyFullNames);
            }
            catch
            {
                UnloadAppDomain();
                throw;
            }
        }

        public void UnloadAppDomain()
        {
            ExtensionInstances.Clear();
            AppDomain.Unload(this.domain);
            domainFriendlyNames.Remove(_FriendlyName);
            GC.Collect();
        }

        /// <summary>
        /// Loads each name in order. If one throws, the remaining names are not loaded and no log
        /// line is written, and the public constructors then unload the domain.
        /// </summary>
        private void LoadAssemblies(string[] assemblyFullNames)
        {
            System.Text.StringBuilder res = new System.Text.StringBuilder();
            foreach (var item in assemblyFullNames)
            {
                res.Append(item);
                res.Append("，");
                this.domain.Load(item);
            }
            // One line lists every name, each followed by a full-width comma, e.g. 'A，B，' for two
            // names.
            LogManager.WriteLogEx( LOGLEVEL.INFO, "加载外部动态库：" + res.ToString());
        }

        /// <summary>
        /// 加载程序集创建对象实例
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="assemblyFullName"></param>
        /// <param name="args"></param>
        /// <returns></returns>
        public T CreateInstance<T>(string assemblyFullName, params object[] args) where T : class
        {
            // The prefix passed as assemblyFullName is compared with each type's full name, not
            // with an assembly name, so 'Ns.Foo' also matches 'Ns.FooBar'. The first assignable
            // type in assembly and type order wins.
            var cls = (from x in domain.GetAssemblies()
                  .SelectMany(x => x.GetTypes())
                       where x.FullName.StartsWith(assemblyFullName) &&
                       typeof(T).IsAssignableFrom(x)
                       select x).FirstOrDefault();

            // The object is created in the calling domain, with args matched to a public
            // constructor. If no type matched, cls is null and Activator.CreateInstance throws
            // ArgumentNullException.
            return Activator.CreateInstance(cls, args) as T;
        }

        /// <summary>
        /// 调用静态方法
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="assemblyFullName"></param>
        /// <param name="functionName"></param>
        /// <param name="prams"></param>
        /// <returns></returns>
        public object InvokeStaticMethod<T>(string assemblyFullName, string functionName, params object[] prams) where T : class
        {
            var cls = (from x in domain.GetAssemblies()
                      .SelectMany(x => x.GetTypes())
                       where x.FullName.StartsWith(assemblyFullName) &&
                       typeof(T).IsAssignableFrom(x)
                       select x).FirstOrDefault();

            if (cls != null)
            {
                return cls.InvokeMember(functionName, BindingFlags.InvokeMethod |
                    BindingFlags.Static |
                  BindingFlags.Public, null, null, prams);

            }
            else
            {
                throw new TypeLoadException(string.Format("Cannot find type like '{0}' action", assemblyFullName));
            }
        }
    }
}
