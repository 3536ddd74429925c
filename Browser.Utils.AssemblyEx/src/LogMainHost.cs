/*
 * Supplies both ends of cross-domain calls. LogMainHost lives in the host domain and is handed to
 * child domains as an IMainHost, and its log methods write through LogManager there. RemoteLoader
 * is created inside a child domain, loads assemblies into it and makes reflective calls there,
 * finding types by prefix of their full name. It catches exceptions so that failures come back as
 * null or false and, once SetLogHost has been called, also as an error logged through the host. A
 * static cache lets callers create an object once under a key and then call its methods and
 * properties across the boundary.
 */
using Browser.Utils.AssemblyEx.CrossDomain;
using Browser.Utils.SysCommon;
using Browser.Utils.SysCommon.ObjEx;
using System;
using System.Linq;
using System.Reflection;

namespace Browser.Utils.AssemblyEx
{
    /// <summary>
    /// 跨域日志接口
    /// </summary>
    public class LogMainHost : MarshalByRefObject, IMainHost
    {
        /// <summary>
        /// When true, InitializeLifetimeService returns null, which gives the remoting lease no
        /// expiry, so proxies to this object in other domains stay valid. Otherwise the default
        /// lease applies.
        /// </summary>
        bool _NoDestroy = false;
        public LogMainHost() : base() { }

        public LogMainHost(bool noDestroy) : base()
        {
            this._NoDestroy = noDestroy;
        }

        public override object InitializeLifetimeService()
        {
            if (_NoDestroy)
                return null;
            return base.InitializeLifetimeService();
        }

        /// <summary>
        /// Returns null unless a subclass overrides it; method and args are not used here.
        /// </summary>
        public virtual object CallBack(string method, params object[] args)
        {
            return null;
        }

        /// <summary>
        /// 错误日志回调
        /// </summary>
        /// <param name="error"></param>
        public void LogError(string error)
        {
            // Runs in the domain that created this object, even when it is called through a proxy
            // from a child domain.
            LogManager.WriteLevelLog(LOGLEVEL.ERROR, error);
        }

        public void LogInfo(string info)
        {
            LogManager.WriteLevelLog(LOGLEVEL.INFO, info);
        }

        public void LogDebug(string msg)
        {
            LogManager.WriteLevelLog(LOGLEVEL.DEBUG, msg);
        }
    }

    /// <summary>
    /// Created in a child domain through CreateInstanceAndUnwrap, so every member below runs in
    /// that domain. Arguments and results must be serializable or MarshalByRefObject to cross back.
    /// </summary>
    public class RemoteLoader : MarshalByRefObject
    {
        public RemoteLoader()
        {
            
        }
        /// <summary>
        /// Null until SetLogHost is called; until then the ?. calls below drop error messages
        /// instead of throwing.
        /// </summary>
        private IMainHost MainHost { get; set; }
        public void SetLogHost(IMainHost mainHost)
        {
            this.MainHost = new MainHostContainer(mainHost);
        }
        /// <summary>
        /// 需要预先加载命名空间域的程序集比较好
        /// </summary>
        /// <param name="assemblyFullNames"></param>
        public void LoadAssemblies(string[] assemblyFullNames)
        {
            // The handler reports this domain's unhandled exceptions to the host, and it can log
            // only after SetLogHost has supplied one.
            AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;
            System.Text.StringBuilder res = new System.Text.StringBuilder();
            foreach (var item in assemblyFullNames)
            {
                res.Append(item);
                res.Append("，");
                // Loads by assembly name in order; the first failure propagates to the caller and
                // leaves the remaining names unloaded.
                AppDomain.CurrentDomain.Load(item);
            }
        }

        private void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            // ex is null when the thrown object is not an Exception.
            Exception ex = e.ExceptionObject as Exception;
            MainHost?.LogError("子应用程序域异常：" + InstanceEx.ErrorDetail(ex));
        }

        /// <summary>
        /// 发射调用对象实例方法
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="assemblyFullName"></param>
        /// <param name="method"></param>
        /// <param name="typeArgs"></param>
        /// <param name="args"></param>
        /// <returns></returns>
        public object InvokeMethod<T>(string assemblyFullName, string method, object[] typeArgs, params object[] args)
        {
            try
            {
                // Picks the first type, in this domain's assembly and type order, whose full name
                // starts with the prefix and is assignable to T.
                Type type = AppDomain.CurrentDomain.GetAssemblies()
                    .SelectMany(x => x.GetTypes()).Where(x => x.FullName.StartsWith(assemblyFullName) &&
                    typeof(T).IsAssignableFrom(x)).FirstOrDefault();

                // A fresh instance is created on every call, with typeArgs as constructor
                // arguments, and is dropped after the method returns. If no type matched, type is
                // null and the resulting NullReferenceException is caught below.
                return type.InvokeMember(method, System.Reflection.BindingFlags.InvokeMethod |
                         System.Reflection.BindingFlags.Public |
                         System.Reflection.BindingFlags.Instance,
                         null, Activator.CreateInstance(type, typeArgs), args);

            }
            catch (Exception e)
            {
                // Null is returned both on failure and for a method that itself returns null, so
                // the result alone does not tell them apart.
                MainHost?.LogError("子域内部InvokeMethod异常：" + InstanceEx.ErrorDetail(e));
                return null;
            }
        }
        /// <summary>
        /// 发射调用静态类方法
        /// </summary>
        /// <param name="typeFullName"></param>
        /// <param name="method"></param>
        /// <param name="prams"></param>
        /// <returns></returns>
        public object InvokeStaticMethod(string typeFullName, string method, params object[] prams)
        {
            try
            {
                // There is no interface filter here, so the prefix can match any loaded type,
                // including framework types; e.g. 'System.IO.File' also matches
                // 'System.IO.FileInfo' if that type comes first.
                var tye = AppDomain.CurrentDomain.GetAssemblies()
                    .SelectMany(x => x.GetTypes()).Where(x => x.FullName.StartsWith(typeFullName)).FirstOrDefault();
                return tye.InvokeMember(method, System.Reflection.BindingFlags.InvokeMethod |
                    BindingFlags.Static |
                    BindingFlags.OptionalParamBinding | //可选命名参数
                  BindingFlags.Public, null, null, prams);
            }
            catch (Exception e)
            {
                MainHost?.LogError("子域内部InvokeStaticMethod异常：" + InstanceEx.ErrorDetail(e));
                return null;
            }
        }



        /// <summary>
        /// 发射调用静态类属性
        /// </summary>
        /// <param name="typeFullName"></param>
        /// <param name="name"></param>
        /// <param name="setValue"></param>
        /// <param name="val"></param>
        /// <returns></returns>
        public object InvokeStaticProperty(string typeFullName, string name, bool setValue = false, object val = null)
        {
            try
            {
                var tye = AppDomain.CurrentDomain.GetAssemblies()
                   .SelectMany(x => x.GetTypes()).Where(x => x.FullName.StartsWith(typeFullName)).FirstOrDefault();
                // Setting returns null and reading returns the property value. The Type passed as
                // target has no effect for a static property.
                if (setValue)
                {
                    tye.GetProperty(name).SetValue(tye, val);
                }
                else
                {
                    return tye.GetProperty(name).GetValue(tye);
                }
                return null;
            }
            catch (Exception e)
            {
                MainHost?.LogError("子域内部InvokeStaticProperty异常：" + InstanceEx.ErrorDetail(e));
                return null;
            }
        }
        /// <summary>
        /// 发射调用动态程序集类的对象实例的静态方法
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="assemblyFullName"></param>
        /// <param name="method"></param>
        /// <param name="prams"></param>
        /// <returns></returns>
        public object InvokeStaticMethod<T>(string assemblyFullName, string method, params object[] prams)
        {
            try
            {
                // Same as InvokeStaticMethod, but limited to types assignable to T.
                var tye = AppDomain.CurrentDomain.GetAssemblies()
                    .SelectMany(x => x.GetTypes()).Where(x => x.FullName.StartsWith(assemblyFullName)
                     && typeof(T).IsAssignableFrom(x)).FirstOrDefault();
                return tye.InvokeMember(method, System.Reflection.BindingFlags.InvokeMethod |
                    BindingFlags.Static |
                    BindingFlags.OptionalParamBinding | //可选命名参数
                  BindingFlags.Public, null, null, prams);
            }
            catch (Exception e)
            {
                MainHost?.LogError("子域内部InvokeStaticMethod<T>异常：" + InstanceEx.ErrorDetail(e));
                return null;
            }
        }

        /// <summary>
        /// 发射调用动态程序集类的对象实例的静态属性
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="assemblyFullName"></param>
        /// <param name="name"></param>
        /// <param name="setValue"></param>
        /// <param name="val"></param>
        /// <returns></returns>
        public object InvokeStaticProperty<T>(string assemblyFullName, string name, bool setValue = false, object val = null)
        {
            try
            {
                // Same as InvokeStaticProperty, but limited to types assignable to T.
                var tye = AppDomain.CurrentDomain.GetAssemblies()
                 .SelectMany(x => x.GetTypes()).Where(x => x.FullName.StartsWith(assemblyFullName)
                  && typeof(T).IsAssignableFrom(x)).FirstOrDefault();
                if (setValue)
                {
                    tye.GetProperty(name).SetValue(tye, val);
                }
                else
                {
                    return tye.GetProperty(name).GetValue(tye);
                }
                return null;
            }
            catch (Exception e)
            {
                MainHost?.LogError("子域内部InvokeStaticProperty<T>异常：" + InstanceEx.ErrorDetail(e));
                return null;
            }
        }
        /// <summary>
        /// Static, so it is shared by every RemoteLoader in this domain and discarded when the
        /// domain is unloaded. Keys are names chosen by callers.
        /// </summary>
        private static System.Collections.Generic.Dictionary<string, object> CacheInstances = new System.Collections.Generic.Dictionary<string, object>();
        /// <summary>
        /// 为K缓存对象实例
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="name"></param>
        /// <param name="assemblyFullName"></param>
        /// <param name="args"></param>
        /// <returns></returns>
        public bool CreateCacheInstance<T>(string name, string assemblyFullName, params object[] args)
        {
            try
            {
                // The type is resolved before the key check, so an existing key still costs a full
                // type scan.
                Type type = AppDomain.CurrentDomain.GetAssemblies()
                    .SelectMany(x => x.GetTypes()).Where(x => x.FullName.StartsWith(assemblyFullName) && typeof(T).IsAssignableFrom(x)).FirstOrDefault();

                // An existing key is left untouched and false is returned, the same result as a
                // failure; true means a new instance was stored. A missing type makes
                // CreateInstance throw, which is caught and yields false.
                if (!CacheInstances.ContainsKey(name))
                {
                    CacheInstances.Add(name, Activator.CreateInstance(type, args));
                    return true;
                }
            }
            catch (Exception e)
            {
                MainHost?.LogError("子域内部CreateCacheInstance异常：" + InstanceEx.ErrorDetail(e));
            }
            return false;
        }

        /// <summary>
        /// 调用对象实例属性（优先使用缓存的对象实例）
        /// </summary>
        /// <param name="name">缓存key名称或者程序集类名</param>
        /// <param name="setValue">是否设置值</param>
        /// <param name="val">值</param>
        /// <returns></returns>
        public object InvokeCacheInstanceProperty(string name, string pName, bool setValue = false, object val = null)
        {
            try
            {
                // An unknown key returns null without an error, as do a successful set and a
                // failed call.
                if (CacheInstances.ContainsKey(name))
                {
                    object obj = CacheInstances[name];

                    if (setValue)
                    {
                        obj.GetType().GetProperty(pName).SetValue(obj, val);
                    }
                    else
                    {
                        return obj.GetType().GetProperty(pName).GetValue(obj);
                    }
                }
                return null;
            }
            catch (Exception e)
            {
                MainHost?.LogError("子域内部InvokeCacheInstanceProperty异常：" + InstanceEx.ErrorDetail(e));
                return null;
            }
        }
        /// <summary>
        /// 调用对象实例方法
        /// </summary>
        /// <param name="name">缓存key名称或者程序集类名</param>
        /// <param name="method"></param>
        /// <param name="args"></param>
        /// <returns></returns>
        public object InvokeCacheInstanceMethod(string name, string method, params object[] args)
        {
            try
            {
                // The cached object is the target, so state set by earlier calls carries over to
                // later ones.
                if (CacheInstances.ContainsKey(name))
                {
                    return CacheInstances[name].GetType().InvokeMember(method, System.Reflection.BindingFlags.InvokeMethod |
                         System.Reflection.BindingFlags.Public |
                         System.Reflection.BindingFlags.Instance,
                         null, CacheInstances[name], args);
                }
            }
            catch (Exception e)
            {
                MainHost?.LogError("子域内部InvokeCacheInstanceMethod异常：" + InstanceEx.ErrorDetail(e));
            }
            return null;
        }
        /// <summary>
        /// 移除缓存对象实例
        /// </summary>
        /// <param name="name"></param>
        public void RemoveCacheInstance(string name)
        {
            // Only the cache reference is dropped; nothing is disposed, and an unknown key is
            // ignored.
            if (CacheInstances.ContainsKey(name))
            {
                CacheInstances.Remove(name);
            }
        }
        /// <summary>
        /// 检查是否实现了某个类型
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="assemblyFullName"></param>
        /// <returns></returns>
        public bool CheckImplementedType<T>(string assemblyFullName)
        {
            try
            {
                // True when at least one type in this domain has the prefix and is assignable to
                // T; a scan error is logged and reported as false.
                var tye = AppDomain.CurrentDomain.GetAssemblies()
                .SelectMany(x => x.GetTypes()).Where(x => x.FullName.StartsWith(assemblyFullName)
                 && typeof(T).IsAssignableFrom(x)).FirstOrDefault();
                return tye != null;
            }
            catch (Exception e)
            {
                MainHost?.LogError("子域内部CheckImplementedType异常：" + InstanceEx.ErrorDetail(e));
                return false;
            }
        }

        /// <summary>
        /// Null gives the lease no expiry, so the proxy held by the creating domain does not time
        /// out while the child domain lives.
        /// </summary>
        public override object InitializeLifetimeService()
        {
            return null;
        }
    }
}
