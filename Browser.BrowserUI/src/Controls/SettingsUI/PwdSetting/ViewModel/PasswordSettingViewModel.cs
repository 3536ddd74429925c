/*
 * Loads the saved site accounts from the browser database, groups them by host and exposes them to
 * the password settings page through one shared view model instance. Loading happens on a
 * background task and the results are handed to the WPF dispatcher, because the bound
 * ObservableCollection must be changed on the UI thread. The initial load and RefreshData run the
 * same query and grouping, and both finish by calling SetSize. SetSize walks the main window's
 * logical tree to find the PasswordSetting view and sizes its list and detail controls from the
 * settings page's current size. Deletion asks for the password check and a confirmation, removes
 * groups from the list at once, then deletes their rows in the background.
 */
using Browser.BrowserUI.AllExtensions;
using Browser.BrowserUI.Controls.HintUI;
using Browser.BrowserUI.Helpers;
using Browser.CoreModels;
using Browser.Utils.SysCommon;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;

namespace Browser.BrowserUI.Controls.SettingsUI.PwdSetting.ViewModel
{
    /// <summary>
    /// Used only through the static Instance property, because the constructor is private.
    /// </summary>
    public class PasswordSettingViewModel : BaseViewModel
    {
        /// <summary>
        /// The group whose accounts are shown in the detail area; SetSize reads it directly to size
        /// that area.
        /// </summary>
        private PasswordGroup currenPasswordGroup;

        private static PasswordSettingViewModel _instance = null!;

        /// <summary>
        /// Visibility values are kept as strings such as "Visible" and "Collapsed" for binding.
        /// </summary>
        private string _detailShow = "Collapsed";

        private string _nodataTipShow = "Visible";

        /// <summary>
        /// Stays false until the first background load has filled PasswordGroups; RefreshData
        /// returns early while it is false.
        /// </summary>
        private bool _isLoadData=false;

        private PasswordSettingViewModel()
        {
            PasswordGroups = new ObservableCollection<PasswordGroup>();
            //搜索框输入的内容， 会触发 集合（CollectionChanged） 事件
            PasswordGroups.CollectionChanged += PasswordGroups_CollectionChanged;
            //配置数据
            var db = BrowserDbBusiness.BrowserDb;
            _ = Task.Run(() =>
            {
                //先把据查所有数据出来，然后用Linq进行排序操作
                var list = db.QuerySqlString<PasswordNode>(@"select rowid as RowId, Host,Username,Password, (case when ImgUrl = '' then (select imageUrl from BrowseHistory where addressHost = Host  order by id LIMIT 1 ) else ImgUrl end) as  ImgUrl  , (case when Title= '' then (select title from BrowseHistory where addressHost = Host  order by id LIMIT 1 ) else Title end) as  Title,Bz from AutoAccounts").OrderBy(m => m.Host).GroupBy(a => a.Host).ToList();
                List<PasswordGroup> GroupList = new();
                foreach (var item in list)
                {
                    PasswordGroup passwordGroup = new();
                    item.ToList().ForEach(a =>
                    {
                        // The SQL fallback only covers empty strings; null, blank or unmatched
                        // values get the built-in icon here instead.
                        if (string.IsNullOrWhiteSpace(a.ImgUrl))
                        {
                            a.ImgUrl = "pack://application:,,,/Browser.TaxBrowser;component/Resources/browser-o.png";
                        }
                        passwordGroup.PasswordNodes.Add(a);
                    });
                    // Taken after the icon substitution, so a group's picture is never blank; the
                    // group takes its image, host and title from its first account.
                    passwordGroup.ImgUrl = item.FirstOrDefault().ImgUrl;
                    // Hosts carry a fixed label prefix, and RefreshData compares these prefixed
                    // values when it matches the current group.
                    passwordGroup.Host = "网址：" + item.FirstOrDefault().Host;
                    passwordGroup.Title = item.FirstOrDefault().Title;
                    GroupList.Add(passwordGroup);
                }

                return GroupList;
            }).ContinueWith(s =>//用于 页面操作
            {
                // Background priority lets pending UI work run before the groups are added and
                // sized.
                Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() =>
                {
                    s.Result.ForEach(a =>
                    {
                        PasswordGroups.Add(a);
                    });
                    SetSize();
                    // Set only after the groups are added, so a search issued before then does
                    // nothing.
                    _isLoadData = true;
                }));
            });
        }

        private void PasswordGroups_CollectionChanged(object? sender, NotifyCollectionChangedEventArgs e)
        {
            // For example, removing the last selected group leaves Count at 0 and shows the
            // no-data tip again.
            if (PasswordGroups.Count == 0)
            {
                NodataTipShow = "Visible";
                return;
            }
            NodataTipShow = "Collapsed";
        }
        public ObservableCollection<PasswordGroup> PasswordGroups { get; set; }

        public PasswordGroup CurrenPasswordGroup
        {
            get { return currenPasswordGroup; }
            set
            {
                currenPasswordGroup = value;
                this.OnPropertyChanged("CurrenPasswordGroup");
            }
        }
        public string DetailShow
        {
            get => _detailShow;
            set
            {
                _detailShow = value;
                this.OnPropertyChanged("DetailShow");
            }
        }
        public string NodataTipShow
        {
            get => _nodataTipShow;
            set
            {
                _nodataTipShow = value;
                this.OnPropertyChanged("NodataTipShow");
            }
        }
        public ICommand DeleteCommand
        {
            get
            {
                // Each read of this property builds a new command object.
                return new DelegateCommand
                {
                    CommandAction = p =>
                    {
                        try
                        {
                            // Deletion goes ahead only if the password check passes.
                            if (!PasswordHelper.CheckPwd())
                            {
                                return;
                            }
                            // Only whole groups that are ticked are deleted, together with every
                            // account under them.
                            var deleteList = PasswordGroups.Where(x => x.IsSelected).ToList();
                            if (deleteList is null || deleteList.Count == 0)
                            {
                                ResultMsgWindow DeleteErrorMsg = new ResultMsgWindow("请勾选要删除的记录!", 3000, MessageType.WARNING_MESSAGE);
                                SetMsgWindowSite(DeleteErrorMsg);
                                DeleteErrorMsg.ShowDialog();
                                return;
                            }
                            bool isNeedDeleted = false;
                            CustomNoticeControl ConfirmDeleteMoudle = new CustomNoticeControl("确定要删除勾选的记录吗?", "删除确认", new string[] { "取消", "确认" }, OptionType.WARNING_MESSAGE, true);
                            // The flag is set only by the confirm handler. Deletion continues only
                            // if it is true by the time the code after ShowMaskDialog runs.
                            ConfirmDeleteMoudle.ClickEventHandler += (s, e) =>
                            {
                                isNeedDeleted = true;
                                MaskHelper.CloseMask();
                            };
                            MaskHelper.ShowMaskDialog(ConfirmDeleteMoudle, maskOpactity: 0.5);

                            if (!isNeedDeleted)
                            {
                                return;
                            }

                            // Groups leave the list before the database call, so the UI updates at
                            // once whatever the delete returns.
                            deleteList.ForEach(d =>
                            {
                                PasswordGroups.Remove(d);
                            });
                            SetSize();
                            _ = Task.Run(() =>
                              {
                                  // Passes the rowid of every account in the deleted groups,
                                  // collected while the query read them as RowId.
                                  return PasswordHelper.Delete(deleteList.SelectMany(a => a.PasswordNodes).Select(a => a.RowId).ToList());
                              }).ContinueWith(r =>
                              {
                                  // The success message appears only when the returned count is
                                  // above zero; a zero result gives no message.
                                  if (r.Result > 0)
                                  {
                                      Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() =>
                                      {
                                          ResultMsgWindow DeleteSuccessMsg = new ResultMsgWindow("删除成功", 1500, MessageType.SUCCESS_MESSAGE);
                                          SetMsgWindowSite(DeleteSuccessMsg);
                                          DeleteSuccessMsg.ShowDialog();
                                      }));
                                  }
                              });
                        }
                        catch (Exception)
                        {

                        }
                    }
                };
            }
        }

        public bool IsHadCheckPwd { get; set; }

        public static PasswordSettingViewModel Instance
        {
            get
            {
                // The first read creates the instance, which also starts the background load.
                if (_instance == null)
                {
                    _instance = new PasswordSettingViewModel();
                }
                return _instance;
            }
        }

        /// <summary>
        /// 设置弹出框的位置
        /// </summary>
        /// <param name="msgWindow"></param>
        public void SetMsgWindowSite(Window msgWindow)
        {
            msgWindow.Owner = Application.Current.MainWindow;
            // If the WindowContent or PasswordSetting view is not found, the window keeps its own
            // startup location and only the owner is set.
            var originalElem = Application.Current.MainWindow.LogicalTreeDepthFirstTraversal().OfType<WindowContent>().FirstOrDefault();

            if (originalElem is not null)
            {
                var passwordSetting = originalElem.SettingsPageInstance.LogicalTreeDepthFirstTraversal().OfType<PasswordSetting>().FirstOrDefault();

                if (passwordSetting is not null)
                {
                    msgWindow.WindowStartupLocation = WindowStartupLocation.Manual;
                    // Converts the tip control's top-left corner to main-window coordinates and
                    // then to screen coordinates, so the message opens at that corner.
                    Point originalTopLeft = passwordSetting.tipControl.TransformToVisual(Application.Current.MainWindow).Transform(new Point(0, 0));
                    var newpoint =Application.Current.MainWindow.PointToScreen(originalTopLeft);
                    msgWindow.Left = newpoint.X;
                    msgWindow.Top = newpoint.Y;
                }

            }

        }

        /// <summary>
        /// 搜索按钮点击后 刷新数据
        /// </summary>
        public void RefreshData()
        {
            if (_isLoadData==false)
            {
                return;
            }
            // Clears at once so the list empties while the query runs; the dispatcher step clears
            // again, leaving only this query's groups.
            PasswordGroups.Clear();
            //配置数据
            _ = Task.Run(() =>
            {
                var list = BrowserDbBusiness.BrowserDb.QuerySqlString<PasswordNode>(@"select rowid as RowId,Host,Username,Password, (case when ImgUrl = '' then (select imageUrl from BrowseHistory where addressHost = Host  order by id LIMIT 1 ) else ImgUrl end) as  ImgUrl  , (case when Title= '' then (select title from BrowseHistory where addressHost = Host  order by id LIMIT 1 ) else Title end) as  Title,Bz from AutoAccounts").OrderBy(m => m.Host).GroupBy(a => a.Host).ToList();
                List<PasswordGroup> GroupList = new();
                foreach (var item in list)
                {
                    PasswordGroup passwordGroup = new();
                    item.ToList().ForEach(a =>
                    {
                        if (string.IsNullOrWhiteSpace(a.ImgUrl))
                        {
                            a.ImgUrl = "pack://application:,,,/Browser.TaxBrowser;component/Resources/browser-o.png";
                        }
                        passwordGroup.PasswordNodes.Add(a);
                    });
                    passwordGroup.ImgUrl = item.FirstOrDefault().ImgUrl;
                    passwordGroup.Host ="网址："+ item.FirstOrDefault().Host;
                    passwordGroup.Title = item.FirstOrDefault().Title;
                    GroupList.Add(passwordGroup);
                }
                return GroupList;
            }).ContinueWith(s =>
            {
                Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() =>
                {
                    PasswordGroups.Clear();
                    s.Result.ForEach(a =>
                    {
                        PasswordGroups.Add(a);
                    });
                    //更新列表详情
                    if (CurrenPasswordGroup is not null)
                    {
                        var current = PasswordGroups.FirstOrDefault(b => b.Host==CurrenPasswordGroup.Host);
                        if (current is null) { 
                            Instance.CurrenPasswordGroup = null;
                            Instance.DetailShow = "Collapsed";
                        }
                        else {
                            CurrenPasswordGroup = current;
                        }
                    }               
                    SetSize();
                }));
            });
        }

        /// <summary>
        /// 重置数据大小
        /// </summary>
        public void SetSize()
        {
            try
            {
                var originalElem = Application.Current.MainWindow.LogicalTreeDepthFirstTraversal().OfType<WindowContent>().FirstOrDefault();
                if (originalElem is not null)
                {
                    var settingsPg = originalElem.SettingsPageInstance;
                    var passwordSetting = settingsPg.LogicalTreeDepthFirstTraversal().OfType<PasswordSetting>().FirstOrDefault();
                    if (passwordSetting is null)
                    {
                        return;
                    }
                    var listView = passwordSetting.lv;
                    var headerPart = passwordSetting.headerPart;
                    // The list is sized only when the page is wider than 686; narrower pages set
                    // the list width to 0.
                    if (settingsPg!=null && settingsPg.ActualWidth > 640 + 46)
                    {
                        //调整宽高
                        listView.Width = settingsPg.ActualWidth - 640 - 10 - 36;
                        // Example: an ActualWidth of 1000 gives 1000 - 640 - 10 - 36 = 314 for
                        // Width and MaxWidth.
                        listView.MaxWidth = settingsPg.ActualWidth - 640 - 10- 36;
                        //列表
                        var grouplist = Instance.PasswordGroups.ToList();
                        if (grouplist != null && grouplist.Count > 0)
                        {
                            int titleMaxLen = 20;
                            int letterWidth = 14;
                            int titleMax = grouplist.Max(a => a.Title?.Length ?? 0);
                            int pwdNumMax = grouplist.Max(a => a.CountStr.Length);
                            // Title widths are capped at 20 characters and each character counts
                            // as 14 units.
                            titleMax = titleMax > titleMaxLen ? titleMaxLen : titleMax;

                            int TitleMaxWidth = titleMax * letterWidth;
                            int CountMaxWidth = pwdNumMax * letterWidth;

                            // The fixed terms add up to 154. With Width 314, titles of 8
                            // characters (112) and counts of 3 characters (42), the host column
                            // gets 314 - 154 - 42 - 112 = 6; negative results are set to 0 below.
                            double HostMaxWidth = listView.Width - 18 - 20 - CountMaxWidth - TitleMaxWidth - 16 - 18 - 8 - 16 - 32 - 8 - 16 - 2;
                            //设置宽度
                            grouplist.ForEach(a =>
                            {
                                a.TitleMaxWidth = TitleMaxWidth;
                                a.CountMaxWidth = CountMaxWidth;
                                a.HostMaxWidth = HostMaxWidth<0? 0: HostMaxWidth;
                            });

                            //列表高度
                            double wheelHeight = (settingsPg.sv.ActualHeight - headerPart.ActualHeight - 36 - 10 - 70);
                            wheelHeight = wheelHeight > 0 ? wheelHeight : 0;
                            listView.MaxHeight = wheelHeight;

                            // Each row counts as 37 units plus 2. Ten groups want 372; if
                            // MaxHeight is 300, the list narrows by 10 and its height is clamped
                            // to 300.
                            double wantHeight = (37 * grouplist.Count) + 2;
                            if (wantHeight > 0 && wantHeight > listView.MaxHeight)
                            {
                                listView.Width = listView.Width - 10;
                                listView.MaxWidth = listView.MaxWidth - 10; 
                            }
                            wantHeight = (wantHeight > 0 && wantHeight > listView.MaxHeight) ? listView.MaxHeight : wantHeight;
                            listView.Height = wantHeight;
                        }
                    }
                    else
                    {
                        listView.Width = 0;
                    }

                    //详情区域
                    if (settingsPg!=null && Instance.currenPasswordGroup is not null)
                    {
                        var listbox = passwordSetting.lb;
                        var pwdNodeList = Instance.currenPasswordGroup.PasswordNodes.ToList();
                        // Example: a page width of 1000 gives 1000 - 718 = 282, which is clamped
                        // at 0 when negative.
                        double TxbWidth = settingsPg.ActualWidth - 640 - 10 - 32 - 34-2;
                        TxbWidth = TxbWidth > 0 ? TxbWidth : 0;
                        if (pwdNodeList != null && pwdNodeList.Count > 0)
                        {
                            //计算高
                            double wheelHeight = (settingsPg.sv.ActualHeight - 70 - 24);
                            wheelHeight = wheelHeight > 0 ? wheelHeight : 0;
                            // Each account in the detail list counts as 252 units. If the accounts
                            // need more than the available height, the text width drops by 10 and
                            // the height is clamped to the available height.
                            double wantHeight = 252 * pwdNodeList.Count;
                            if (wantHeight > 0 && wantHeight > wheelHeight)
                            {
                                TxbWidth -= 10;
                            }
                            wantHeight = wantHeight > wheelHeight ? wheelHeight : wantHeight;
                            // Halved so two text boxes share the width. Example: 282 - 10 = 272
                            // gives 136 each.
                            Instance.currenPasswordGroup.TxbWidth = TxbWidth / 2;
                            listbox.Height = wantHeight;
                            listbox.MaxHeight = wheelHeight;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Any failure while looking up or sizing controls is logged, and the controls are
                // left as they were.
                LogManager.WriteLogEx(LOGLEVEL.Error, "PasswordSetting调整控件大小失败：" + e.Message + e.StackTrace);
            }

        }
    }
}
