using Newtonsoft.Json;
using System;


namespace Browser.PrinterControl.Models
{
    [Serializable]
    public class BaseResult
    {
        public int Code { get; set; }
        public string Msg { get; set; }
        public string Details { get; set; }
        public Object Data { get; set; }

        /// <summary>
        /// Code 0 marks success. Error codes are non-zero, and this file uses -1000 for exceptions
        /// and -1001 for a missing error object.
        /// </summary>
        public static string Success(object data, string msg = "")
        {
            return JsonConvert.SerializeObject(SuccessResult(data, msg));
        }
        public static BaseResult SuccessResult(object data, string msg = "")
        {
            return new BaseResult { Code = 0, Msg = msg, Data = data };
        }

        public static string Error(int code, string msg, Object data)
        {
            return JsonConvert.SerializeObject(new BaseResult { Code = code, Msg = msg, Data = data });
        }
        /// <summary>
        /// Writes detailError into Data, not into Details, and this changes the error object that
        /// was passed in.
        /// </summary>
        public static string Error(BaseResult error, string detailError = "")
        {
            if (error != null)
            {
                if (!string.IsNullOrEmpty(detailError))
                {
                    error.Data = detailError;
                }
                return JsonConvert.SerializeObject(error);
            }
            // A null error object is reported as -1001.
            return Error(-1001, "未知错误", null);
        }
        public static BaseResult ErrorResult(int code, string msg, Object data = null)
        {
            return new BaseResult { Code = code, Msg = msg, Data = data };
        }

        /// <summary>
        /// Sets Data on the passed object and returns that same instance, not a copy.
        /// </summary>
        public static BaseResult ErrorResult(BaseResult obj, Object data)
        {
            obj.Data = data;
            return obj;
        }

        public string ToLogJson(string reason)
        {
            return reason + "=>" + JsonConvert.SerializeObject(this);
        }
        /// <summary>
        /// 从异常对象返回标准Json结果
        /// </summary>
        /// <param name="ex">异常对象</param>
        /// <param name="withStackTrace">是否包含堆栈详细信息</param>
        /// <returns></returns>
        public static BaseResult Exception(Exception ex, bool withStackTrace = true)
        {
            // The stack trace, when included, goes into Msg right after the message with no
            // separator. Details stays empty.
            return ErrorResult(-1000, ex.Message + (withStackTrace ? ex.StackTrace : ""));
        }
    }
    [Serializable]
    public class BaseResult<T>
    where T : class
    {
        public int Code { get; set; }
        public string Msg { get; set; }
        public string Details { get; set; }
        public T Data { get; set; }

        public static string Success(T data, string msg = "")
        {
            return JsonConvert.SerializeObject(SuccessResult(data, msg));
        }
        public static BaseResult<T> SuccessResult(T data, string msg = "")
        {
            return new BaseResult<T> { Code = 0, Msg = msg, Data = data };
        }

        public static string Error(int code, string msg, T data)
        {
            // Serialises the non-generic BaseResult, so the JSON has the same shape as
            // BaseResult.Error.
            return JsonConvert.SerializeObject(new BaseResult { Code = code, Msg = msg, Data = data });
        }
        public static string Error(BaseResult error, string detailError = "")
        {
            if (error != null)
            {
                if (!string.IsNullOrEmpty(detailError))
                {
                    error.Data = detailError;
                }
                return JsonConvert.SerializeObject(error);
            }
            return Error(-1001, "未知错误", default(T));
        }
        public static BaseResult<T> ErrorResult(int code, string msg, T data = null)
        {
            return new BaseResult<T> { Code = code, Msg = msg, Data = data };
        }

        public static BaseResult<T> ErrorResult(BaseResult<T> obj, T data)
        {
            obj.Data = data;
            return obj;
        }
        /// <summary>
        /// 从异常对象返回标准Json结果
        /// </summary>
        /// <param name="ex">异常对象</param>
        /// <param name="withStackTrace">是否包含堆栈详细信息</param>
        /// <returns></returns>
        public static BaseResult<T> Exception(Exception ex, bool withStackTrace = true)
        {
            return ErrorResult(-1000, ex.Message + (withStackTrace ? ex.StackTrace : ""));
        }

        public string ToLogJson(string reason)
        {
            return reason + "=>" + JsonConvert.SerializeObject(this);
        }
    }
}
