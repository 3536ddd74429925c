using System;

namespace Browser.PrinterControl.Models
{
    [Serializable]
    public class RPABaseResult
    {
        public int Code { get; set; }
        public string Msg { get; set; }
        public string Details { get; set; }
        public Object Data { get; set; }

        /// <summary>
        /// -1 is the default for GoNext on every factory method.
        /// </summary>
        public int GoNext { get; set; } = -1;

        public string ExecStepTitle { get; set; }

        public static RPABaseResult SuccessResult(string title, object data, string msg = "", int goNext = -1)
        {
            return new RPABaseResult { ExecStepTitle = title, Data = data, Msg = msg, Code = 0, GoNext = goNext };
        }
        public static RPABaseResult Success(string title, string msg = "", int goNext = -1)
        {
            return new RPABaseResult { ExecStepTitle = title, Msg = msg, Code = 0, GoNext = goNext };
        }
        public static RPABaseResult ErrorResult(int code, string title, object data, string msg = "", int goNext = -1)
        {
            return new RPABaseResult { ExecStepTitle = title, Data = data, Msg = msg, Code = code, GoNext = goNext };
        }
        public static RPABaseResult Error(int code, string title, string msg = "", int goNext = -1)
        {
            return new RPABaseResult { ExecStepTitle = title, Msg = msg, Code = code, GoNext = goNext };
        }

    }
}
