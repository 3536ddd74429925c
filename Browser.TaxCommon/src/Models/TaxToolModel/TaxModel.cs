using Browser.Models.ApiModels;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace Browser.TaxCommon.Models.TaxToolModel
{
    /// <summary>
    /// 客户下拉框的共用数据；XAML 以静态属性绑定（StaticPropertyChanged 通知界面刷新）
    /// </summary>
    public class TaxModel
    {
        public static event EventHandler<PropertyChangedEventArgs> StaticPropertyChanged;

        private static ObservableCollection<QyzInfo> kmxxList = new ObservableCollection<QyzInfo>();
        /// <summary>
        /// 客户列表
        /// </summary>
        public static ObservableCollection<QyzInfo> KmxxList
        {
            get { return kmxxList; }
            set { kmxxList = value; OnStaticPropertyChanged(nameof(KmxxList)); }
        }

        private static string kmName;
        /// <summary>
        /// 当前客户名称
        /// </summary>
        public static string KmName
        {
            get { return kmName; }
            set { kmName = value; OnStaticPropertyChanged(nameof(KmName)); }
        }

        private static bool isJbxxEnable;
        /// <summary>
        /// 基本信息按钮是否可用
        /// </summary>
        public static bool IsJbxxEnable
        {
            get { return isJbxxEnable; }
            set { isJbxxEnable = value; OnStaticPropertyChanged(nameof(IsJbxxEnable)); }
        }

        private static void OnStaticPropertyChanged(string name)
        {
            StaticPropertyChanged?.Invoke(null, new PropertyChangedEventArgs(name));
        }
    }
}
