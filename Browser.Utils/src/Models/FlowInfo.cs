/*
 * Holds a flow's Step and FlowPath; LoginFlowInfo adds the integer property Dlfs.
 */
namespace Browser.Utils.Models
{
    public class FlowInfo
    {
        public int Step { get; set; }

        /// <summary>
        /// 开始的流程步骤
        /// </summary>
        public  string FlowPath { get; set; }

    }


    public class LoginFlowInfo:FlowInfo
    {
        public int Dlfs { get; set; }
    }
}
