/*
 * Holds a named string value and a remark alongside it, as three settable properties.
 */
namespace Browser.CoreModels.Models
{
    public class BrowserKeyValues
    {
        public string KeyName { get; set; }

        public string KeyVal { get; set; }

        public string KeyRemark { get; set; }
    }
}
