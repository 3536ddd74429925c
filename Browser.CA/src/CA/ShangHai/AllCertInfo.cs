/*
 * Holds a flat record of public fields, mostly strings plus one byte array and one unsigned
 * integer, with no constructor or checks. ToString turns the string fields into one
 * comma-separated name = value text. Unset fields stay null, or 0 for QianMingGongYao_Length.
 */
namespace Browser.CA.ShangHai
{
    public class AllCertInfo
    {
        public string version;
        public string ID;
        public string QianMingSuanFa;
        public string FaFang_GuoJia;
        public string FaFang_ZuZhi;
        public string FaFang_BuMen;
        public string FaFang_ShengShi;
        public string FaFang_TongYongMing;
        public string FaFang_City;
        public string FaFang_Email;
        public string YouXiaoQiShi;
        public string YouXiaoQiZhi;
        public string YongHu_GuoJia;
        public string YongHu_ZuZhi;
        public string YongHu_BuMen;
        public string YongHu_ShengShi;
        public string YongHu_TongYongMing;
        public string YongHu_City;
        public string YongHu_Email;
        /// <summary>
        /// This is the only binary field, and ToString leaves it out, as it does
        /// QianMingGongYao_Length, so neither appears in the formatted text.
        /// </summary>
        public byte[] YongHu_Der;
        public string JiBie;
        public string JiJianJuID;
        public string NSRSBM;
        public string SHXYDM;
        public uint QianMingGongYao_Length;

        public override string ToString()
        {
            // Placeholders {0} to {22} take the 23 string fields in declaration order, so a new
            // field needs both the template and the array extended in step. A null field prints as
            // an empty value. The finished text is then passed through string.Format a second time
            // with an empty argument array.
            return string.Format(string.Format("version = {0}, ID = {1}, QianMingSuanFa = {2}, FaFang_GuoJia = {3}, FaFang_ZuZhi = {4}, FaFang_BuMen = {5}, FaFang_ShengShi = {6}, FaFang_TongYongMing = {7}, FaFang_City = {8}, FaFang_Email = {9}, YouXiaoQiShi = {10}, YouXiaoQiZhi = {11}, YongHu_GuoJia = {12}, YongHu_ZuZhi = {13}, YongHu_BuMen = {14}, YongHu_ShengShi = {15}, YongHu_TongYongMing = {16}, YongHu_City = {17}, YongHu_Email = {18}, JiBie = {19}, JiJianJuID = {20}, NSRSBM = {21}, SHXYDM = {22} ", new object[]
      {
         this.version,
         this.ID,
         this.QianMingSuanFa,
         this.FaFang_GuoJia,
         this.FaFang_ZuZhi,
         this.FaFang_BuMen,
         this.FaFang_ShengShi,
         this.FaFang_TongYongMing,
         this.FaFang_City,
         this.FaFang_Email,
         this.YouXiaoQiShi,
         this.YouXiaoQiZhi,
         this.YongHu_GuoJia,
         this.YongHu_ZuZhi,
         this.YongHu_BuMen,
         this.YongHu_ShengShi,
         this.YongHu_TongYongMing,
         this.YongHu_City,
         this.YongHu_Email,
         this.JiBie,
         this.JiJianJuID,
         this.NSRSBM,
         this.SHXYDM
      }), new object[]
      {
      });
        }
    }
}
