using System.Linq;
using System.Windows.Input;

namespace Browser.BrowserUI.Models
{
    public class SendKeysCmd : BrowserActionCmd
    {
        /// <summary>
        /// key code from <see cref="Key"/> enum
        /// </summary>
        public int Key { get; set; }
    }
}
