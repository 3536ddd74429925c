/*
 * Gives a UserControl a per-instance bag of named values of any type, so callers can attach ad hoc
 * settings without declaring properties. Values are written and read by string key, and every
 * write raises ExtensibleVariableChanged with the control, key and new value so listeners can
 * react.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace Browser.BrowserUI.Controls
{
    /// <summary>
    /// UserControl类的扩展，用于存储一些大量变换且无需预定义的值字段（如同CSS里的background等）
    /// </summary>
    public class ExtensibleUserControl : UserControl
    {
        /// <summary>
        /// 声明值字段的字典
        /// </summary>
        private readonly Dictionary<string, dynamic> ExtensibleVariables = new Dictionary<string, dynamic>();

        /// <summary>
        /// ExtensibleVariable值发生改变时发生
        /// </summary>
        public event Action<ExtensibleUserControl, string, dynamic> ExtensibleVariableChanged;

        /// <summary>
        /// 获取一个值字段
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public dynamic TryGetExtensibleVariable(string key)
        {
            // A missing key and a key stored with null both return null, so callers cannot tell
            // them apart. A null key makes the Dictionary throw.
            if (ExtensibleVariables.ContainsKey(key))
                return ExtensibleVariables[key];
            else
                return null;//获取失败返回null，需要用is !is来判断是否为null
        }

        /// <summary>
        /// 设置一个值字段
        /// </summary>
        /// <param name="key"></param>
        /// <param name="val"></param>
        public void SetExtensibleVariable(string key, dynamic val)
        {
            // Adds the key on first use and overwrites it afterwards.
            if (ExtensibleVariables.ContainsKey(key))
                ExtensibleVariables[key] = val;
            else
                ExtensibleVariables.Add(key, val);

            // Raised after every set, including when the new value equals the old one.
            ExtensibleVariableChanged?.Invoke(this, key, val);
        }
    }
}
