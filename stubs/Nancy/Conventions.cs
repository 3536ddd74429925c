// Small working replacement for Nancy, written for this project: conventions, here the
// static content ones (files of a folder beside the program answered for GET requests).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Nancy.Conventions
{
    public class NancyConventions
    {
        internal NancyConventions()
        {
        }

        /// <summary>Each takes the request context and the program folder and answers a file, or null.</summary>
        public IList<Func<NancyContext, string, Response>> StaticContentsConventions { get; } = new List<Func<NancyContext, string, Response>>();
    }

    public static class StaticContentConventionBuilder
    {
        /// <summary>Answers requestedPath/x with contentPath/x under the program folder; no extensions listed means any.</summary>
        public static Func<NancyContext, string, Response> AddDirectory(string requestedPath, string contentPath = null, params string[] allowedExtensions)
        {
            return (context, rootPath) =>
            {
                var path = context.Request.Path;
                if (!path.StartsWith(requestedPath, StringComparison.OrdinalIgnoreCase))
                {
                    return null;
                }
                var relative = path.Substring(requestedPath.Length).TrimStart('/');
                var directory = Path.GetFullPath(Path.Combine(rootPath, contentPath ?? requestedPath.Trim('/')));
                var file = Path.GetFullPath(Path.Combine(directory, relative));
                if (relative.Length == 0 || !file.StartsWith(directory + Path.DirectorySeparatorChar) || !File.Exists(file))
                {
                    return null;
                }
                if (allowedExtensions != null && allowedExtensions.Length > 0
                    && !allowedExtensions.Any(e => string.Equals(e.TrimStart('.'), Path.GetExtension(file).TrimStart('.'), StringComparison.OrdinalIgnoreCase)))
                {
                    return null;
                }
                return new Response { ContentType = System.Web.MimeMapping.GetMimeMapping(file), Contents = File.ReadAllBytes(file) };
            };
        }
    }
}
