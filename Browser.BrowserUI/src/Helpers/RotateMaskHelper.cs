using Browser.BrowserUI.Controls.HintUI;
using Browser.BrowserUI.Models;
using System;
using System.Windows;

namespace Browser.BrowserUI.Helpers
{
    public class RotateMaskHelper
    {
       /// <summary>
       /// Shows a cancellable loading hint over the window, with its cancel button hidden.
       /// CloseRotateLoadingMask removes it.
       /// </summary>
       public static void ShowRotateLoadingMask(Window control, double width, double height, double shadowWidth, double NewOpacity = 0.8, string HintMsg = "", CornerRadius radius = default(CornerRadius), string btnText = null, EventHandler<Utils.ServiceEventArgs<bool>> btnCallBackHandled = null)
        {
            // The default all-zero radius is treated as unset and replaced by 4, so an explicit
            // zero radius is replaced too.
            if (radius.ToString() == "0,0,0,0")
            {
                radius = new CornerRadius(4);
            }
            HintControl loadingHint = new HintControl(HintType.DataLoading, width, height, new HintViewModel()
            {
                NewOpacity = NewOpacity,
                HintText = HintMsg,
                BtnText = btnText,
                CornerRadius = radius,
            }, isCanCancel: true, isShowCancel: false);
            // btnCallBackHandled may be null. Adding null leaves the event unchanged.
            loadingHint.BtnCallBackHandled += btnCallBackHandled;

            MaskHelper.ShowMaskAndChildDialog(control, loadingHint, shadowWidth, null, 0.5);
        }

        public static void CloseRotateLoadingMask()
        {
            MaskHelper.CloseMask();
        }
    }
}
