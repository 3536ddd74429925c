/*
 * Represents one saved login entry and carries the commands that edit or delete it from the shared
 * password settings view. Editing works on a reflective copy: the entry's values are copied into a
 * fresh node that backs the edit dialog, saved through PasswordHelper, and only on success copied
 * back, so the visible entry changes. Deleting removes the entry from the current group at once,
 * runs the store delete on a worker thread, then returns to the UI thread to report the result.
 * When that leaves the group empty, it also drops the group and hides the detail panel.
 */
using Browser.BrowserUI.Controls.HintUI;
using Browser.BrowserUI.Helpers;
using Browser.CoreModels;
using Browser.Utils.PCApi;
using Browser.Utils.SysCommon;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;

namespace Browser.BrowserUI.Controls.SettingsUI.PwdSetting.ViewModel
{
    public class PasswordNode : BaseViewModel
    {
        private string _Host;
        private string _Username;
        private string _Password;
        private string _ImgUrl;
        private string _Title;
        /// <summary>
        /// Key passed to PasswordHelper.Delete to remove this entry from the store.
        /// </summary>
        private int _RowId;
        private string _Bz;

        public string Host { get => _Host; set { _Host = value; OnPropertyChanged(nameof(Host)); } }
        public string Username { get => _Username; set { _Username = value; OnPropertyChanged(nameof(Username)); } }
        public string Password { get => _Password; set { _Password = value; OnPropertyChanged(nameof(Password)); } }
        public string ImgUrl { get => _ImgUrl; set { _ImgUrl = value; OnPropertyChanged(nameof(ImgUrl)); } }
        public string Title { get => _Title; set { _Title = value; OnPropertyChanged(nameof(Title)); } }
        public int RowId { get => _RowId; set { _RowId = value; OnPropertyChanged(nameof(RowId)); } }
        public string Bz { get => _Bz; set { _Bz = value; OnPropertyChanged(nameof(Bz)); } }
        public ICommand EditCommand
        {
            get
            {
                return new DelegateCommand
                {
                    CommandAction = new Action<object>(p =>
                    {
                        try
                        {
                            // Requires a current group on the shared view model; with none, this
                            // line throws and the catch below logs it.
                            PasswordSettingViewModel.Instance.CurrenPasswordGroup.CurrenPasswordNode = this;
                            UpdatePasswordControl updatePasswordControl = new UpdatePasswordControl();
                            PasswordNode passwordNode = new PasswordNode();
                            // The dialog edits a copy, so typing in it leaves this entry untouched
                            // until a save succeeds.
                            updatePasswordControl.DataContext = Clone(passwordNode);
                            updatePasswordControl.ClickEventHandler += (s, e) =>
                            {
                                // A positive return counts as success; zero or less shows the
                                // failure message and does not close the mask, so the copy keeps
                                // its edits.
                                if (PasswordHelper.Unpdate(passwordNode) > 0)
                                {
                                    new ResultMsgWindow("保存成功", 1500, MessageType.SUCCESS_MESSAGE) { Owner = Application.Current.MainWindow }.ShowDialog();
                                    MaskHelper.CloseMask();
                                    // Copying back goes through the property setters, which raise
                                    // change notification for each field, so the list row shows
                                    // the saved values.
                                    passwordNode.Clone(this);
                                }
                                else
                                {
                                    new ResultMsgWindow("保存失败", 2000, MessageType.ERROR_MESSAGE) { Owner = Application.Current.MainWindow }.ShowDialog();
                                }
                            };
                            MaskHelper.ShowMaskDialog(updatePasswordControl, null, 0.5);
                        }
                        catch (Exception ex)
                        {
                            LogManager.WriteLogEx(LOGLEVEL.ERROR, "编辑密码明细失败：" + ex.Message + ex.StackTrace);
                        }
                    })
                };
            }
        }
        public ICommand DeleteDetailCommand
        {
            get
            {
                return new DelegateCommand
                {
                    CommandAction = new Action<object>(p =>
                    {
                        try
                        {
                            // Removing first updates the list and, through the group's collection
                            // handler, its count before the store delete finishes.
                            PasswordSettingViewModel.Instance.CurrenPasswordGroup.PasswordNodes.Remove(this);
                            // The continuation runs off the UI thread, so every UI change below
                            // goes through the dispatcher.
                            Task.Run(() => PasswordHelper.Delete(new List<int> { RowId })).ContinueWith(r =>
                            {
                                // Nothing is shown when the delete returns zero or less.
                                if (r.Result > 0)
                                {
                                    Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Background, (Action)(() =>
                                    {
                                        new ResultMsgWindow("删除成功", 1500, MessageType.SUCCESS_MESSAGE) { Owner = Application.Current.MainWindow }.ShowDialog();
                                        // The null check covers a return to the list while the
                                        // delete was running. When the last entry is gone, the
                                        // panel is hidden, the empty group is removed from the
                                        // list and the current group is cleared, in that order.
                                        if (PasswordSettingViewModel.Instance.CurrenPasswordGroup != null && PasswordSettingViewModel.Instance.CurrenPasswordGroup.PasswordNodes.Count == 0)
                                        {
                                            PasswordSettingViewModel.Instance.DetailShow = "Collapsed";
                                            PasswordSettingViewModel.Instance.PasswordGroups.Remove(PasswordSettingViewModel.Instance.CurrenPasswordGroup);
                                            PasswordSettingViewModel.Instance.CurrenPasswordGroup = null;
                                        }
                                        PasswordSettingViewModel.Instance.SetSize();
                                    }));
                                }
                            });
                        }
                        catch (Exception ex)
                        {
                            LogManager.WriteLogEx(LOGLEVEL.ERROR, "删除密码明细失败：" + ex.Message + ex.StackTrace);
                        }
                    })
                };
            }
        }
        /// <summary>
        /// Copies every public property value of this node onto passwordNode and returns that
        /// target. Values that are ICommand are skipped because the command properties have no
        /// setter, so SetValue would throw on them. Each copied property goes through its setter
        /// and raises change notification. Strings are copied by reference, which is enough because
        /// they are immutable.
        /// </summary>
        public PasswordNode Clone(PasswordNode passwordNode)
        {
            var p = GetType().GetProperties();

            foreach (var item in p)
            {
                var data = item.GetValue(this);
                if (!(data is ICommand))
                {
                    item.SetValue(passwordNode, data);
                }
            }
            return passwordNode;
        }
    }
}
