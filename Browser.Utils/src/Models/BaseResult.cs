/*
 * Shapes replies as Code, Msg, Details and Data, with Code 0 for success, and turns them into JSON
 * through Newtonsoft.Json. Each class has factory methods that return the object and matching
 * methods that return its JSON string; BaseResult<T> types Data as T. Some methods change the
 * instance passed in rather than building a new one.
 */
using Newtonsoft.Json;
using System;

namespace Browser.Utils.Models
{
    [Serializable]
    public class BaseResult
    {
        public int Code { get; set; }

        public string Msg { get; set; }

        public string Details { get; set; }

        public object Data { get; set; }

        /// <summary>
        /// Serializes the result built by SuccessResult, so Code is 0 and Details stays null.
        /// </summary>
        public static string Success(object data, string msg = "")
        {
            return JsonConvert.SerializeObject( SuccessResult(data, msg));
        }
        public static BaseResult SuccessResult(object data, string msg = "")
        {
            return new BaseResult { Code = 0,Msg=msg,Data=data };
        }


        public static string Error(int code, string msg,object data)
        {
    
            return JsonConvert.SerializeObject(new BaseResult { Code = code, Msg = msg ,Data=data});
        }

        /// <summary>
        /// A non-null error is changed in place: a non-empty detailError replaces its Data, not its
        /// Details. A null error yields a -1001 result instead.
        /// </summary>
        public static string Error(BaseResult error,string detailError="")
        {
            if (error != null)
            {
                if (!string.IsNullOrEmpty(detailError))
                {
                    error.Data = detailError;
                }
                return JsonConvert.SerializeObject(error);
            }
            return Error(-1001, "未知错误", null);
        }

        public static BaseResult ErrorResult(int code, string msg,object data=null)
        {
            return new BaseResult { Code = code, Msg = msg ,Data=data};
        }

        /// <summary>
        /// Sets Data on obj and returns that same instance; a null obj throws.
        /// </summary>
        public static BaseResult ErrorResult(BaseResult obj, object data)
        {
            obj.Data = data;
            return obj;
        }



        /// <summary>
        /// 将错误信息以Log用的Json输出
        /// </summary>
        /// <param name="reason"></param>
        /// <returns></returns>
        public string ToLogJson(string reason)
        {
            return reason + "=>" + JsonConvert.SerializeObject(this);
        }


        public static BaseResult Exception(Exception ex, bool withStackTrace = true)
        {
            // The stack trace is appended straight after the message with no separator, and
            // Details is left unset.
            return ErrorResult(-1000, ex.Message + (withStackTrace ? ex.StackTrace : ""), null);
        }
    }

    [Serializable]
    public class BaseResult<T> where T:class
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
            return new BaseResult<T>
            {
                Code = 0,
                Msg = msg,
                Data = data
            };
        }


        public static string Error(int code, string msg, T data)
        {

            // Builds a non-generic BaseResult, whose JSON has the same property names as
            // BaseResult<T>.
            return JsonConvert.SerializeObject(new BaseResult { Code = code, Msg = msg, Data = data });
        }

        /// <summary>
        /// Takes and serializes a non-generic BaseResult, changing it in place exactly as
        /// BaseResult.Error(BaseResult, string) does.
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


        public static BaseResult<T> Exception(Exception ex, bool withStackTrace = true)
        {
            // default(T) is null here because T is constrained to a reference type.
            return ErrorResult(-1000, ex.Message + (withStackTrace ? ex.StackTrace : ""), default(T));
        }


        /// <summary>
        /// 将错误信息以Log用的Json输出
        /// </summary>
        /// <param name="reason"></param>
        /// <returns></returns>
        public string ToLogJson(string reason)
        {
            return reason + "=>" + JsonConvert.SerializeObject(this);
        }



    }

}
