/*
 * A bindable menu state object in which each property stores a text value and raises
 * OnPropertyChanged under its own name, so bound views refresh when a caller changes it. The show
 * properties hold visibility names as text and all start as "Collapsed". ShowFpdk also mirrors its
 * value into the shared ButtonModel.GxptButton.
 */
using static Browser.BrowserUI.Helpers.BrowserDbBusiness;
using Browser.CoreModels;
using Browser.Models;
using Browser.Models.Models;
using Browser.TaxCommon.Controls;
using Browser.TaxCommon.Models;
using Browser.Utils.SysCommon;
using System.Web.UI.WebControls;

namespace Browser.TaxCommon.Models
{
    public class TaxMenuCommonModel : BaseViewModel
    {
        /// <summary>
        /// 全电发票开是否显示
        /// </summary>
        public string ShowQyda
        {
            get => showQyda;
            set
            {
                showQyda = value;
                OnPropertyChanged(nameof(ShowQyda));
            }
        }
        private string showQyda = "Collapsed";
        /// <summary>
        /// 发票开采是否显示
        /// </summary>
        public string ShowFpdk
        {
            get => showFpdk;
            set
            {
                showFpdk = value;
                // The value is copied before the notification is raised. GxptButton.ShowButton
                // raises no notification of its own, so it only tracks this value when the value
                // is set through ShowFpdk.
                ButtonModel.GxptButton.ShowButton = value;
                OnPropertyChanged(nameof(ShowFpdk));
            }
        }
        private string showFpdk = "Collapsed";
        /// <summary>
        /// 异步发票开采是否显示
        /// </summary>
        public string ShowAsyncFpdk
        {
            get => showAsyncFpdk;
            set
            {
                showAsyncFpdk = value;
                OnPropertyChanged(nameof(ShowAsyncFpdk));
            }
        }
        /// <summary>
        /// 异步发票的标签
        /// </summary>
        public string AsyncFpdkTag
        {
            get => asyncFpdkTag;
            set
            {
                asyncFpdkTag = value;
                OnPropertyChanged(nameof(AsyncFpdkTag));
            }
        }
        /// <summary>
        /// Default tag text for the async entry, kept until a caller replaces it.
        /// </summary>
        private string asyncFpdkTag = "全电平台";
        private string showAsyncFpdk = "Collapsed";
        /// <summary>
        /// 申报信息下载是否显示
        /// </summary>
        public string ShowSbxxDownload
        {
            get => showSbxxDownload;
            set
            {
                showSbxxDownload = value;
                OnPropertyChanged(nameof(ShowSbxxDownload));
            }
        }
        private string showSbxxDownload = "Collapsed";

    }
}
