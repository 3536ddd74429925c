using Browser.Models.Models;
using System.Collections.Generic;

namespace Browser.Models.ApiModels
{
    /// <summary>
    /// 征信用户关联的基础客户信息
    /// </summary>
    public class InfraCustomerVO
    {
        public string khKhxxId { get; set; }
        public string khMc { get; set; }
        public string nsrsbh { get; set; }
        public string zzsnslx { get; set; }
        /// <summary>
        /// 客户第三方系统账号
        /// </summary>
        public List<KhDsfXtzh> cspKhDsfXtzhList { get; set; }
    }
}
