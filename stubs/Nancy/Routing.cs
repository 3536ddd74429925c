// Small working replacement for Nancy, written for this project: one registered route.
using System;

namespace Nancy.Routing
{
    internal class Route
    {
        public Route(string method, string path, Func<dynamic, object> action)
        {
            Method = method;
            Path = path;
            Action = action;
        }

        public string Method { get; }

        public string Path { get; }

        public Func<dynamic, object> Action { get; }

        /// <summary>Nancy matches paths without case and without the trailing or doubled slashes.</summary>
        public bool Matches(string method, string path)
        {
            return string.Equals(Method, method, StringComparison.OrdinalIgnoreCase)
                && string.Equals(Path, path, StringComparison.OrdinalIgnoreCase);
        }

        public static string Normalise(string path)
        {
            return "/" + string.Join("/", (path ?? "").Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries));
        }
    }
}
