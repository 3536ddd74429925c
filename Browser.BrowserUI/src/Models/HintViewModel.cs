/*
 * Builds the display state for a hint panel shown over a browser view. The constructor picks the
 * image, message and button text from a HintType, then sets grey text, zero opacity and the mask
 * visibility. Several getters turn stored strings into the visibility strings "Visible" or
 * "Collapsed" on every read, so the view binds to derived text rather than to separate flags. Of
 * its own properties only HintText and HintPoint raise change notifications.
 */
using Browser.BrowserCore.Extensions;
using Browser.CoreModels;
using Browser.Utils.SysCommon;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Browser.BrowserUI.Models
{
    /// <summary>
    /// IE容器控件的提示
    /// </summary>
    public class HintViewModel : BaseViewModel
    {
        /// <summary>
        /// Leaves every hint field unset, and MaskShow stays null because it can only be assigned
        /// in the other constructor.
        /// </summary>
        public HintViewModel()
        { }
        /// <summary>
        /// 初始化时由具体的场景进行设置
        /// </summary>
        /// <param name="type"></param>
        public HintViewModel(HintType type, bool asMask)
        {
            // Types without a case keep HintImg, HintText and BtnText null; only the two login
            // cases set a button text, so only they get a Visible HasBtn.
            switch (type)
            {
                //需要登录电子税务局
                case HintType.NoLoginDzswj:
                    this.HintImg = "pack://application:,,,/Resources/nosearchTip_common.png";
                    this.HintText = "暂无数据，请先登录电子税务局。";
                    this.BtnText = "立即登录";
                    break;
                //需要登录进销存
                case HintType.NoLoginSap:
                    this.HintImg = "pack://application:,,,/Resources/nosearchTip_common.png";
                    this.HintText = "请先登录浏览器！";
                    this.BtnText = "立即登录";
                    break;
                //需要选择一键登录企业，并登录电子税务局
                case HintType.NoEnterprise:
                    this.HintImg = "pack://application:,,,/Resources/nosearchTip_common.png";
                    this.HintText = "请选择一键登录企业，并登录电子税务局。";
                    break;
                //数据加载失败、超时
                case HintType.LoadFailedOrTimeOut:
                    this.HintImg = "pack://application:,,,/Resources/nosearchTip_common.png";
                    this.HintText = "加载数据失败，请检查网络或稍后再试。";
                    break;
                //已完成申报
                case HintType.IsDeclarated:
                    this.HintImg = "pack://application:,,,/Resources/nosearchTip_common.png";
                    this.HintText = "本期增值税已完成申报哦！";
                    break;
                //数据加载中...
                case HintType.DataLoading:
                    this.HintImg = "pack://application:,,,/Resources/dataloading_common.png.png";
                    // When the application resource DataloadingImage yields a bitmap with a
                    // non-blank source URI, that URI replaces the path set just above; otherwise
                    // the built-in path stays.
                    var img = System.Windows.Application.Current.Resources.GetKeyValue<BitmapImage>("DataloadingImage");
                    if (img != null)
                    {
                        string imgUrl = img.UriSource.ToString();
                        if (!string.IsNullOrWhiteSpace(imgUrl))
                        {
                            this.HintImg = imgUrl;
                        }
                    }
                    this.HintText = "数据加载中...请稍候";
                    break;
            }
            // RGB 153,153,153 is a mid grey, used for every hint type.
            this.FontColor = new SolidColorBrush(Color.FromRgb(153, 153, 153));
            this.IsWeightFont = false;
            this.NewOpacity = 0;
            // Hidden keeps the mask's layout space while invisible, unlike Collapsed.
            this.MaskShow = asMask ? "Visible" : "Hidden";
        }

        #region 所见即所得

        public string HintImg { get; set; }
        /// <summary>
        /// Recomputed on each read: Visible when HintImg passes the IsEmpty check as non-empty,
        /// otherwise Collapsed.
        /// </summary>
        public string ShowImg
        {
            get
            {
                if (!HintImg.IsEmpty())//注意：string.IsNullOrWhiteSpace("\n")返回true
                {
                    return "Visible";
                }
                return "Collapsed";
            }
        }
        public string HintGif { get; set; }
        /// <summary>
        /// Same rule as ShowImg, applied to HintGif, which no constructor case assigns.
        /// </summary>
        public string ShowGif
        {
            get
            {
                if (!HintGif.IsEmpty())//注意：string.IsNullOrWhiteSpace("\n")返回true
                {
                    return "Visible";
                }

                return "Collapsed";
            }
        }
        private string hintText;
        public string HintText
        {
            get
            {
                return hintText;
            }
            set
            {
                hintText = value;
                OnPropertyChanged("HintText");
            }
        }
        /// <summary>
        /// 加载点点设置
        /// </summary>
        private string hintPoint = "...";
        /// <summary>
        /// 加载点点设置
        /// </summary>
        public string HintPoint
        {
            get
            {
                return hintPoint;
            }
            set
            {
                hintPoint = value;
                OnPropertyChanged("HintPoint");
            }
        }
        /// <summary>
        /// Collapsed when BtnText is null, empty or whitespace, e.g. for NoEnterprise, which sets
        /// no button text.
        /// </summary>
        public string HasBtn
        {
            get
            {
                if (string.IsNullOrWhiteSpace(this.BtnText))
                {
                    return "Collapsed";
                }
                return "Visible";
            }
        }
        public string BtnText { set; get; }
        public System.Windows.Media.Brush FontColor { set; get; }
        private double fSize;
        /// <summary>
        /// Zero stands for unset: storing 14 reads back 14, storing 0 reads back the default 16.
        /// The setter raises no notification.
        /// </summary>
        public double FSize
        {
            get
            {
                if (fSize == 0)
                {
                    return 16;
                }
                else
                {
                    return fSize;
                }
            }
            set
            {
                fSize = value;
            }
        }
        /// <summary>
        /// 控制字体是否细体
        /// </summary>
        public bool IsWeightFont { get; set; }
        /// <summary>
        /// 透明度
        /// </summary>
        public double NewOpacity { get; set; }

        /// <summary>
        /// 蒙层
        /// </summary>
        public string MaskShow{get;  }
        /// <summary>
        /// 图片的圆角
        /// </summary>
        public CornerRadius CornerRadius { get; set; } = new CornerRadius(4);
        /// <summary>
        /// 是否隐藏提示图片
        /// </summary>
        public Visibility ShowAnimation { get; set; } = Visibility.Collapsed;
        #endregion
    }
}
