using Newtonsoft.Json;

namespace Browser.Utils.Json
{
    public static class JsonHelper
    {
        /// <summary>
        /// 序列化为 JSON
        /// </summary>
        public static string SerializeObjct(object obj)
        {
            return JsonConvert.SerializeObject(obj);
        }
    }
}
