using System;

namespace Browser.PrinterControl.Models
{
    public class PrintInfo
    {
        public string Name { get; set; }

        public PrintType PrtType { get; set; }
        public System.Drawing.Color PrtColor { get; set; }

        public System.Drawing.Point Start { get; set; }
        public Tuple<int, int, float> EndT { get; set; }
        public Tuple<int, int, float> StartT { get; set; }
        public System.Drawing.Point End { get; set; }

        public Align AlignType { get; set; }

        public int Size { get; set; }

        public System.Drawing.FontStyle FontStyle { get; set; }
        public string Content { get; set; }

        public float[] Column { get; set; }
        public float[] Row { get; set; }

        public string Typeface { get; set; }

        public System.Drawing.Bitmap Image { get; set; }

        public float WordSpace { get; set; }

        /// <summary>
        /// Defaults to true. Copy keeps the value.
        /// </summary>
        public bool ChangeFont { get; set; } = true;

        /// <summary>
        /// Shallow copy: Column, Row and Image are shared with the original. WordSpace is not
        /// copied and resets to 0.
        /// </summary>
        public PrintInfo Copy()
        {
            return new PrintInfo
            {
                Name = this.Name,
                PrtType = this.PrtType,
                PrtColor = this.PrtColor,
                Start = this.Start,
                End = this.End,
                Size = this.Size,
                FontStyle = this.FontStyle,
                Content = this.Content,
                Column = this.Column,
                Row = this.Row,
                Typeface = this.Typeface,
                Image = this.Image,
                ChangeFont = ChangeFont,
                AlignType = AlignType,
                EndT = EndT,
                StartT = StartT
            };
        }
    }
    public class ProcessCallArg
    {
        /// <summary>
        /// BrowserOper参数类型时的TypeKey
        /// </summary>
        public int TypeCode { get; set; }
        /// <summary>
        /// 用户存储任务列表的任务名
        /// </summary>
        public string TaskName { get; set; }
        /// <summary>
        /// Web端传回来的json参数
        /// </summary>
        public string CallJson { get; set; }
        /// <summary>
        /// Web端调用该方法的唯一主键
        /// </summary>
        public string CallId { get; set; }

        /// <summary>
        /// 是否为异步执行任务（任务要在线程池执行）
        /// </summary>
        public bool IsAsync { get; set; }
    }

}
