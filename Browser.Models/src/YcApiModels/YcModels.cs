namespace Browser.Models.YcApiModels
{
    /// <summary>
    /// 账号信息
    /// </summary>
    public class AccountVO
    {
        public string id { get; set; }
        public string loginName { get; set; }
        public string userName { get; set; }
        public string orgId { get; set; }
    }

    /// <summary>
    /// 员工信息
    /// </summary>
    public class EmployeeInfo
    {
        public string id { get; set; }
        public string name { get; set; }
        public string orgId { get; set; }
        public string mobile { get; set; }
    }

    /// <summary>
    /// 机构
    /// </summary>
    public class YcOrganization
    {
        public string id { get; set; }
        public string orgName { get; set; }
        public string areaCode { get; set; }
    }
}
