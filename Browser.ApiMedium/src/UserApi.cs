/*
 * Extension methods on ApiForCall that pick a backend per call: BFIP goes to YCApiUtil, and the
 * other server types mostly go to SapAPI. Most methods take the type as a serverType argument
 * defaulting to CYRORIA, while UserLogin(User) and GetOrganizations read the static
 * ApiForCall.Server instead. Several calls exist on one side only and return null or an empty list
 * on the other, so callers must check the result. No method reads the api receiver; it only gives
 * the call syntax.
 */
using Browser.ApiMedium.Models;
using Browser.Models.ApiModels;
using Browser.Models.YcApiModels;
using Browser.SapApi;
using Browser.YCApi;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using System.Linq;

namespace Browser.ApiMedium
{
    public static class UserApi
    {

        /// <summary>
        /// For BFIP the input comes back as is, with no call made. Otherwise a SapUser is built,
        /// passed to SapAPI.UserLogin, and a new User is built from that same object, so fields the
        /// call sets on it carry back. The call's return value is discarded, and Token is not
        /// mapped, so the returned User has no Token.
        /// </summary>
        public static User UserLogin(this ApiForCall api, User user, string serverUrl = null, int timeout = 0)
        {
            if (ApiForCall.Server != ServerType.BFIP)
            {
                var sapUser = user.ToCyroriaUser();
                SapAPI.UserLogin(sapUser, serverUrl, timeout);
                user = User.FromCyroriaUser(sapUser);
            }
            return user;
        }

        /// <summary>
        /// Unlike the overload above, this one routes by the serverType argument and returns the
        /// backend's LogonResponse directly.
        /// </summary>
        public static LogonResponse UserLogin(this ApiForCall api, SapUser user, string serverUrl = null, ServerType serverType = ServerType.CYRORIA, int timeout = 0)
        {
            if (serverType == ServerType.BFIP)
            {
                return YCApiUtil.UserLogin(user, serverUrl, timeout);
            }
            return SapAPI.UserLogin(user, serverUrl, timeout);
        }

        /// <summary>
        /// Only the BFIP backend has this lookup; every other server type gets null.
        /// </summary>
        public static AccountVO SelectAccountVOById(this ApiForCall api, SapUser sapuser, ServerType serverType = ServerType.CYRORIA)
        {
            if (serverType == ServerType.BFIP)
            {
                return YCApiUtil.SelectAccountVOById(sapuser);
            }
            return null;
        }

        /// <summary>
        /// Both backends return the same ZjjgInfo type: BFIP through FindOrganizationVOById, the
        /// others through FindZjxxdByUserId.
        /// </summary>
        public static ZjjgInfoResponse.ZjjgInfo FindZjxxdByUserId(this ApiForCall api, SapUser sapuser, ServerType serverType = ServerType.CYRORIA, int timeout = 0)
        {
            if (serverType == ServerType.BFIP)
            {
                return YCApiUtil.FindOrganizationVOById(sapuser, 0);
            }
            return SapAPI.FindZjxxdByUserId(sapuser, 0);
        }

        /// <summary>
        /// Returns null for anything other than BFIP.
        /// </summary>
        public static EmployeeInfo UserBaseInfo(this ApiForCall api, string id, string orgId, ServerType serverType = ServerType.CYRORIA)
        {
            if (serverType == ServerType.BFIP)
            {
                return YCApiUtil.UserBaseInfo(id, orgId);
            }
            return null;
        }

        /// <summary>
        /// Both backends receive the same paging and filter arguments. pageIndex starts at 1 by
        /// default.
        /// </summary>
        public static List<QyzInfo> GetQyzInfos(this ApiForCall api, bool isQyz, int pageSize = 10, int pageIndex = 1, ServerType serverType = ServerType.CYRORIA, string keyword = null, string khid = null, string nsrsbh = null)
        {
            if (serverType == ServerType.BFIP)
            {
                return YCApiUtil.GetQyzInfos(isQyz, pageSize, pageIndex, keyword: keyword, khid: khid, nsrsbh: nsrsbh);
            }
            return SapAPI.GetQyzInfos(isQyz, pageSize, pageIndex, keyword: keyword, khid: khid, nsrsbh: nsrsbh);
        }

        /// <summary>
        /// 获取代码
        /// </summary>
        /// <param name="code"></param>
        /// <returns></returns>
        public static JToken[] CodeValueArray(this ApiForCall api, string code, ServerType serverType = ServerType.CYRORIA, int timeout = 0)
        {
            if (serverType == ServerType.BFIP)
            {
                return null;
            }
            if (serverType == ServerType.OPEN)
            {
                return OpenApi.OpenApiManager.FindAllConfigByAppId(code);
            }
            var jr = SapAPI.CodeValue(code, timeout);
            if (null == jr)
            {
                return null;
            }
            var data = jr["data"];
            if (null == data)
            {
                return null;
            }
            return data.ToArray();
        }

        /// <summary>
        /// 获取代码
        /// </summary>
        /// <param name="code"></param>
        /// <returns></returns>
        public static JObject CodeValue(this ApiForCall api, string code, ServerType serverType = ServerType.CYRORIA, int timeout = 0)
        {
            if (serverType == ServerType.BFIP)
            {
                return null;
            }
            return SapAPI.CodeValue(code);
        }

        /// <summary>
        /// 检查机构权限税务-征信征管
        /// </summary>
        /// <param name="zjZjxxId"></param>
        /// <param name="proviceCode"></param>
        /// <param name="permissionValue"></param>
        /// <param name="funcDm"></param>
        /// <returns></returns>
        public static bool CheckIsIdentifyingCodeOrganization(this ApiForCall api, string zjZjxxId, string proviceCode, string permissionValue = "rpa:sb_login_inputcode", string funcDm = "sb_login_inputcode", ServerType serverType = ServerType.CYRORIA)
        {
            // serverType is ignored by every permission check, which always goes to the CYRORIA API.
            return SapAPI.CheckIsIdentifyingCodeOrganization(zjZjxxId, proviceCode, permissionValue, funcDm);
        }

        public static bool QueryAreaFunc(this ApiForCall api, string funcDm, string proviceCode, ServerType serverType = ServerType.CYRORIA)
        {
            return SapAPI.QueryAreaFunc(funcDm, proviceCode);
        }

        public static bool CheckOrganizationPermission(this ApiForCall api, string zjZjxxId, string permissionValue, ServerType serverType = ServerType.CYRORIA)
        {
            return SapAPI.CheckOrganizationPermission(zjZjxxId, permissionValue);
        }

        public static bool CheckKhPermission(this ApiForCall api, string khKhxxId, string permissionValue, ServerType serverType = ServerType.CYRORIA)
        {
            return SapAPI.CheckKhPermission(khKhxxId, permissionValue);
        }

        /// <summary>
        /// 获取应用的用户信息
        /// </summary>
        /// <returns></returns>
        public static SapUser GetAppUser(this ApiForCall api, ServerType serverType)
        {
            if (serverType == ServerType.BFIP)
            {
                return YCApiUtil.AppUser;
            }
            return SapAPI.AppUser;
        }

        /// <summary>
        /// 设置应用的用户信息
        /// </summary>
        /// <returns></returns>
        public static void SetAppUser(this ApiForCall api, SapUser user, ServerType serverType)
        {
            if (serverType == ServerType.BFIP)
            {
                YCApiUtil.AppUser = user;
                return;
            }
            SapAPI.AppUser = user;
        }

        /// <summary>
        /// 获取管理员登录信息app client
        /// </summary>
        /// <returns></returns>
        public static SapUser GetAdminUser(this ApiForCall api, ServerType serverType)
        {
            if (serverType == ServerType.BFIP)
            {
                return YCApiUtil._AdminUser;
            }
            return SapAPI._AdminUser;
        }

        /// <summary>
        /// 征信用户关联的基础客户信息
        /// </summary>
        /// <param name="api"></param>
        /// <param name="khMc"></param>
        /// <param name="zzsnslx"></param>
        /// <param name="nsrsbh"></param>
        /// <param name="hasZh"></param>
        /// <param name="hasPwd"></param>
        /// <param name="pageIndex"></param>
        /// <param name="pageSize"></param>
        /// <param name="userId"></param>
        /// <param name="serverType"></param>
        /// <returns></returns>
        public static List<InfraCustomerVO> QueryObnelixInfraCustomerByUserId(this ApiForCall api,
            string khMc, string zzsnslx, string nsrsbh, string hasZh = "", string hasPwd = "",
            int pageIndex = 1, int pageSize = 1000000, string userId = "", ServerType serverType = ServerType.CYRORIA)
        {
            // For BFIP only userId is passed on; khMc, zzsnslx, nsrsbh, the has-flags and paging
            // are all ignored.
            if (serverType == ServerType.BFIP)
            {
                return YCApiUtil.QueryObnelixInfraCustomerByUserId(userId);
            }
            // khMc, zzsnslx and nsrsbh are forwarded as filters, and the
            // large default pageSize effectively fetches all records in one page.
            return SapAPI.QueryObnelixInfraCustomerByUserId(userId, khMc, zzsnslx, nsrsbh, hasZh, hasPwd, pageIndex, pageSize);
        }

        /// <summary>
        /// Non-BFIP callers get a new empty list rather than null, so the result can always be
        /// enumerated.
        /// </summary>
        public static List<YcOrganization> GetOrganizations(this ApiForCall api, SapUser sapuser)
        {
            if (ApiForCall.Server == ServerType.BFIP)
            {
                return YCApiUtil.GetOrganizations(sapuser);
            }
            return new List<YcOrganization>(0);

        }
    }
}
