// Small working replacement for Nancy, written for this project: the request a module reads
// (query, headers, body, form fields and uploaded files) and the context of one request.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;

namespace Nancy
{
    public class Request
    {
        private readonly byte[] body;

        internal Request(string method, string path, string query, NameValueCollection headers, byte[] body)
        {
            Method = method;
            Path = path;
            this.body = body ?? new byte[0];
            Body = new MemoryStream(this.body, false);
            Headers = new RequestHeaders(headers ?? new NameValueCollection());
            QueryValues = ParseUrlEncoded(query);

            var contentType = Headers["Content-Type"].FirstOrDefault() ?? "";
            if (contentType.StartsWith("application/x-www-form-urlencoded", StringComparison.OrdinalIgnoreCase))
            {
                Form = ParseUrlEncoded(BodyText);
            }
            else if (contentType.StartsWith("multipart/form-data", StringComparison.OrdinalIgnoreCase))
            {
                ParseMultipart(contentType);
            }
        }

        /// <summary>The query string as a dictionary: indexer by name (no case), enumerates its names, Values.</summary>
        public dynamic Query => QueryValues;

        public Stream Body { get; }

        public RequestHeaders Headers { get; }

        public IEnumerable<HttpFile> Files => files;

        internal DynamicDictionary QueryValues { get; }

        internal string Method { get; }

        internal string Path { get; }

        internal DynamicDictionary Form { get; private set; } = new DynamicDictionary();

        internal string ContentType => Headers["Content-Type"].FirstOrDefault() ?? "";

        internal string BodyText => Encoding.UTF8.GetString(body);

        private readonly List<HttpFile> files = new List<HttpFile>();

        private static DynamicDictionary ParseUrlEncoded(string text)
        {
            var result = new DynamicDictionary();
            foreach (var pair in (text ?? "").TrimStart('?').Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries))
            {
                var at = pair.IndexOf('=');
                var name = WebUtility.UrlDecode(at < 0 ? pair : pair.Substring(0, at));
                result.Set(name, at < 0 ? "" : WebUtility.UrlDecode(pair.Substring(at + 1)));
            }
            return result;
        }

        private void ParseMultipart(string contentType)
        {
            var boundary = contentType.Split(';').Select(p => p.Trim())
                .Where(p => p.StartsWith("boundary=", StringComparison.OrdinalIgnoreCase))
                .Select(p => p.Substring("boundary=".Length).Trim('"')).FirstOrDefault();
            if (string.IsNullOrEmpty(boundary))
            {
                return;
            }

            var marker = Encoding.ASCII.GetBytes("--" + boundary);
            var headerEnd = Encoding.ASCII.GetBytes("\r\n\r\n");
            var start = IndexOf(body, marker, 0);
            while (start >= 0)
            {
                var partStart = start + marker.Length + 2; // the CRLF after the boundary line
                var next = IndexOf(body, marker, partStart);
                if (next < 0)
                {
                    break;
                }
                var headersEnd = IndexOf(body, headerEnd, partStart);
                if (headersEnd > 0 && headersEnd < next)
                {
                    var partHeaders = Encoding.UTF8.GetString(body, partStart, headersEnd - partStart);
                    var dataStart = headersEnd + headerEnd.Length;
                    var data = new byte[Math.Max(0, next - 2 - dataStart)]; // the CRLF before the next boundary
                    Array.Copy(body, dataStart, data, 0, data.Length);

                    var name = HeaderParameter(partHeaders, "name");
                    var fileName = HeaderParameter(partHeaders, "filename");
                    if (fileName != null)
                    {
                        files.Add(new HttpFile(new MemoryStream(data, false)));
                    }
                    else if (name != null)
                    {
                        Form.Set(name, Encoding.UTF8.GetString(data));
                    }
                }
                start = next;
            }
        }

        private static string HeaderParameter(string partHeaders, string parameter)
        {
            foreach (var item in partHeaders.Split(new[] { ';', '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries))
            {
                var part = item.Trim();
                if (part.StartsWith(parameter + "=", StringComparison.OrdinalIgnoreCase))
                {
                    return part.Substring(parameter.Length + 1).Trim('"');
                }
            }
            return null;
        }

        private static int IndexOf(byte[] data, byte[] pattern, int from)
        {
            for (var i = Math.Max(0, from); i <= data.Length - pattern.Length; i++)
            {
                var j = 0;
                while (j < pattern.Length && data[i + j] == pattern[j])
                {
                    j++;
                }
                if (j == pattern.Length)
                {
                    return i;
                }
            }
            return -1;
        }
    }

    /// <summary>Names to string values, without case; enumerating it gives the names in the order they came.</summary>
    public class DynamicDictionary : IEnumerable<string>
    {
        private readonly Dictionary<string, string> values = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        internal DynamicDictionary()
        {
        }

        /// <summary>The value of a name, or null when the request has no such name.</summary>
        public dynamic this[string name] => name != null && values.TryGetValue(name, out var value) ? value : null;

        public IEnumerable<string> Values => values.Values;

        internal int Count => values.Count;

        internal IEnumerable<KeyValuePair<string, string>> Pairs => values;

        internal void Set(string name, string value) => values[name] = value;

        public IEnumerator<string> GetEnumerator() => values.Keys.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class RequestHeaders
    {
        private readonly NameValueCollection headers;

        internal RequestHeaders(NameValueCollection headers)
        {
            this.headers = headers;
        }

        /// <summary>The header's value as sent (commas inside it are kept), or nothing when absent.</summary>
        public IEnumerable<string> this[string name]
        {
            get
            {
                var value = headers[name];
                return value == null ? new string[0] : new[] { value };
            }
        }
    }

    /// <summary>A file uploaded in a multipart/form-data body.</summary>
    public class HttpFile
    {
        internal HttpFile(Stream value)
        {
            Value = value;
        }

        public Stream Value { get; }
    }

    public class NancyContext
    {
        internal NancyContext(Request request)
        {
            Request = request;
        }

        internal Request Request { get; }

        public Response Response { get; set; }
    }
}
