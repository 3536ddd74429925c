using System;
using System.Text;

namespace Browser.Utils.SysCommon.ObjEx
{
    public static class InstanceEx
    {
        /// <summary>
        /// 异常的完整信息：各层异常的类型、消息和堆栈
        /// </summary>
        public static string ErrorDetail(this Exception ex)
        {
            var sb = new StringBuilder();
            for (var e = ex; e != null; e = e.InnerException)
            {
                sb.AppendLine($"{e.GetType().FullName}：{e.Message}{Environment.NewLine}{e.StackTrace}");
            }
            return sb.ToString();
        }
    }
}
