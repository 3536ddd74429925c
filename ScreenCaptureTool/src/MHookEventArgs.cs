using System;

namespace ScreenCaptureTool
{
    /// <summary>
    /// 全局鼠标消息：屏幕坐标，滚轮增量（非滚轮消息为0）
    /// </summary>
    public class MHookEventArgs : EventArgs
    {
        public int X { get; }
        public int Y { get; }
        public int Wheel { get; }

        public MHookEventArgs(int x, int y, int wheel)
        {
            X = x;
            Y = y;
            Wheel = wheel;
        }
    }
}
