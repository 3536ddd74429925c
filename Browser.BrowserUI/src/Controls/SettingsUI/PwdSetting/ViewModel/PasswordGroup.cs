/*
 * Holds one group of saved password entries for the password settings page, with display fields
 * and two commands that open and close the detail view. The group's entries live in an observable
 * collection whose change event keeps Count and CountStr in step. Entering writes this group into
 * the shared PasswordSettingViewModel.Instance as the current group and shows the detail panel.
 * BackCommand undoes exactly what EnterCommand sets on that shared instance.
 */
using Browser.BrowserUI.Controls.HintUI;
using Browser.BrowserUI.Helpers;
using Browser.CoreModels;
using Browser.Utils.PCApi;
using Browser.Utils.SysCommon;
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Security.Principal;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;

namespace Browser.BrowserUI.Controls.SettingsUI.PwdSetting.ViewModel
{
    public class PasswordGroup : BaseViewModel
    {
        /// <summary>
        /// Entry whose edit is in progress; PasswordNode.EditCommand sets it on the current group
        /// before opening its editor.
        /// </summary>
        private PasswordNode currenPasswordNode;
        private int _Count;
        private string _CountStr;
        private bool _IsSelected;
        private string _Host;
        private string _ImgUrl;
        private string _Title;
        private double _hostMaxWidth;
        private double _titleMaxWidth;
        private double _countMaxWidth;
        private double _txbWidth;
        public PasswordGroup()
        {
            PasswordNodes = new ObservableCollection<PasswordNode>();
            // Subscribing here is what keeps Count current; a collection later assigned through
            // the PasswordNodes setter is not subscribed, so Count and CountStr would stop
            // following it.
            PasswordNodes.CollectionChanged += PasswordNodes_CollectionChanged;
        }

        /// <summary>
        /// Runs on every add, remove or reset and recounts from the collection rather than from the
        /// event args, so any kind of change gives the right total; for example removing one of
        /// three entries sets Count to 2 and CountStr to "2个账号". CountStr stays null until the
        /// first change.
        /// </summary>
        private void PasswordNodes_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            Count = PasswordNodes.Count;
            CountStr = string.Format("{0}个账号", Count);
        }

        public PasswordNode CurrenPasswordNode { 
            get => currenPasswordNode; 
            set {
                currenPasswordNode = value;
                OnPropertyChanged(nameof(CurrenPasswordNode));
            }  
        }
        /// <summary>
        /// Each setter raises change notification even when the value is unchanged, so bindings
        /// refresh on every assignment.
        /// </summary>
        public int Count { get => _Count; set { _Count = value; OnPropertyChanged(nameof(Count)); } }
        public string CountStr { get => _CountStr; set { _CountStr = value; OnPropertyChanged(nameof(CountStr)); } }
        public bool IsSelected { get => _IsSelected; set { _IsSelected = value; OnPropertyChanged(nameof(IsSelected)); } }
        public string Host { get => _Host; set { _Host = value; OnPropertyChanged(nameof(Host)); } }
        public string ImgUrl { get => _ImgUrl; set { _ImgUrl = value; OnPropertyChanged(nameof(ImgUrl)); } }
        public string Title { get => _Title; set { _Title = value; OnPropertyChanged(nameof(Title)); } }
        public double HostMaxWidth { get => _hostMaxWidth; set { _hostMaxWidth = value; OnPropertyChanged(nameof(HostMaxWidth)); } }
        public double TitleMaxWidth { get => _titleMaxWidth; set { _titleMaxWidth = value; OnPropertyChanged(nameof(TitleMaxWidth)); } }
        public double CountMaxWidth { get => _countMaxWidth; set { _countMaxWidth = value; OnPropertyChanged(nameof(CountMaxWidth)); } }
        public double TxbWidth { get => _txbWidth; set { _txbWidth = value; OnPropertyChanged(nameof(TxbWidth)); } }

        public ObservableCollection<PasswordNode> PasswordNodes { get; set; }
        /// <summary>
        /// Each read builds a new command object; none keeps state between runs.
        /// </summary>
        public ICommand EnterCommand
        {
            get
            {
                return new DelegateCommand
                {
                    CommandAction = new Action<object>(p =>
                    {
                        try
                        {
                            // When the password check fails, the detail view is not opened and the
                            // shared view model is left as it was.
                            if (PasswordHelper.CheckPwd() == false)
                            {
                                return;
                            }
                            // Makes this group the one the detail panel works on before the panel
                            // is made visible and resized.
                            PasswordSettingViewModel.Instance.CurrenPasswordGroup = this;
                            PasswordSettingViewModel.Instance.DetailShow = "Visible";
                            PasswordSettingViewModel.Instance.SetSize();
                        }
                        catch (Exception ex)
                        {
                            LogManager.WriteLogEx(LOGLEVEL.ERROR, "进入编辑密码页面失败：" + ex.Message + ex.StackTrace);
                        }
                    })
                };
            }
        }
        public ICommand BackCommand
        {
            get
            {
                return new DelegateCommand
                {
                    CommandAction = new Action<object>(p =>
                    {
                        try
                        {
                            // With the current group cleared, a later PasswordNode delete will not
                            // collapse or remove any group, since that code checks for null.
                            PasswordSettingViewModel.Instance.CurrenPasswordGroup = null;
                            PasswordSettingViewModel.Instance.DetailShow = "Collapsed";
                        }
                        catch (Exception ex)
                        {
                            LogManager.WriteLogEx(LOGLEVEL.ERROR, "返回密码列表失败：" + ex.Message + ex.StackTrace);
                        }
                    })
                };
            }
        }
    }
}
