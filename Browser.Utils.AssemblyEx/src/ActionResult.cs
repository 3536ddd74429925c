/*
 * Carries the outcome of an action call as a numeric code, a message and an optional data object.
 */
namespace Browser.Utils.AssemblyEx
{
    public class ActionResult
    {
        /// <summary>
        /// Each access builds a new result with Code 0 and Message and Data left null, so one
        /// caller's changes never reach another.
        /// </summary>
        public static ActionResult Success
        {
            get
            {
                return new ActionResult() { Code = 0 };
            }
        }

        public ActionResult() { }

        public ActionResult(int code, string message, object data = null)
        {
            this.Code = code;
            this.Message = message;
            this.Data = data;
        }

        public int Code { get; set; }
        public string Message { get; set; }
        public object Data { get; set; }
    }
}
