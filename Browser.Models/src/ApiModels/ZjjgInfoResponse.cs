namespace Browser.Models.ApiModels
{
    /// <summary>
    /// 用户所属机构查询应答
    /// </summary>
    public class ZjjgInfoResponse : ResponseBase
    {
        public ZjjgInfo data { get; set; }

        /// <summary>
        /// 机构信息
        /// </summary>
        public class ZjjgInfo
        {
            public string zjZjxxId { get; set; }
            public string jgmc { get; set; }
            public string tyshxydm { get; set; }
            public string areaCode { get; set; }
        }
    }
}
