// Small working replacement for Nancy, written for this project: the response a route gives
// and the conversion of what a handler returns (Response, string, int status, other objects as JSON).
using System;
using System.Collections.Generic;
using System.Text;
using Newtonsoft.Json;

namespace Nancy
{
    public class Response
    {
        internal int StatusCode { get; set; } = 200;

        internal string ContentType { get; set; }

        internal byte[] Contents { get; set; } = new byte[0];

        internal Dictionary<string, string> Headers { get; } = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        /// <summary>Sets a header (a later value of the same header replaces the earlier one).</summary>
        public Response WithHeader(string header, string value)
        {
            Headers[header] = value;
            return this;
        }

        internal static Response Text(string text, string contentType)
        {
            return new Response { ContentType = contentType, Contents = Encoding.UTF8.GetBytes(text ?? "") };
        }

        internal static Response FromResult(object result)
        {
            switch (result)
            {
                case null:
                    return new Response();
                case Response response:
                    return response;
                case string text:
                    return Text(text, "text/html; charset=utf-8");
                case int statusCode:
                    return new Response { StatusCode = statusCode };
                default:
                    return Json(result);
            }
        }

        internal static Response Json(object model)
        {
            return Text(JsonConvert.SerializeObject(model), "application/json; charset=utf-8");
        }
    }

    /// <summary>The module's Response property.</summary>
    public class ResponseFormatter
    {
        internal ResponseFormatter()
        {
        }

        public Response AsJson(object model) => Response.Json(model);
    }
}
