/*
 * Searches a WPF visual tree depth-first for elements that match a type, a name or a predicate.
 * Each method recurses through VisualTreeHelper children in index order, so the first match
 * returned is the first one reached down the leftmost branches, not the shallowest.
 * GetDescendantByType and GetChild also test the element they are given, while FindVisualChild and
 * FindVisualChildItem inspect only its descendants.
 */
using System;
using System.Collections.Generic;

using System.Windows;
using System.Windows.Media;

namespace Miverio.IA.Client.Controls
{
    /// <summary>
    /// Visual操作类
    /// </summary>
    public static class VisualHelper
    {
        /// <summary>
        /// 遍历获得指定类型的Visual
        /// </summary>
        /// <param name="element">父Visual</param>
        /// <param name="type">指定类型</param>
        /// <returns></returns>
        [Obsolete("效果不佳")]
        public static Visual GetDescendantByType(Visual element, Type type)
        {
            if (element == null)
            {
                return null;
            }
            // The exact type is compared, so a subclass of the requested type does not match.
            if (element.GetType() == type)
            {
                return element;
            }
            Visual foundElement = null;
            // Applying the template builds the control's template children, so they are counted
            // and searched below.
            if (element is FrameworkElement) { (element as FrameworkElement).ApplyTemplate(); }
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(element); i++)
            {
                // If a child is not a Visual, the cast yields null, and the recursive call returns
                // null for that branch.
                foundElement = GetDescendantByType(VisualTreeHelper.GetChild(element, i) as Visual, type);
                if (foundElement != null)
                {
                    break;
                }
            }
            return foundElement;
        }

        public static T GetChild<T>(DependencyObject d) where T : DependencyObject
        {
            if (d == null)
            {
                return null;
            }
            // Unlike GetDescendantByType, this pattern match also accepts subclasses of T.
            if (d is T t)
            {
                return t;
            }
            int count = VisualTreeHelper.GetChildrenCount(d);

            for (int i = 0; i < count; i++)
            {
                DependencyObject obj = VisualTreeHelper.GetChild(d, i);
                // Depth-first: all of child 0's subtree is searched before child 1 is looked at.
                T tt = GetChild<T>(obj);
                if (tt != null)
                {
                    return tt;
                }
            }
            return null;
        }

        public static T FindVisualChild<T>(DependencyObject parent, Func<T, bool> predicate) where T : Visual
        {
            if (parent != null)
            {
                T childType = default(T);
                int count = VisualTreeHelper.GetChildrenCount(parent);
                for (int i = 0; i < count; i++)
                {
                    var child = (Visual)VisualTreeHelper.GetChild(parent, i);
                    // If a child is a T but fails the predicate, its own descendants are skipped.
                    // For example, a Grid that fails the predicate hides any Grid nested inside
                    // it.
                    childType = child as T;
                    if (childType == null)
                    {
                        childType = FindVisualChild<T>(child, predicate);
                        if (childType != null)
                        {
                            return childType;
                        }
                    }
                    else
                    {
                        if (predicate(childType))
                        {
                            return childType;
                        }
                    }
                }
            }
            return default(T);
        }

        /// <summary>
        /// The search is lazy, so it runs only while the caller enumerates. Each match is yielded
        /// before its own descendants.
        /// </summary>
        public static IEnumerable<T> FindVisualChild<T>(DependencyObject parent) where T : Visual
        {
            if (parent != null)
            {
                var numVisuals = VisualTreeHelper.GetChildrenCount(parent);
                for (var i = 0; i < numVisuals; i++)
                {
                    var child = VisualTreeHelper.GetChild(parent, i);
                    if (child != null && child is T)
                        yield return (T)child;

                    foreach (var descendants in FindVisualChild<T>(child))
                        yield return descendants;
                }
            }
        }

        public static T FindVisualChildItem<T>(DependencyObject obj, string name) where T : FrameworkElement
        {
            if (obj != null)
            {
                int count = VisualTreeHelper.GetChildrenCount(obj);
                for (int i = 0; i < count; i++)
                {
                    DependencyObject child = VisualTreeHelper.GetChild(obj, i);

                    // Names are compared with ordinal, case-sensitive string equality.
                    if (child != null && child is T && ((T)child).Name == name)
                        return (T)child;

                    T childOfChild = FindVisualChildItem<T>(child, name);
                    // A non-null result from the recursive call already has the requested name.
                    if (childOfChild != null && childOfChild != null && childOfChild.Name == name)
                        return childOfChild;
                }
            }
            // Returns null when there is no match or when obj is null.
            return null;
        }
    }
}
