namespace Browser.PrinterControl.Models
{
    public class LogRecord
    {
        public string seq { get; set; }
        public string logType { get; set; }
        public string logTime { get; set; }
        public string content { get; set; }
    }
}
