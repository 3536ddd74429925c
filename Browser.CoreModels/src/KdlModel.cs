/*
 * Groups string parameters and one integer count as settable properties, with no logic of their
 * own.
 */
namespace Browser.CoreModels.Models
{
    public class KdlModel
    {
        public string orderid { get; set; }
        public string sign_type { get; set; }
        public string signature { get; set; }

        /// <summary>
        /// Kept as a string, so any formatting is left to whoever fills it in.
        /// </summary>
        public string timestamp { get; set; }
        /// <summary>
        /// The only non-string member; it stays zero unless set.
        /// </summary>
        public int num { get; set; }
        public string area { get; set; }
        public string area_ex { get; set; }
        public string ipstart { get; set; }
        public string ipstart_ex { get; set; }
        public string pt { get; set; }
        public string st { get; set; }
        public string f_loc { get; set; }
        public string f_citycode { get; set; }
        public string f_et { get; set; }
        public string dedup { get; set; }
        public string format { get; set; }
        public string sep { get; set; }
        public string carrier { get; set; }
    }
}
