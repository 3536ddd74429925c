/*
 * Reaches the wrapper hosting a WinForms control by reading the private instance field _host from
 * the control's parent through reflection.
 */
using System.Windows.Forms;

namespace Browser.Utils.Extensions
{
    public static class ControlEx
    {
        /// <summary>
        /// WinForm容器在WPF中进行了一次包装
        /// 如需获取这个容器，可以使用该方法进行获取
        /// </summary>
        /// <param name="control">获取控件所在的容器，传递控件即可获取，如loading</param>
        /// <returns></returns>
        public static object GetWindowsFormsHost(this Control control)
        {
            // The field is read from the parent, not the control. A parent whose type lacks _host
            // makes InvokeMember throw.
            control = control.Parent;
            return control.GetType().InvokeMember(
                "_host",
                System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.GetField | System.Reflection.BindingFlags.Instance,
                null,
                control,
                new object[0]
                );
        }
    }
}
