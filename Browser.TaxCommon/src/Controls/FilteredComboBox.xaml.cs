/*
 * A user control that shows one QyzInfo record by name and opens a popup list that the user can
 * filter by name, pick from by mouse or keyboard, and extend through the LoadingMoreData callback.
 * StaticItemsSource is the master list. TaxModel.KmxxList is rebuilt from it when the popup opens,
 * when the search text changes and after a keyword search, and it grows when more records load on
 * scrolling. A real selection closes the popup and starts a background task that raises
 * ListViewSelectionChanging if a previous item had an id. ChangedItem then updates TaxModel.KmName
 * on the dispatcher and raises ListViewSelectionChanged. The isChange flag holds that path back
 * while filtering, arrow keys or JustSetShow move the selection, and SetItemsSource must run
 * before anything that reads StaticItemsSource.
 */
using Browser.BrowserUI;
using Browser.BrowserUI.Controls.HintUI;
using Browser.Models.ApiModels;
using Browser.TaxCommon.Models;
using Browser.TaxCommon.Models.TaxToolModel;
using Browser.Utils;
using Browser.Utils.PCApi;
using Browser.Utils.SysCommon;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Threading;

namespace Browser.TaxCommon.Controls
{
	public partial class FilteredComboBox : System.Windows.Controls.UserControl
	{
		public event EventHandler<ServiceEventArgs<bool>> txtName_Clicked;

		public event EventHandler<ServiceEventArgs<bool>> PopupCloseClicked;

		public event EventHandler<ServiceEventArgs<System.Windows.Controls.UserControl>> PopupOpenClicked;

		public event EventHandler<ServiceEventArgs<QyzInfo>> ListViewSelectionChanged;

		public event EventHandler<ServiceEventArgs<QyzInfo>> ListViewSelectionChanging;

		public int ListLoadStatus = -1;

		/// <summary>
		/// Index moved by Up/Down in the search box; it is seeded from SelectedIndex when the popup
		/// opens and kept between 0 and ItemsCount - 1.
		/// </summary>
		private int currentItemIndex;

		/// <summary>
		/// One-shot timer that hides tippopup 2000 ms after it opens.
		/// </summary>
		private System.Timers.Timer myTimer = new System.Timers.Timer();

		/// <summary>
		/// Set false on each popup open and true after the first arrow key moves focus out of the
		/// search box, so later arrows do not move focus again.
		/// </summary>
		private bool IsInListview;

		/// <summary>
		/// Set when a selection change removes an item with a non-empty khxxId, so the background
		/// step raises ListViewSelectionChanging first; that step clears it.
		/// </summary>
		private bool isChanging;

		/// <summary>
		/// While false, the next SelectionChanged skips closing the popup and notifying, and resets
		/// the flag to true.
		/// </summary>
		private bool isChange = true;

		/// <summary>
		/// True only during the Focus call in settxtNameSearchOpenState, so Popup_GotFocus leaves
		/// keyboard focus in the search box.
		/// </summary>
		private bool IsTxbNeedFocus;

		/// <summary>
		/// Master list, null until SetItemsSource runs; the other members that call methods on it
		/// need it to be set.
		/// </summary>
		private List<QyzInfo> StaticItemsSource { get; set; }

		/// <summary>
		/// Returns null whenever the list's source is anything other than a List&lt;QyzInfo&gt;.
		/// </summary>
		public List<QyzInfo> ItemsSource
		{
			get
			{
				if (ListViewKmxx?.ItemsSource is List<QyzInfo>)
				{
					return ListViewKmxx?.ItemsSource as List<QyzInfo>;
				}
				return null;
			}
			private set
			{
				if (ListViewKmxx != null)
				{
					ListViewKmxx.ItemsSource = value;
				}
			}
		}

		public int SelectedIndex
		{
			get
			{
				return ListViewKmxx.SelectedIndex;
			}
			set
			{
				ListViewKmxx.SelectedIndex = value;
			}
		}

		public QyzInfo SelectedItem
		{
			get
			{
				if (ListViewKmxx?.SelectedItem is QyzInfo)
				{
					return ListViewKmxx?.SelectedItem as QyzInfo;
				}
				return null;
			}
		}

		private QyzInfo OldSelectedItem { get; set; }

		public bool IsFocus { get; set; }

		public int ItemsCount
		{
			get
			{
				return (ListViewKmxx?.Items?.Count).Value;
			}
		}

		public bool IsOpen
		{
			get
			{
				return (Popup?.IsOpen).Value;
			}
			set
			{
				Popup.IsOpen = value;
			}
		}

		private bool isLoading;

		private double VerticalOffset;

		private double ViewportHeight;

		private double ExtentHeight;

		public bool IsLoading
		{
			get
			{
				return isLoading;
			}
			set
			{
				// Setting true must happen on the UI thread, and every shown caller that does so
				// is a UI handler; the false case is posted at Background priority because finally
				// blocks on worker threads set it.
				isLoading = value;
				if (isLoading == false)
				{
					this.Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() =>
					{
						popupBorder.IsEnabled = true;
						loadingHint.Visibility = Visibility.Collapsed;
					}));
				}
				else
				{
					popupBorder.IsEnabled = false;
					loadingHint.Visibility = Visibility.Visible;
				}
			}
		}

		/// <summary>
		/// Called with 0 and the keyword for a search and with 1 and the trimmed search text when
		/// scrolled to the end; returned items are merged into the master list by khxxId.
		/// </summary>
		public event Func<int, string, List<QyzInfo>> LoadingMoreData;

		public FilteredComboBox()
		{
			InitializeComponent();
		}

		/// <summary>
		/// 由客户端组件设置首次值
		/// </summary>
		/// <param name="sources"></param>
		public void SetItemsSource(List<QyzInfo> sources)
		{
			this.StaticItemsSource = sources;
			// The master list keeps the caller's reference, while the shown collection is a
			// separate copy of it.
			TaxModel.KmxxList = new ObservableCollection<QyzInfo>(sources);
		}

		/// <summary>
		/// 添加item到下拉框
		/// </summary>
		/// <param name="item"></param>
		public void AddToStaticList(QyzInfo item)
		{
			// Items whose khxxId is already present are ignored; an added item shows only after
			// the shown list is next rebuilt.
			if (!StaticItemsSource.Any(x => x.khxxId == item.khxxId))
			{
				StaticItemsSource.Add(item);
			}
		}

		// 开票失败、重填，只修改默认展示，不触发SelectionChanged事件
		public void JustSetShow(string Id)
		{
			// Suppressing isChange keeps the SelectionChanged raised by the index change silent.
			// An unknown id falls back to index 0. The index comes from the master list, so it
			// assumes the shown list is in the same order.
			isChange = false;
			int ts = StaticItemsSource.FindIndex(x => x.khxxId == Id);
			SelectedIndex = ts == -1 ? 0 : ts;
			// Reset here as well, since setting an unchanged index raises no SelectionChanged to
			// consume the flag.
			isChange = true;
			var kmName = SelectedItem?.khMc;
			TaxModel.KmName = kmName;
			ShowJBXXBtn();
		}

		/// <summary>
		/// SelectedNode 发生改变触发的事件(使用委托的方式)
		/// </summary>
		private void ChangedItem()
		{
			// Runs on a worker thread: UI state is read and written inside Dispatcher.Invoke, and
			// the event is raised on the worker after Invoke returns with the captured item.
			QyzInfo selectItem = null;
			this.Dispatcher.Invoke(() =>
			{
				if (ListViewKmxx.SelectedIndex == -1)
				{
					SelectedIndex = 0;
				}

				selectItem = SelectedItem;
				var selectName = selectItem?.khMc;
				if (TaxModel.KmName != selectName)
				{
					TaxModel.KmName = selectName;
				}
				ShowJBXXBtn();
			});
			ButtonModel.SkLoginGuideButton.ShowButton = "Collapsed";
			ListViewSelectionChanged?.Invoke(this, new ServiceEventArgs<QyzInfo>(selectItem));
		}

		private void ListViewKmxx_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			// Remember the outgoing item only if it has an id; the background step uses it to
			// decide whether ListViewSelectionChanging fires.
			if (e.RemovedItems.Count > 0)
			{
				var oldItem = e.RemovedItems[0] as QyzInfo;
				if (!StringEx.IsEmpty(oldItem.khxxId))
				{
					OldSelectedItem = oldItem;
					isChanging = true;
				}
			}

			if (isChange)
			{
				IsOpen = false; //通过设置Popup.IsOpen来尽快关闭

				if (e.AddedItems.Count > 0)
				{
					// Handlers of both selection events run on a thread-pool task, after the popup
					// was asked to close.
					Task.Run(() =>
					{
						if (isChanging)
						{
							if (OldSelectedItem != null)
							{
								if (!StringEx.IsEmpty(OldSelectedItem.khxxId))
								{
									ListViewSelectionChanging?.Invoke(this, new ServiceEventArgs<QyzInfo>(null));
								}
							}
						}

						isChanging = false;
						ChangedItem();
					});
				}
			}
			else
			{
				// A suppressed change consumes the flag, so the following selection notifies
				// again.
				isChange = true;
			}
			// Runs on every selection change, suppressed or not.
			ButtonModel.GxptButton.ReSet();
		}

		/// <summary>
		/// 打开搜索对话框
		/// </summary>
		private void Popup_Opened(object sender, EventArgs e)
		{
			PopupOpenClicked?.Invoke(this, new ServiceEventArgs<UserControl>(this));

			IsInListview = false;
			// Drops any earlier filter by rebuilding the shown list from the master list, then
			// scrolls to the selection and focuses the search box.
			currentItemIndex = SelectedIndex;
			TaxModel.KmxxList = new ObservableCollection<QyzInfo>(StaticItemsSource);
			ListViewKmxx.ScrollIntoView(SelectedItem);
			ShowJBXXBtn();
			txtNameSearch.Focus();
		}

		/// <summary>
		/// 关闭搜索对话框
		/// </summary>
		private void Popup_Closed(object sender, EventArgs e)
		{
			// Clearing the text fires txtNameSearch_TextChanged, which restores the full list;
			// focus then returns to the main window's HWND.
			txtNameSearch.Text = "";
			PopupCloseClicked?.Invoke(this, new ServiceEventArgs<bool>(true));
			HwndSource hwndSource = HwndSource.FromVisual(BrowserData.ActiveMainWindow) as HwndSource;
			if (hwndSource != null)
			{
				User32.SetFocus(hwndSource.Handle);
			}
		}

		private void ListViewKmxx_MouseEnter(object sender, MouseEventArgs e)
		{
			IsFocus = true;
			var pt = Mouse.GetPosition(Browser.BrowserUI.BrowserData.ActiveMainWindow);
			// When the pointer is at or above y = 72 relative to the main window, focus stays in
			// the search box.
			if (pt.Y <= 72)
			{
				txtNameSearch.Focus();
				return;
			}

			// The popup content has its own HWND; giving it Win32 focus lets the list take
			// keyboard input.
			var hwndSource = HwndSource.FromVisual(Popup.Child) as HwndSource;
			if (hwndSource != null)
			{
				User32.SetFocus(hwndSource.Handle);
			}
		}

		private void ListViewKmxx_MouseLeave(object sender, MouseEventArgs e)
		{
			IsFocus = false;
			txtNameSearch.Focus();
		}

		private void TextBlock_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			var text = (sender as TextBlock).Text;
			var customText = "登录";
			// The label looked for in txtName depends on ShowUIType.
			if (BrowserData.AppSettings.ShowUIType == "3")
			{
				customText = "登录慧盈";
			}
			// Clicking the name already shown or selected closes the popup and re-sends the
			// selection through SameReDo instead of opening the popup.
			if (txtName.Text == text || SelectedItem?.khMc == text)
			{
				IsOpen = false;
				SameReDo();
				return;
			}
			if (txtName.Text.Contains(customText))
			{
				txtName_Clicked(this, new ServiceEventArgs<bool>(true));
			}

		}

		/// <summary>
		/// Re-raises ListViewSelectionChanging with null and then ChangedItem for the current item,
		/// though it did not change; does nothing when no item with an id is selected.
		/// </summary>
		public void SameReDo()
		{
			var oldSelectItem = SelectedItem;
			if (oldSelectItem != null && !StringEx.IsEmpty(oldSelectItem.khxxId))
			{
				Task.Run(() =>
				{
					ListViewSelectionChanging?.Invoke(this, new ServiceEventArgs<QyzInfo>(null));
					ChangedItem();
				});
			}
		}

		private void txtName_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
		{
			settxtNameSearchOpenState();
		}

		private void settxtNameSearchOpenState()
		{
			// In this GxptButton state the popup is not toggled; a masked notice dialog is shown
			// instead and the mask closes with it.
			if (ButtonModel.GxptButton.ShowButton == "Visible" && ButtonModel.GxptButton.RunState == "2")
			{
				var enterpriseNoticeControl = new EnterpriseNoticeControl("当前客户的勾选认证数据同步SATP中，暂不能切换客户。", "知道了", false, false);
				enterpriseNoticeControl.CloseEventHandler += (s, ea) =>
				{
					MaskHelper.CloseMask();
				};
				MaskHelper.ShowMaskDialog(enterpriseNoticeControl, null, 0.5);
				return;
			}
			else
			{
				// Toggles the popup; opening it puts the caret at the start of the search box.
				IsOpen = !IsOpen;
				if (IsOpen)
				{
					IsTxbNeedFocus = true;
					txtNameSearch.Focus();
					IsTxbNeedFocus = false;
					txtNameSearch.Select(0, 0);
				}
			}
		}

		private void Popup_GotFocus(object sender, RoutedEventArgs e)
		{
			// Skips the redirect while settxtNameSearchOpenState is focusing the search box.
			if (IsTxbNeedFocus) return;

			var hwndSource = HwndSource.FromVisual(Popup.Child) as HwndSource;
			if (hwndSource != null)
			{
				User32.SetFocus(hwndSource.Handle);
			}
		}

		private void txtNameSearch_TextChanged(object sender, TextChangedEventArgs e)
		{
			// Rebuilding the shown list can change the ListView selection, and isChange keeps
			// those changes silent.
			isChange = false;
			if (!string.IsNullOrEmpty(txtNameSearch.Text.Trim()))
			{
				clearBtn.Visibility = Visibility.Visible;
				// Case-insensitive substring match on khMc, with items that have a null khMc left
				// out; for example " ab " trims to "ab" and matches "XAB".
				TaxModel.KmxxList = new ObservableCollection<QyzInfo>(StaticItemsSource.FindAll(t => t.khMc?.ToLower().Contains(txtNameSearch.Text.Trim().ToLower()) == true));
			}

			else
			{
				clearBtn.Visibility = Visibility.Collapsed;
				TaxModel.KmxxList = new ObservableCollection<QyzInfo>(StaticItemsSource);
				// Once the filter is cleared, scroll back to the current item, or else the last
				// one that was replaced.
				var oldItem = SelectedItem ?? OldSelectedItem;
				if (oldItem != null)
					ListViewKmxx.ScrollIntoView(oldItem);
			}
			isChange = true;
		}

		private void ListViewKmxx_PreviewKeyDown(object sender, KeyEventArgs e)
		{
			// Enter commits whatever is selected through the same path as a real selection, even
			// if the selection did not change.
			if (e.Key == Key.Enter)
			{
				IsOpen = false; //通过设置Popup.IsOpen来尽快关闭
				Task.Run(() =>
				{
					if (isChanging)
					{
						if (OldSelectedItem != null)
						{
							if (!StringEx.IsEmpty(OldSelectedItem.khxxId))
							{
								ListViewSelectionChanging?.Invoke(this, new ServiceEventArgs<QyzInfo>(null));
							}
						}
					}

					isChanging = false;
					ChangedItem();
				});
			}
			if (e.Key == Key.Up || e.Key == Key.Down)
			{
				// Arrow navigation inside the list does not notify; only Enter commits.
				isChange = false;
			}
		}

		private void txtNameSearch_PreviewKeyUp(object sender, KeyEventArgs e)
		{
			try
			{
				if (IsOpen == true)
				{
					if (e.Key == Key.Up || e.Key == Key.Down)
					{
						// When open, the arrow keys move focus on from the search box, and
						// currentItemIndex is clamped: with 3 items and index 2, Down gives 3,
						// which is clamped back to 2.
						txtNameSearch.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
					}
					if (e.Key == Key.Up)
					{
						--currentItemIndex;
						if (currentItemIndex < 0)
						{
							currentItemIndex = 0;
						}
					}
					else if (e.Key == Key.Down)
					{
						++currentItemIndex;
						if (currentItemIndex > this.ItemsCount - 1)
						{
							currentItemIndex = this.ItemsCount - 1;
						}
					}
					else if (e.Key == Key.Return)
					{
						// Return picks the only remaining item, or otherwise runs the keyword
						// search as the search icon does; any exception is swallowed.
						if (this.ItemsCount == 1)
						{
							txtNameSearch.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
							SelectedIndex = 0;
						}
						else
							searchIcon_PreviewMouseLeftButtonDown(null, null);
					}
				}
			}
			catch
			{
			}
		}

		/// <summary>
		/// 上下键移动焦点到listview
		/// </summary>
		private void MoveToListView()
		{
			if (IsInListview == false)
			{
				txtNameSearch.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
				IsInListview = true;
			}
		}

		private void UserControl_PreviewKeyDown(object sender, KeyEventArgs e)
		{
			// This tunnelling handler runs before the ListView's own, so isChange is already false
			// when arrows change the selection.
			if (e.Key == Key.Up || e.Key == Key.Down)
			{
				isChange = false;
				//上下键移动焦点到listview 在SelectionChanged禁止变化
				MoveToListView();
			}
		}

		public event EventHandler<MouseButtonEventArgs> JBXXClickHandler;

		/// <summary>
		/// 点击基本信息按钮，打开基本信息页面
		/// </summary>
		private void StackPanel_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
		{

			// Listeners receive a null sender and null arguments.
			JBXXClickHandler?.Invoke(null, null);
		}
		/// <summary>
		/// 是否显示基本信息按钮
		/// </summary>
		private void ShowJBXXBtn()
		{
			var textValue = txtName.Text;
			var item = SelectedItem;
			// Enabled only when the selected item has a khxxId and its khMc equals txtName's text
			// exactly.
			if (item?.khxxId == null || item?.khMc != textValue)
			{
				TaxModel.IsJbxxEnable = false;
			}
			else
				TaxModel.IsJbxxEnable = true;
		}

		/// <summary>
		/// 基本信息按钮被点击后，打开基本信息页面
		/// </summary>
		public void ShowJBXX()
		{
			if (JBXXClickHandler != null)
				JBXXClickHandler.Invoke(null, null);
		}

		private void UserControl_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
		{
			// A click while maingrid is disabled picks a message according to
			// FpcjButton.IsEnabledButton and shows it in tippopup.
			if (maingrid.IsEnabled == false && tippopup.IsOpen == false)
			{
				if (ButtonModel.FpcjButton.IsEnabledButton == false && tippopup.IsOpen == false)
				{
					tipTxt.Text = "正在进行发票采集，请勿切户操作！";
				}
				else
				{
					tipTxt.Text = "客户正在登录，请勿重复操作！";
				}
				tippopup.IsOpen = true;
			}
		}

		private void tippopup_Opened(object sender, EventArgs e)
		{
			// System.Timers.Timer fires on a thread-pool thread, so TimerEventProcessor closes the
			// tip through the dispatcher and stops the timer.
			myTimer.Elapsed += new System.Timers.ElapsedEventHandler(this.TimerEventProcessor);
			myTimer.Interval = 2000;
			myTimer.Start();
		}

		private void TimerEventProcessor(Object myObject, EventArgs myEventArgs)
		{
			this.Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() =>
			{
				tippopup.IsOpen = false;
			}));
			myTimer.Stop();
		}
		/// <summary>
		/// 滚动到底，加载更多
		/// </summary>
		/// <param name="e"></param>
		private void ListViewKmxx_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
		{
			// Loads more only on a downward wheel at the recorded bottom: offset 300, viewport 200
			// and extent 500 give 500 >= 500.
			if (e.Delta < 0)
			{
				if (this.VerticalOffset + this.ViewportHeight >= this.ExtentHeight)
				{
					this.ScrollEnded(txtNameSearch.Text.Trim());
				}
			}
		}

		/// <summary>
		/// 记录viewport viewoffset和extent的值
		/// </summary>
		private void ListViewKmxx_ScrollChanged(object sender, ScrollChangedEventArgs e)
		{
			// Cached for ListViewKmxx_PreviewMouseWheel, which has no scroll values of its own.
			this.VerticalOffset = e.VerticalOffset;
			this.ViewportHeight = e.ViewportHeight;
			this.ExtentHeight = e.ExtentHeight;
		}

		private void ScrollEnded(string keyword = null)
		{
			if (IsLoading == false && this.ListViewKmxx.ActualHeight == this.ListViewKmxx.MaxHeight)
				//不使用IsLoading代表当前正在加载中，所以需要使用ActualHeight和MaxHeight判断最大显示高度，也就是判断用户当前显示在底部
			{
				IsLoading = true;
				Task.Run(() =>
				{
					try
					{
						if (LoadingMoreData != null)
						{
							// New records are appended to the shown collection on the UI thread,
							// not rebuilt, so the list keeps its current contents.
							var newData = LoadingMoreData(1, keyword);
							if (newData != null && newData.Count > 0)
							{
								StaticItemsSource.AddRange(newData.Where(x => !StaticItemsSource.Any(y => y.khxxId == x.khxxId)));
								LogManager.WriteLogEx(LOGLEVEL.DEBUG, "企业数量：" + (StaticItemsSource.Count - 1));
								this.Dispatcher.Invoke(() =>
								{
									foreach (var item in newData)
									{
										TaxModel.KmxxList.Add(item);
									}
								});
							}

						}
					}
					catch (Exception)
					{

					}
					finally
					{
						// Exceptions from the callback are swallowed, and the loading state is
						// cleared either way.
						IsLoading = false;
					}
				});
			}
		}

		private void searchIcon_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			if (IsLoading == false)
			{
				IsLoading = true;
				// The keyword is read on the UI thread before the task starts, since the TextBox
				// cannot be read from a worker.
				var keyword = txtNameSearch.Text.Trim();
				Task.Run(() =>
				{
					try
					{
						if (LoadingMoreData != null)
						{
							var newData = LoadingMoreData(0, keyword);
							if (newData != null && newData.Count > 0)
							{
								StaticItemsSource.AddRange(newData.Where(x => !StaticItemsSource.Any(y => y.khxxId == x.khxxId)));
								// After the merge, the shown list is replaced with the master
								// items whose name contains the keyword.
								TaxModel.KmxxList = new ObservableCollection<QyzInfo>(StaticItemsSource.FindAll(t => t.khMc?.ToLower().Contains(keyword.ToLower()) == true));
							}
						}
					}
					catch (Exception)
					{

					}
					finally
					{
						IsLoading = false;
					}
				});
			}
		}

		private void clear_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			// Clearing the text fires txtNameSearch_TextChanged, which restores the full list and
			// hides this button.
			txtNameSearch.Text = "";
		}

		private void tippopup_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
		{
			tippopup.IsOpen = false;
		}
	}
}
