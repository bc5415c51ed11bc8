/*
 * Provides an extension method that hit-tests a point on a UI element. It then climbs from the
 * element that was hit to the nearest ancestor of the requested type.
 */
using System.Windows;
using System.Windows.Media;

namespace RelationshipDepict.Analysis.Utils
{
    /// <summary>
    /// 命中测试帮助类
    /// </summary>
    public static class PhoneTestHelper
    {
        /// <summary>
        /// 在element坐标系中的point处做命中测试，返回命中元素自身或其最近的T类型祖先；未命中时为null
        /// </summary>
        public static T HitTestFirstItem<T>(this UIElement element, Point point) where T : DependencyObject
        {
            var hit = element.InputHitTest(point) as DependencyObject;
            while (hit != null)
            {
                if (hit is T found)
                {
                    return found;
                }
                // Visual and Visual3D nodes climb the visual tree. Other dependency objects, such
                // as content elements, are not in the visual tree, so their logical parent is
                // taken instead.
                hit = hit is Visual || hit is System.Windows.Media.Media3D.Visual3D
                    ? VisualTreeHelper.GetParent(hit)
                    : LogicalTreeHelper.GetParent(hit);
            }
            return null;
        }
    }
}
