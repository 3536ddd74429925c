/*
 * Event data that carries one Color, fixed by the constructor and exposed only through a read-only
 * property.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

namespace ScreenCaptureTool
{
    #region 自定义事件
    public class ColorChangedEventArgs : EventArgs
    {
        private Color _Color;
        public Color Color
        {
            get { return _Color; }
        }
        public ColorChangedEventArgs(Color clr)
        {
            _Color = clr;
        }
    }
    #endregion

    
}
