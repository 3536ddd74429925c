/*
 * Bundles what is needed to open a tab: a title and a brush parsed from a color string, plus one
 * of four payloads: a URL with a browser type, a control, a control with a URL, or a control with
 * an icon. Each public constructor chains to the private one, so the title and brush are always
 * set before the payload.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Browser.BrowserCore;

namespace Browser.BrowserUI
{
    public class OpenTabCommandParameters
    {
        public string Url { get; private set; }
        public string Title { get; private set; }
        public SolidColorBrush Brush { get; private set; }
        public UserControl Control { get; private set; }
        public CysaliaBrowserType BrowserType { get; set; }
        public ImageSource IconSource { get; set; }

        /// <summary>
        /// A single converter is shared by all instances through this static field.
        /// </summary>
        private static BrushConverter converter = new BrushConverter();

        private OpenTabCommandParameters(string title, string brush)
        {
            Title = title;
            // The string is parsed by BrushConverter and cast to SolidColorBrush; a string the
            // converter cannot parse throws here, before any public constructor body runs.
            Brush = (SolidColorBrush) converter.ConvertFromString(brush);
        }
        /// <param name="url"></param>
        /// <param name="title"></param>
        ///  <param name="brush"></param>
        public OpenTabCommandParameters(string url, string title, string brush,CysaliaBrowserType browserType) : this(title, brush)
        {
            Url = url;
            BrowserType = browserType;
        }

        /// <param name="control"></param>
        /// <param name="title"></param>
        public OpenTabCommandParameters(UserControl control, string title, string brush) : this(title, brush)
        {
            Control = control;
        }

        /// <param name="control"></param>
        /// <param name="url"></param>
        /// <param name="title"></param>
        public OpenTabCommandParameters(UserControl control, string url, string title, string brush) : this(title, brush)
        {
            Control = control;
            Url = url;
        }

        public OpenTabCommandParameters(UserControl control, ImageSource iconSource, string title, string brush) : this(title, brush)
        {
            Control = control;
            IconSource = iconSource;
        }
    }
}
