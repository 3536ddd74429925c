/*
 * Finds action classes in plugin DLLs and creates or invokes them by reflection in the current
 * domain. A host first loads every file that matches a pattern from the given directories. It then
 * scans all loaded assemblies whose name starts with a filter prefix and keeps the non-abstract
 * types marked with ActionExtensionAttribute, ordered by full name. Each kept attribute is filled
 * with its type's full name, short name and Type, and the list becomes the host's lookup table:
 * exact full name for CreateAction, GetActionType and the static helpers, name prefix for
 * CreateActionByNs, and route suffix for QueryAction. ActionInstance is a lazily built host over
 * the ActionExtension subfolders, and InvokeAction routes through it; HostInstances holds further
 * hosts, each over one DLL in the directory from ProcessUtil.GetCurExePath.
 */
using Browser.Utils.SysCommon;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.IO;

namespace Browser.Utils.AssemblyEx
{
    /// <summary>
    /// 动态扩展模块宿主
    /// </summary>
    public class ExtensionHost
    {
        /// <summary>
        /// Resolved from the working directory when the type is initialised, so a later change to
        /// Environment.CurrentDirectory does not move it.
        /// </summary>
        public static readonly string ActionExtensionPath = Path.Combine(
            Environment.CurrentDirectory,
            "ActionExtension"
        );


        #region 实例化
        private static readonly object lockObj = new object();
        private static ExtensionHost instance;
        /// <summary>
        /// 实例化插件宿主
        /// </summary>
        public static ExtensionHost ActionInstance
        {
            get
            {
                // Double-checked lock: the outer test skips locking once the host exists, and the
                // inner test stops two threads that both saw null from each building a host.
                if (instance == null)
                {
                    lock (lockObj)
                    {
                        // Only the immediate subfolders of ActionExtension are searched, not the
                        // folder itself. File names must match the namespace of IActionExtension
                        // followed by '.*.dll', and that namespace also filters assemblies. If the
                        // folder is missing, GetDirectories throws, instance stays null and the
                        // next access tries again.
                        if (instance == null)
                            instance = new ExtensionHost(
                                Directory.GetDirectories(ActionExtensionPath),
                                typeof(IActionExtension).Namespace + ".*.dll",
                                typeof(IActionExtension).Namespace);
                    }
                }
                return instance;
            }
        }

        /// <summary>
        /// Filled once by the constructor; every lookup below scans it linearly in full-name order.
        /// </summary>
        private List<ActionExtensionAttribute> actionExtensions;
        /// <summary>
        /// 动作扩展
        /// </summary>
        public List<ActionExtensionAttribute> ActionExtensions
        {
            get { return actionExtensions; }
        }

        /// <summary>
        /// 调用导出的action接口
        /// </summary>
        /// <param name="actionName">js输入的action名称</param>
        /// <param name="argument">参数</param>
        /// <returns></returns>
        public static ActionResult InvokeAction(string actionName, object argument)
        {
            ActionExtensionAttribute attr;
            // Matching is by route suffix, so the action with the longest class name ending the
            // route wins; ties go to the earliest by full type name.
            IActionExtension action = ExtensionHost.ActionInstance.QueryAction<IActionExtension>(actionName, out attr);
            // Null here means that no registered action name ends actionName.
            if (action == null)
            {
                throw new Exception("找不到对象" + actionName + "。");
            }
            // A new action object is created for every call; nothing is kept between invocations.
            return action.Execute(argument);
        }
        #endregion
        /// <summary>
        /// Instances cached under caller-chosen names for InvokeMethod.
        /// </summary>
        private Dictionary<string, object> ExtensionInstances = new Dictionary<string, object>();
        public ExtensionHost(string actionDir,
            string actionPattern, string filterNamespace)
        {
            this.actionExtensions = LoadExternalActions(new string[] { actionDir }, actionPattern, filterNamespace);
        }
        public ExtensionHost(string[] actionDirs,
            string actionPattern, string filterNamespace)
        {
            this.actionExtensions = LoadExternalActions(actionDirs, actionPattern, filterNamespace);
        }

        /// <summary>
        /// 调用实例方法
        /// </summary>
        /// <param name="name"></param>
        /// <param name="method"></param>
        /// <param name="actionId"></param>
        /// <param name="prams"></param>
        /// <returns></returns>
        public object InvokeMethod(string name, string method, string actionId = "", params object[] prams)
        {
            object instance = null;
            // The first call for a name creates an instance from actionId and caches it. Later
            // calls with that name reuse it and ignore actionId. For a name that is not cached,
            // the default empty actionId matches no full type name, so CreateAction throws
            // TypeLoadException.
            if (this.ExtensionInstances.ContainsKey(name))
            {
                instance = this.ExtensionInstances[name];
            }
            else
            {
                instance = CreateAction(actionId);
                // Add runs only after creation succeeds, so a failed creation leaves no entry.
                this.ExtensionInstances.Add(name, instance);
            }


            // Only public instance methods are considered, and the overload is chosen from the
            // runtime types of prams.
            return instance.GetType().InvokeMember(method, BindingFlags.InvokeMethod |
             BindingFlags.Public |
             BindingFlags.Instance, null, instance, prams);
        }
        /// <summary>
        /// 调用静态方法
        /// </summary>
        /// <param name="actionId"></param>
        /// <param name="method"></param>
        /// <param name="prams"></param>
        /// <returns></returns>
        public object InvokeStaticMethod(string actionId, string method, params object[] prams)
        {
            // OptionalParamBinding lets callers leave out trailing optional parameters, e.g. f(int
            // a, int b = 2) can be called with a single argument.
            return GetActionType(actionId).InvokeMember(method, BindingFlags.InvokeMethod |
                 BindingFlags.Static |
                 BindingFlags.OptionalParamBinding | //可选命名参数
                 BindingFlags.Public, null, null, prams);
        }
        public object InvokeStaticMethod<T>(string actionNs, string name, params object[] prams)
            where T : class
        {
            // Takes the first attribute whose full type name starts with actionNs and whose type
            // is assignable to T. Because the list is sorted, that is the alphabetically first
            // such type.
            ActionExtensionAttribute attr = ActionExtensions.Where(x => x.ActionId.StartsWith(actionNs) && typeof(T).IsAssignableFrom(x.ActionType)).FirstOrDefault();
            if (attr != null)
            {
                return attr.ActionType.InvokeMember(name, BindingFlags.InvokeMethod |
                    BindingFlags.Static |
                  BindingFlags.Public, null, null, prams);

            }
            else
            {
                throw new TypeLoadException(string.Format("Cannot create instance like '{0}' action", actionNs));
            }
        }
        /// <summary>
        /// With setValue true the property is set and null is returned; otherwise its value is
        /// returned. Passing the Type as target has no effect for a static member. An unknown name
        /// makes GetProperty return null, so the call throws NullReferenceException.
        /// </summary>
        public object InvokeStaticProperty(string actionId, string name, object val = null, bool setValue = false)
        {
            Type type = GetActionType(actionId);

            if (setValue)
            {
                type.GetProperty(name).SetValue(type, val);
            }
            else
            {
                return type.GetProperty(name).GetValue(type);
            }
            return null;
        }
        /// <summary>
        /// Same pattern as InvokeStaticProperty, for public static fields.
        /// </summary>
        public object InvokeStaticField(string actionId, string name, object val = null, bool setValue = false)
        {
            Type type = GetActionType(actionId);

            if (setValue)
            {
                type.GetField(name).SetValue(type, val);
            }
            else
            {
                return type.GetField(name).GetValue(type);
            }
            return null;
        }
        public Type GetActionType(string actionId)
        {
            // Exact, case-sensitive match on the type's full name; no match throws
            // TypeLoadException.
            ActionExtensionAttribute attr = ActionExtensions.Where(x => x.ActionId == actionId).FirstOrDefault();
            if (attr != null)
            {
                return attr.ActionType;
            }
            else
            {
                throw new TypeLoadException(string.Format("Cannot create instance of '{0}' action", actionId));
            }
        }

        #region 私有实现
        /// <summary>
        /// Builds the action table. Types whose attribute cannot be read are skipped silently by
        /// the empty catch.
        /// </summary>
        private List<ActionExtensionAttribute> LoadExternalActions(string[] actionDirs,
            string actionPattern, string filterNamespace)
        {
            var types = GetExternalActions(actionDirs, actionPattern, filterNamespace);

            var extensions = new List<ActionExtensionAttribute>();
            foreach (var each in types)
            {
                try
                {
                    // inherit is false, so only an attribute declared on the type itself counts,
                    // not one on a base class.
                    var attr = each.GetCustomAttribute(typeof(ActionExtensionAttribute), false)
                         as ActionExtensionAttribute;

                    if (attr != null)
                    {
                        // The attribute object returned above is the one stored, so these values
                        // stay with it. ActionName is the short class name that QueryAction
                        // matches against routes.
                        attr.ActionId = each.FullName;
                        attr.ActionName = each.Name;
                        attr.ActionType = each;
                        extensions.Add(attr);
                    }
                }
                catch (Exception) { }
            }

            return extensions;
        }
        /// <summary>
        /// 获取应用程序已加载的Assembly以及扩展目录下的程序集
        /// </summary>
        /// <param name="actionDirs">程序集扩展目录</param>
        /// <param name="actionPattern">程序集过滤</param>
        /// <param name="filterNamespace">程序集命名空间过滤</param>
        /// <returns></returns>
        private IEnumerable<Type> GetExternalActions(string[] actionDirs,
            string actionPattern, string filterNamespace)
        {
            // Collects file names for a single log line.
            System.Text.StringBuilder str = new System.Text.StringBuilder();
            foreach (var dir in actionDirs)
            {
                // GetFiles matches only the top level of each directory, and a missing directory
                // throws and aborts the whole host construction.
                foreach (var path in Directory.GetFiles(dir, actionPattern))
                {
                    str.Append(new FileInfo(path).Name);
                    str.Append("，");
                    // LoadFrom loads into the current domain, so these assemblies stay loaded for
                    // the life of the domain. The scan below then finds them together with every
                    // assembly that was already loaded.
                    Assembly.LoadFrom(path);//获取程序集扩展目录下的程序集
                }
            }
            LogManager.WriteLogEx( LOGLEVEL.INFO, "加载外部动态库：" + str.ToString());
            // The filter is a prefix of the assembly full name, which begins with the simple name,
            // so 'Browser.TaxEx' also admits an assembly named 'Browser.TaxExtra'. Sorting by full
            // name makes the first-match lookups below give the same result on every run.
            return AppDomain.CurrentDomain.GetAssemblies()//获取应用程序下所有已加载的Assembly
                .Where(x => x.FullName.StartsWith(filterNamespace))
                .SelectMany(x => x.GetTypes()).Where(x => !x.IsAbstract).OrderBy(x => x.FullName);
        }

        /// <summary>
        /// Creates an object of the type registered under the exact full name, passing args to a
        /// matching public constructor.
        /// </summary>
        public object CreateAction(string actionId, params object[] args)
        {
            ActionExtensionAttribute attr = ActionExtensions.Where(x => x.ActionId == actionId).FirstOrDefault();
            if (attr != null)
                return Activator.CreateInstance(attr.ActionType, args);
            else
                throw new TypeLoadException(string.Format("Cannot create instance of '{0}' action", actionId));
        }

        /// <summary>
        /// 根据name创建action（返回指定类型实例）
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="actionId">action的id</param>
        /// <returns></returns>
        public T CreateAction<T>(string actionId, params object[] args) where T : class
        {
            // Because assignability to T is part of the filter, the as-cast below cannot yield
            // null for a found type.
            ActionExtensionAttribute attr = ActionExtensions.Where(x => x.ActionId == actionId && typeof(T).IsAssignableFrom(x.ActionType)).FirstOrDefault();

            if (attr != null)
            {
                return Activator.CreateInstance(attr.ActionType, args) as T;
            }
            else
            {
                throw new TypeLoadException(string.Format("Cannot create instance of '{0}' action", actionId));
            }
        }

        public T CreateActionByNs<T>(string actionNs, params object[] args) where T : class
        {
            // Prefix match on the full type name, e.g. 'A.B' selects whichever of 'A.B.C' and
            // 'A.BX' comes first in name order and is assignable to T.
            ActionExtensionAttribute attr = ActionExtensions.Where(x => x.ActionId.StartsWith(actionNs) && typeof(T).IsAssignableFrom(x.ActionType)).FirstOrDefault();

            if (attr != null)
            {
                return Activator.CreateInstance(attr.ActionType, args) as T;
            }
            else
            {
                throw new TypeLoadException(string.Format("Cannot create instance of '{0}' action", actionNs));
            }
        }


        /// <summary>
        /// 根据name查找到action类并成功创建
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="route"></param>
        /// <returns></returns>
        public T QueryAction<T>(string route, out ActionExtensionAttribute actionExtensionAttribute) where T : class
        {
            // No separator is required before the name, so a route 'tool/Reprint' also matches a
            // class named Print.
            ActionExtensionAttribute match = null;
            foreach (ActionExtensionAttribute attr in ActionExtensions)
            {
                // Case-insensitive suffix test: a route "x/Print" matches a class named Print, and
                // the longest matching class name is preferred over shorter ones such as "nt".
                if (route.EndsWith(attr.ActionName, StringComparison.OrdinalIgnoreCase)
                    && (match == null || attr.ActionName.Length > match.ActionName.Length))
                {
                    match = attr;
                }
            }
            if (match != null)
            {
                actionExtensionAttribute = match;
                // The chosen type must also be assignable to T; if it is not, CreateAction<T>
                // throws TypeLoadException instead of returning null.
                return CreateAction<T>(match.ActionId);
            }
            actionExtensionAttribute = null;
            return null;
        }
        #endregion
    }

    /// <summary>
    /// Lazily built hosts, each scanning one named DLL and keeping types from assemblies whose
    /// names start with the matching prefix. If construction throws, the field stays null and the
    /// next access tries again.
    /// </summary>
    public class HostInstances
    {

        private static ExtensionHost taxCommonHost;
        public static ExtensionHost TaxCommonHost
        {
            get {
                if (taxCommonHost == null) {
                    taxCommonHost = new ExtensionHost(
                                    ProcessUtil.GetCurExePath(),
                                    "Browser.TaxCommon.dll",
                                    "Browser.TaxCommon");
                }
                return taxCommonHost;
            }
        }

        private static ExtensionHost taxExHost;
        public static ExtensionHost TaxExHost
        {
            get
            {
                if (taxExHost == null)
                {
                    taxExHost = new ExtensionHost(
                                    ProcessUtil.GetCurExePath(),
                                    "Browser.TaxEx.dll",
                                    "Browser.TaxEx");
                }
                return taxExHost;
            }
        }

        private static ExtensionHost taxBrowserUIHost;
        public static ExtensionHost TaxBrowserUIHost {
            get {
                if (taxBrowserUIHost == null) {
                    taxBrowserUIHost = new ExtensionHost(
                                    ProcessUtil.GetCurExePath(),
                                    "Browser.TaxBrowserUI.dll",
                                    "Browser.TaxBrowserUI");
                }
                return taxBrowserUIHost;
            }
        }

        private static ExtensionHost yctaxBrowserUIHost;
        public static ExtensionHost YCTaxBrowserUIHost {
            get {
                if (yctaxBrowserUIHost == null) {
                    yctaxBrowserUIHost = new ExtensionHost(
                                    ProcessUtil.GetCurExePath(),
                                    "Browser.YCTaxBrowserUI.dll",
                                    "Browser.YCTaxBrowserUI");
                }
                return yctaxBrowserUIHost;
            }
        }

        private static ExtensionHost rPAActicityHost;
        public static ExtensionHost RPAActicityHost
        {
            get {
                if (rPAActicityHost == null) {
                    rPAActicityHost = new ExtensionHost(
                                    ProcessUtil.GetCurExePath(),
                                    "Browser.RPA.Activities.dll",
                                    "Browser.RPA.Activities");
                }
                return rPAActicityHost;
            }
        }
    }
}
