namespace Browser.PrinterControl.Models
{
    public class FlowInfo
    {
        public int Step { get; set; }
        public string FlowPath { get; set; }

    }
    public class LoginFlowInfo : FlowInfo
    {
        /// <summary>
        /// Adds the login-only field to the general step and path.
        /// </summary>
        public int Dlfs { get; set; }
    }
}
