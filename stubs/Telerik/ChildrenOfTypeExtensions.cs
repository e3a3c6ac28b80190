// Stand-in for Telerik UI for WPF: the ChildrenOfType visual-tree helper.
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

namespace Telerik.Windows.Controls
{
    public static class ChildrenOfTypeExtensions
    {
        /// <summary>
        /// Walks the visual descendants of the element, template parts included, depth first,
        /// and yields those of type T as they are reached.
        /// </summary>
        public static IEnumerable<T> ChildrenOfType<T>(this DependencyObject element) where T : DependencyObject
        {
            if (element == null)
            {
                yield break;
            }
            var pending = new Stack<DependencyObject>();
            pending.Push(element);
            while (pending.Count > 0)
            {
                DependencyObject current = pending.Pop();
                if (!(current is Visual) && !(current is System.Windows.Media.Media3D.Visual3D))
                {
                    continue;
                }
                int count = VisualTreeHelper.GetChildrenCount(current);
                for (int i = count - 1; i >= 0; i--)
                {
                    pending.Push(VisualTreeHelper.GetChild(current, i));
                }
                if (current != element && current is T match)
                {
                    yield return match;
                }
            }
        }
    }
}
