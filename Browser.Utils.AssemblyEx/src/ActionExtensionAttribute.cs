using System;

namespace Browser.Utils.AssemblyEx
{
    /// <summary>
    /// 动作扩展属性
    /// </summary>
    public class ActionExtensionAttribute : Attribute
    {
        /// <summary>
        /// Group and name come from the attribute usage; ActionId, ActionName and ActionType are
        /// filled in by ExtensionHost when the type is registered.
        /// </summary>
        public ActionExtensionAttribute(string group, string name, string explain = "", Type parameType = null)
        {
            this.Name = name;
            this.Explain = explain;
            this.Group = group;
            this.ParameType = parameType;
        }
        /// <summary>
        /// 分组
        /// </summary>
        public string Group { get; set; }
        /// <summary>
        /// 名称
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// 描述
        /// </summary>
        public string Explain { get; set; }
        /// <summary>
        /// 参数类型
        /// </summary>
        public Type ParameType { get; set; }


        /// <summary>
        /// 全命名空间
        /// </summary>
        public string ActionId { get; set; }

        /// <summary>
        /// 唯一名称
        /// </summary>
        public string ActionName { get; set; }
        /// <summary>
        /// 类型
        /// </summary>
        public Type ActionType { get; set; }
    }
}
