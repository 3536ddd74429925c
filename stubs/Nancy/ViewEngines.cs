// Small working replacement for Nancy, written for this project. This project renders no views,
// so these only hold what the host code sets.
using System.Collections.Generic;
using System.Reflection;

namespace Nancy.ViewEngines
{
    public static class ResourceViewLocationProvider
    {
        /// <summary>Assemblies whose embedded views are not looked up (no view is looked up here).</summary>
        public static IList<Assembly> Ignore { get; } = new List<Assembly>();
    }
}

namespace Nancy.ViewEngines.SuperSimpleViewEngine
{
    // The host file imports this namespace; nothing of it is used.
    internal static class NamespaceHolder
    {
    }
}
