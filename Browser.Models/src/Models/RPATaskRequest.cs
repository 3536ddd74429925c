namespace Browser.Models.Models
{
    /// <summary>
    /// RPA任务请求
    /// </summary>
    public class RPATaskRequest
    {
        public string taskId { get; set; }
        public string taskType { get; set; }
        public string khxxId { get; set; }
        public string nsrsbh { get; set; }
    }
}
