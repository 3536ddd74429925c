/*
 * Wraps the Dragablz tab items in an observable collection, created empty by the constructor so it
 * starts non-null.
 */
using Dragablz;
using System.Collections.ObjectModel;

namespace Browser.BrowserUI.Models
{
    /// <summary>
    /// Tab集合控件模型
    /// </summary>
    public class TabablzControlModel
    {
        public ObservableCollection<HeaderedItemViewModel> Items { get; set; }

        public TabablzControlModel()
        {
            Items = new ObservableCollection<HeaderedItemViewModel>();
        }

    }
}
