using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;

namespace Browser.BrowserUI.AllExtensions
{
    /// <summary>
    /// 可视树、逻辑树遍历扩展（BrowserUI 与 TaxCommon 共用）
    /// </summary>
    public static class DependencyObjectTreeEx
    {
        /// <summary>
        /// 先序遍历可视树，包含节点本身
        /// </summary>
        public static IEnumerable<object> VisualTreeDepthFirstTraversal(this DependencyObject node)
        {
            if (node == null)
                yield break;

            yield return node;

            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(node); i++)
            {
                foreach (var child in VisualTreeDepthFirstTraversal(VisualTreeHelper.GetChild(node, i)))
                {
                    yield return child;
                }
            }
        }

        /// <summary>
        /// 先序遍历逻辑树，包含节点本身
        /// </summary>
        public static IEnumerable<object> LogicalTreeDepthFirstTraversal(this DependencyObject node)
        {
            if (node == null)
                yield break;

            yield return node;

            foreach (var child in LogicalTreeHelper.GetChildren(node).OfType<DependencyObject>().SelectMany(a => LogicalTreeDepthFirstTraversal(a)))
            {
                yield return child;
            }
        }

        /// <summary>
        /// 向上遍历可视树，从节点本身到根
        /// </summary>
        public static IEnumerable<DependencyObject> VisualTreeAncestory(this DependencyObject dependencyObject)
        {
            if (dependencyObject == null)
                throw new ArgumentNullException("dependencyObject");
            while (dependencyObject != null)
            {
                yield return dependencyObject;
                dependencyObject = VisualTreeHelper.GetParent(dependencyObject);
            }
        }
    }
}
