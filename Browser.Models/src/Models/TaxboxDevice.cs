namespace Browser.Models.Models
{
    /// <summary>
    /// 税控设备的USB类型
    /// </summary>
    public enum TaxboxType
    {
        Usb_1_1,
        Usb_2_0,
        Usb_3_0
    }

    /// <summary>
    /// 监听的税控设备：按 Vid/Pid 识别，插入后填入纳税人信息
    /// </summary>
    public class TaxboxDevice
    {
        /// <summary>
        /// 设备名称
        /// </summary>
        public string TypeName { get; set; }

        public TaxboxType TaxBoxType { get; set; }

        public int Pid { get; set; }

        public int Vid { get; set; }

        public string ClassGuid { get; set; }

        /// <summary>
        /// 纳税人识别号
        /// </summary>
        public string Nsrsbh { get; set; }

        /// <summary>
        /// 纳税人名称
        /// </summary>
        public string Nsrmc { get; set; }

        /// <summary>
        /// 税控盘编号
        /// </summary>
        public string Skpbh { get; set; }

        public TaxboxDevice Copy()
        {
            return (TaxboxDevice)MemberwiseClone();
        }
    }
}
