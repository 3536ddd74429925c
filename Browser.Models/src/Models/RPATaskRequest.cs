namespace Browser.Models.Models
{
    /// <summary>
    /// RPA任务请求
    /// </summary>
    public class RPATaskRequest
    {
        public string taskType { get; set; }
    }
}
