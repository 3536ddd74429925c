using Browser.CYRERIO;
using Browser.Utils.Models;

namespace Browser.TaxControl.Automation
{
    /// <summary>
    /// 开票软件自动化
    /// </summary>
    public abstract class InvoiceSoftwareAutomation
    {
        public string exeName;
        public string softName;

        /// <summary>
        /// Every implementation returns code -60001 without launching anything when its exeName
        /// process already exists.
        /// </summary>
        public abstract BaseResult Login(string path, TaxBoxBase taxBoxBase);
        /// <summary>
        /// 登录并且跳转
        /// </summary>
        /// <param name="path"></param>
        /// <param name="taxBoxBase"></param>
        /// <returns></returns>
        public abstract BaseResult LoginAndJumpKPPage(string path, TaxBoxBase taxBoxBase);
        /// <summary>
        /// 获取开票软件自动化
        /// </summary>
        /// <param name="kprjType"></param>
        /// <returns></returns>
        public static InvoiceSoftwareAutomation GetAutomation(KprjType kprjType)
        {
            InvoiceSoftwareAutomation iaa = null;
            switch (kprjType)
            {
                case KprjType.JSP:
                    {
                        iaa = new AnsionAutomation();
                        break;
                    }
                case KprjType.CYRERIO:
                    {
                        iaa = new BWAutomation();
                        break;
                    }
                case KprjType.SWUkey: 
                    {
                        iaa = new SWUKAutomation();
                        break;
                    }
                case KprjType.SKPNEW:
                    {
                        iaa = new NewBWAutomation();
                        break;
                    }
            }
            return iaa;
        }
    }
}
