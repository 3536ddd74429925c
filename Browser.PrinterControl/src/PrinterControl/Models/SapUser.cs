using System;
using System.Collections.Generic;

namespace Browser.PrinterControl.Models
{
    public class SapUser
    {
        /// <summary>
        /// The names are sent as they appear. Renaming or reordering a member can break serialised
        /// role lists, because enums serialise as numbers by default.
        /// </summary>
        public enum UserRole
        {
            ADMIN_BOSS,
            CRM_ZGS_CEO,
            CRM_ZGS_CPZY,
            CRM_ZGS_DQZ,
            CRM_ZGS_DQZ_HY,
            CRM_ZGS_GJCW,
            CRM_ZGS_KFJL,
            CRM_ZGS_KFZY,
            CRM_ZGS_KJYYBMJL,
            CRM_ZGS_KJYYJL,
            CRM_ZGS_KJYYZJ,
            CRM_ZGS_QDJL,
            CRM_ZGS_QDJL_HY,
            CRM_ZGS_QDZJ,
            CRM_ZGS_QDZJ_HY,
            CRM_ZGS_QKSH,
            CRM_ZGS_SJYY,
            CRM_ZGS_SSPXZG,
            CRM_ZGS_XSLL,
            CRM_ZGS_YXVP,
            CRM_ZGS_YYJL,
            CRM_ZGS_YYSF_FGS,
            CRM_ZGS_YYSF_HY,
            CRM_ZGS_YYSF_JMS,
            CRM_ZGS_YYZJ,
            CRM_ZGS_YYZY,
            CRM_ZGS_ZCZL,
            CSZSSQ_BOSS,
            GRRD_BOSS,
            GZPC_BOSS,
            LBZSK_BOSS,
            OPERTION_BOSS,
            PORTAL_ADMIN,
            PORTAL_ADMIN_GWS,
            PORTAL_BMJL,
            PORTAL_CSGW_GWS,
            PORTAL_CWRY,
            PORTAL_CWRY_GWS,
            PORTAL_GSGW_GWS,
            PORTAL_JGFZR,
            PORTAL_JGFZR_GWS,
            PORTAL_KJJL_GWS,
            PORTAL_KJZG_GWS,
            PORTAL_KJZL_GWS,
            PORTAL_QTRY_GWS,
            PORTAL_QYZ,
            PORTAL_QYZ_GWS,
            PORTAL_SJRY,
            PORTAL_SJRY_GWS,
            PORTAL_WQZG_GWS,
            PORTAL_WQZL_GWS,
            PORTAL_XSGW_GWS,
            PORTAL_XSJL_GWS,
            PORTAL_XSZG_GWS,
            PORTAL_XSZL_GWS,
            PORTAL_YXRY,
            PORTAL_ZBKJ,
            PORTAL_ZBKJ_GWS,
            PORTAL_ZL,
            PORTAL_ZYSJYY_GWS,
            PRODUCT_BOSS,
            PORTAL_ZZZL_GWS,
            ZLFZB_BOSS,
            YINGHANG_BOSS,
            GJGSTQ
        }
        public string UserId { get; set; }
        public string TmpUserId { get; set; }
        public string Token { get; set; }
        public string LoginName { get; set; }
        public string Password { get; set; }
        public string LastDate { get; set; }
        public string IsFirstExtraction { get; set; }
        public string IsInstalledInvoiceExtraction { get; set; }
        public List<UserRole> userRoles { get; set; }
        public string UserFullName { get; set; }
        public string MobilePhone { get; set; }
        public string Email { get; set; }
        public string MtNo { get; set; }
        public String ZjjgName { get; set; }
        public string ZjjgId { get; set; }

        public string hzxz { get; set; }
        public List<string> RoleCode { get; set; }

        /// <summary>
        /// Copies only the login credentials and token. Every other field, including the roles, is
        /// left at its default.
        /// </summary>
        public SapUser DeepCopy()
        {
            return new SapUser()
            {
                LoginName = this.LoginName,
                Password = this.Password,
                Token = this.Token
            };
        }

    }
}
