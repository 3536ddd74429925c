// A plain stand-in for CefSharp (the Chromium renderer): the objects bound for the page's scripts.
// The stand-in runs no script, so it only keeps them.
using System.Collections.Generic;

namespace CefSharp
{
    public interface IJavascriptObjectRepository
    {
        void Register(string name, object objectToBind, bool isAsync = false);
    }

    internal class JavascriptObjectRepository : IJavascriptObjectRepository
    {
        private readonly Dictionary<string, object> objects = new Dictionary<string, object>();

        public void Register(string name, object objectToBind, bool isAsync = false)
        {
            objects[name] = objectToBind;
        }
    }
}
