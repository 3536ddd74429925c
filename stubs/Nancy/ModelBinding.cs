// Small working replacement for Nancy, written for this project: model binding.
// Bind<T>() fills T from the request: a JSON body, form fields and the query string
// (names without case; a JSON body wins over form fields, form fields over the query).
using Newtonsoft.Json.Linq;

namespace Nancy.ModelBinding
{
    public static class ModuleExtensions
    {
        public static TModel Bind<TModel>(this NancyModule module)
        {
            var request = module.Request;
            JToken body = null;
            if (request.Form.Count == 0 && !request.ContentType.StartsWith("multipart/", System.StringComparison.OrdinalIgnoreCase)
                && !string.IsNullOrWhiteSpace(request.BodyText))
            {
                body = JToken.Parse(request.BodyText);
                if (!(body is JObject))
                {
                    return body.ToObject<TModel>();
                }
            }

            var values = new JObject();
            foreach (var source in new[] { request.QueryValues, request.Form })
            {
                foreach (var pair in source.Pairs)
                {
                    values[pair.Key] = pair.Value;
                }
            }
            if (body != null)
            {
                values.Merge(body);
            }
            if (values.Count == 0 && (typeof(TModel).IsPrimitive || typeof(TModel) == typeof(string)))
            {
                return default(TModel);
            }
            return values.ToObject<TModel>();
        }
    }
}
