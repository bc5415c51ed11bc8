using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

namespace RelationshipDepict.ThinkingMap
{
    /// <summary>
    /// Both searches walk only the visual tree, so elements that are not yet rendered are not
    /// found.
    /// </summary>
    public class VisualTreeHelperEx
    {
        //从子控件向上查找父控件 - Begin
        public static T FindVisualParent<T>(DependencyObject child) where T : DependencyObject
        {
            //get parent item
            DependencyObject parentObject = VisualTreeHelper.GetParent(child);

            //we've reached the end of the tree
            if (parentObject == null) return null;

            //check if the parent matches the type we're looking for
            T parent = parentObject as T;
            // Returns the nearest matching ancestor; the starting element itself is never tested.
            if (parent != null)
                return parent;
            else
                //use recursion to proceed with next level
                return FindVisualParent<T>(parentObject);
        }
        //从子控件向上查找父控件 - End

        //从父控件向下查找子控件 - Begin
        public static List<T> FindVisualChildren<T>(DependencyObject parent) where T : DependencyObject
        {
            DependencyObject obj = null;
            List<T> childList = new List<T>();

            // Depth-first: each match comes before its own descendants, and a match is still
            // searched further down.
            for (int i = 0; i <= VisualTreeHelper.GetChildrenCount(parent) - 1; i++)
            {
                obj = VisualTreeHelper.GetChild(parent, i);
                if (obj != null)
                {
                    if (obj is T)
                    {
                        childList.Add((T)obj);
                    }

                    // Recursion depth grows with tree depth, and the full list is built even if
                    // the caller needs one item.
                    childList.AddRange(FindVisualChildren<T>(obj));
                }
            }

            return childList;
        }
        //从父控件向下查找子控件 - End
    }
}
