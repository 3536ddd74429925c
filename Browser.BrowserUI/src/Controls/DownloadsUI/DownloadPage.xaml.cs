/*
 * Code-behind for a downloads tab that lists, searches, filters and acts on download records. It
 * keeps one master list, ViewModel.OriginalDataList, and after each change it rebuilds the
 * displayed DownloadSectionList from it through OriginalDataListToDataList, using either the whole
 * list or a filtered subset. The DownloadTool singleton reports new and in-progress downloads
 * through events, and those updates are queued on the dispatcher before they touch the list.
 * Window activation hands the list to DownloadTool.CheckIsDeleted. Clicks on list items cancel,
 * reveal or restart a download depending on its status, and deletions also call BrowserDbBusiness
 * so stored records are removed.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using Browser.BrowserCore;
using Browser.BrowserCore.Models;
using Browser.BrowserUI.Controls.HintUI;
using Browser.BrowserUI.Downloads;
using Browser.BrowserUI.Helpers;
using Browser.BrowserUI.Models;
using Browser.BrowserUI.Models.DownloadsUI;
using Browser.BrowserUI.Tabs;

namespace Browser.BrowserUI.Controls.DownloadsUI
{
	public partial class DownloadPage : TabContent
	{
		public DownloadPageViewModel ViewModel { get; set; }

		public DownloadPage()
		{
			this.InitializeComponent();
			this.ViewModel = new DownloadPageViewModel();
			base.DataContext = this.ViewModel;
			this.ListBox.SelectedIndex = 0;
			DownloadTool.GetInstance().DownloadBeganHandler += new Action<DownloadModel>(this.DownloadTool_DownloadBeganHandler);
			DownloadTool.GetInstance().DownloadingHandler += new Action<DownloadModel>(this.DownloadTool_DownloadingHandler);
			DownloadTool.GetInstance().WindowActivatedHandler += new Action(this.DownloadTool_WindowActivatedHandler);
		}

		/// <summary>
		/// Does nothing; in this class the list is rebuilt only by the event and click handlers.
		/// </summary>
		public override void RefreshPage()
		{
		}

		private void DownloadTool_DownloadBeganHandler(DownloadModel model)
		{
			// The event may arrive off the UI thread, so the update is queued on the dispatcher at
			// Background priority. The model goes in at index 0, so the newest download sits first
			// in the master list, and then the view list is rebuilt.
			this.Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(delegate()
			{
				this.ViewModel.OriginalDataList.Insert(0, model);
				this.ViewModel.DownloadSectionList = this.ViewModel.OriginalDataListToDataList();
			}));
		}

		private void DownloadTool_DownloadingHandler(DownloadModel model)
		{
			this.Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(delegate()
			{
				// The model is added only when no record has the same Id, so repeated progress
				// events for one download create no duplicates; a progress event for an unseen Id
				// is treated like a newly begun download.
				IEnumerable<DownloadModel> enumerable = from i in this.ViewModel.OriginalDataList
				where i.Id == model.Id
				select i;
				if (enumerable.FirstOrDefault<DownloadModel>() == null)
				{
					this.ViewModel.OriginalDataList.Insert(0, model);
					this.ViewModel.DownloadSectionList = this.ViewModel.OriginalDataListToDataList();
				}
			}));
		}

		private void DownloadTool_WindowActivatedHandler()
		{
			// Runs synchronously on the calling thread, with no dispatcher hop, unlike the two
			// download handlers.
			DownloadTool.GetInstance().CheckIsDeleted(this.ViewModel.OriginalDataList);
		}

		private void SearchTextBox_TextChanged(object sender, TextChangedEventArgs e)
		{
			// Search is a case-insensitive substring match on FileName over the whole master list,
			// ignoring the current filter; for example, typing "PDF" matches "report.pdf". Text of
			// zero length hides the tips and cancel button and restores the full list.
			string text = this.SearchTextBox.Text;
			if (text.Length > 0)
			{
				string lowerText = text.ToLower();
				this.SearchCancelButton.Visibility = Visibility.Visible;
				List<DownloadModel> list = (from i in this.ViewModel.OriginalDataList
				where i.FileName.ToLower().Contains(lowerText)
				select i).ToList<DownloadModel>();
				// The tip shows the text as typed, not lowercased, together with the match count.
				this.ViewModel.SearchResultTips = string.Format("符合\"{0}\"有 {1} 个结果", text, list.Count);
				this.ViewModel.IsShowSearchResultTips = true;
				this.ViewModel.DownloadSectionList = this.ViewModel.OriginalDataListToDataList(list);
			}
			else
			{
				this.ViewModel.IsShowSearchResultTips = false;
				this.SearchCancelButton.Visibility = Visibility.Collapsed;
				this.ViewModel.DownloadSectionList = this.ViewModel.OriginalDataListToDataList();
			}
		}

		private void SearchButton_Click(object sender, RoutedEventArgs e)
		{
			// Null arguments are harmless here because the text handler reads only SearchTextBox
			// and never uses sender or e.
			this.SearchTextBox_TextChanged(null, null);
		}

		private void SearchCancelButton_Click(object sender, RoutedEventArgs e)
		{
			this.SearchTextBox.Text = "";
		}

		private void AllDeletButton_Click(object sender, RoutedEventArgs e)
		{
			CustomNoticeControl customNoticeControl = new CustomNoticeControl("是否删除所有下载历史记录？你仍然可以从“下载”文件夹访问这些文件", "删除确认", new string[]
			{
				"取消",
				"全部删除"
			}, OptionType.WARNING_MESSAGE, true);
			// Each of the three dialog outcomes closes the mask; only ClickEventHandler also
			// changes data.
			customNoticeControl.ClickEventHandler += delegate(object s1, EventArgs e1)
			{
				// Only records whose status is not Downloading are removed, so active transfers
				// stay listed and can still be cancelled. The view is rebuilt before the database
				// call.
				this.ViewModel.OriginalDataList.RemoveAll((DownloadModel i) => i.Status != DownloadStatus.Downloading);
				this.ViewModel.DownloadSectionList = this.ViewModel.OriginalDataListToDataList();
				BrowserDbBusiness.DeleteDownloadCompleteModelsTable("");
				MaskHelper.CloseMask();
			};
			customNoticeControl.CancelEventHandler += delegate(object s1, EventArgs e1)
			{
				MaskHelper.CloseMask();
			};
			customNoticeControl.CloseEventHandler += delegate(object s1, EventArgs e1)
			{
				MaskHelper.CloseMask();
			};
			MaskHelper.ShowMaskDialog(customNoticeControl, null, 0.5);
		}

		private void FilterListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			try
			{
				this.SearchTextBox.Text = "";
				ListBox listBox = sender as ListBox;
				// SelectedItem must be a DownloadResultSearchModel. Any exception, such as a null
				// selection or a null Suffix, is swallowed by the empty catch. Filters always
				// start from OriginalDataList, so they never combine with a text search.
				DownloadResultSearchType type = (listBox.SelectedItem as DownloadResultSearchModel).Type;
				switch (type)
				{
				case DownloadResultSearchType.ALL:
					this.ViewModel.DownloadSectionList = this.ViewModel.OriginalDataListToDataList();
					break;
				// Each category uses string.Contains on its range string, so matching is by
				// substring: a lowercased suffix matches if it appears anywhere in that text. An
				// empty Suffix therefore matches every category, because string.Contains("") is
				// true.
				case DownloadResultSearchType.PDF:
				{
					List<DownloadModel> list = (from i in this.ViewModel.OriginalDataList
					where DownloadFileType.PDFTypeRange.Contains(i.Suffix.ToLower())
					select i).ToList<DownloadModel>();
					this.ViewModel.DownloadSectionList = this.ViewModel.OriginalDataListToDataList(list);
					break;
				}
				case DownloadResultSearchType.Document:
				{
					List<DownloadModel> list2 = (from i in this.ViewModel.OriginalDataList
					where DownloadFileType.DocumentTypeRange.Contains(i.Suffix.ToLower())
					select i).ToList<DownloadModel>();
					this.ViewModel.DownloadSectionList = this.ViewModel.OriginalDataListToDataList(list2);
					break;
				}
				case DownloadResultSearchType.Image:
				{
					List<DownloadModel> list3 = (from i in this.ViewModel.OriginalDataList
					where DownloadFileType.ImageTypeRange.Contains(i.Suffix.ToLower())
					select i).ToList<DownloadModel>();
					this.ViewModel.DownloadSectionList = this.ViewModel.OriginalDataListToDataList(list3);
					break;
				}
				case DownloadResultSearchType.CompressedFiles:
				{
					List<DownloadModel> list4 = (from i in this.ViewModel.OriginalDataList
					where DownloadFileType.CompressedFilesTypeRange.Contains(i.Suffix.ToLower())
					select i).ToList<DownloadModel>();
					this.ViewModel.DownloadSectionList = this.ViewModel.OriginalDataListToDataList(list4);
					break;
				}
				case DownloadResultSearchType.Other:
				{
					// The four ranges are joined with a separator, and the records kept are those
					// whose lowercased suffix is not a substring of the joined text, which makes
					// Other the complement of the four named categories.
					string types = string.Concat(new string[]
					{
						DownloadFileType.PDFTypeRange,
						"、",
						DownloadFileType.DocumentTypeRange,
						"、",
						DownloadFileType.ImageTypeRange,
						"、",
						DownloadFileType.CompressedFilesTypeRange
					});
					List<DownloadModel> list5 = (from i in this.ViewModel.OriginalDataList
					where !types.Contains(i.Suffix.ToLower())
					select i).ToList<DownloadModel>();
					this.ViewModel.DownloadSectionList = this.ViewModel.OriginalDataListToDataList(list5);
					break;
				}
				}
			}
			catch (Exception)
			{
			}
		}

		private void DownloadListItem_LeftButtonClick(object sender, RoutedEventArgs e)
		{
			// Completed records are shown in their folder, active ones are cancelled, and
			// Cancelled, Fail or Interuption records are restarted. Any other status does nothing.
			if (sender is DownloadListItem)
			{
				DownloadModel model = (sender as DownloadListItem).DataContext as DownloadModel;
				switch (model.Status)
				{
				case DownloadStatus.Downloading:
					DownloadTool.GetInstance().CancelledDownload(model);
					break;
				case DownloadStatus.Completed:
					DownloadTool.GetInstance().ShowInFolder(model);
					break;
				case DownloadStatus.Cancelled:
				case DownloadStatus.Fail:
				case DownloadStatus.Interuption:
					this.DownloadAgain(model);
					break;
				}
			}
		}

		private void DownloadListItem_DeleteClick(object sender, RoutedEventArgs e)
		{
			if (sender is DownloadListItem)
			{
				DownloadModel downloadModel = (sender as DownloadListItem).DataContext as DownloadModel;
				// An active transfer is cancelled before its record leaves the list; the database
				// deletion is keyed by FullPath.
				if (downloadModel.Status == DownloadStatus.Downloading)
				{
					DownloadTool.GetInstance().CancelledDownload(downloadModel);
				}
				this.ViewModel.OriginalDataList.Remove(downloadModel);
				this.ViewModel.DownloadSectionList = this.ViewModel.OriginalDataListToDataList();
				BrowserDbBusiness.DeleteDownloadCompleteModelsTable(downloadModel.FullPath);
			}
		}

		private void DownloadAgain(DownloadModel model)
		{
			// If File.Delete throws, the method stops before the record is removed or a tab opens.
			// On success the URL reopens in a new WebForm tab on the active main window through
			// ApplicationCommands.New.
			if (File.Exists(model.FullPath))
			{
				File.Delete(model.FullPath);
			}
			this.ViewModel.OriginalDataList.Remove(model);
			this.ViewModel.DownloadSectionList = this.ViewModel.OriginalDataListToDataList();
			OpenTabCommandParameters parameter = new OpenTabCommandParameters(model.Url, "新建标签页", "#FFF9F9F9", CysaliaBrowserType.WebForm);
			ApplicationCommands.New.Execute(parameter, BrowserData.ActiveMainWindow);
		}

		private void SearchTextBox_GotFocus(object sender, RoutedEventArgs e)
		{
			// A new SolidColorBrush is parsed from the hex string on each focus change; losing
			// focus restores the original fill and makes the border transparent.
			this.searchBorder.Background = Brushes.White;
			this.searchBorder.BorderBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FF1887F4"));
		}

		private void SearchTextBox_LostFocus(object sender, RoutedEventArgs e)
		{
			this.searchBorder.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#F5F5F5"));
			this.searchBorder.BorderBrush = Brushes.Transparent;
		}
	}
}
