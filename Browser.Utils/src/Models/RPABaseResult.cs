/*
 * Describes the outcome of one executed step. Code is 0 for success, ExecStepTitle names the step,
 * and GoNext gives the step to jump to, -1 by default.
 */
using Newtonsoft.Json;
using System;

namespace Browser.Utils.Models
{
    [Serializable]
    public class RPABaseResult
    {
        public int Code { get; set; }

        public string Msg { get; set; }

        public string Details { get; set; }

        public object Data { get; set; }

        public string ExecStepTitle { get; set; }

        /// <summary>
        /// Every factory sets GoNext from its parameter, which also defaults to -1, so omitting it
        /// keeps the same value as the property initializer.
        /// </summary>
        public static RPABaseResult SuccessResult(string title, object data, string msg = "",int goNext=-1)
        {
            return new RPABaseResult { ExecStepTitle =title,Data=data,Msg=msg,Code=0,GoNext= goNext };
        }

        /// <summary>
        /// Success and Error leave Data null; the Result variants take data to attach.
        /// </summary>
        public static RPABaseResult Success(string title, string msg = "", int goNext = -1)
        {
            return new RPABaseResult { ExecStepTitle = title, Msg = msg, Code=0,GoNext=goNext};
        }


        public static RPABaseResult ErrorResult(int code, string title, object data, string msg ="", int goNext = -1)
        {
            return new RPABaseResult { Code =code, ExecStepTitle = title, Data = data, Msg = msg ,GoNext=goNext};
        }

        public static RPABaseResult Error(int code, string title, string msg = "", int goNext = -1)
        {
            return new RPABaseResult { Code = code, ExecStepTitle = title, Msg = msg,GoNext=goNext };
        }

        /// <summary>
        /// 跳转到指定的步骤
        /// </summary>
        public int GoNext { get; set; } = -1;

    }
}
