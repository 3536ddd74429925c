// Small working replacement for Nancy, written for this project: finds the modules.
// Like Nancy it looks at the loaded assemblies and at the assemblies beside the program that
// reference Nancy (a module assembly the program never names is found this way too).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace Nancy.Extensions
{
    internal static class ModuleScanner
    {
        public static IEnumerable<Type> ModuleTypes(Func<Assembly, bool> isIgnored)
        {
            var nancyName = typeof(NancyModule).Assembly.GetName().Name;
            var assemblies = AppDomain.CurrentDomain.GetAssemblies().Where(a => !a.IsDynamic).ToList();
            var loaded = new HashSet<string>(assemblies.Select(a => a.FullName));

            var baseDirectory = AppDomain.CurrentDomain.BaseDirectory;
            foreach (var file in Directory.GetFiles(baseDirectory, "*.dll").Concat(Directory.GetFiles(baseDirectory, "*.exe")))
            {
                try
                {
                    if (loaded.Contains(AssemblyName.GetAssemblyName(file).FullName))
                    {
                        continue;
                    }
                    if (Assembly.ReflectionOnlyLoadFrom(file).GetReferencedAssemblies().Any(r => r.Name == nancyName))
                    {
                        var assembly = Assembly.LoadFrom(file);
                        if (loaded.Add(assembly.FullName))
                        {
                            assemblies.Add(assembly);
                        }
                    }
                }
                catch (Exception)
                {
                    // not a .NET assembly, or one that cannot be read: it holds no module
                }
            }

            return assemblies
                .Where(a => a.GetReferencedAssemblies().Any(r => r.Name == nancyName) && !isIgnored(a))
                .SelectMany(TypesOf)
                .Where(t => typeof(NancyModule).IsAssignableFrom(t) && !t.IsAbstract && t.GetConstructor(Type.EmptyTypes) != null)
                .ToList();
        }

        private static IEnumerable<Type> TypesOf(Assembly assembly)
        {
            try
            {
                return assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException ex)
            {
                return ex.Types.Where(t => t != null);
            }
        }
    }
}
