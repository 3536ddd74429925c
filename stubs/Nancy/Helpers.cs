// Small working replacement for Nancy, written for this project: URL encoding helpers.
using System.Net;

namespace Nancy.Helpers
{
    public static class HttpUtility
    {
        /// <summary>Form URL encoding of the UTF-8 bytes (a space becomes '+').</summary>
        public static string UrlEncode(string str) => WebUtility.UrlEncode(str);
    }
}
