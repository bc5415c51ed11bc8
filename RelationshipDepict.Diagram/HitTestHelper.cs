/*
 * Extension methods on Visual that run WPF hit tests with a geometry or a point and return visuals
 * of type T found there. Each passes a filter that never prunes the tree and a result callback.
 * VisualTreeHelper.HitTest calls that callback synchronously for each hit, front-most first, so
 * the captured variables are filled before the method returns. The HitTestItem overloads collect
 * every hit that is itself a T, while the HitTestFirstItem overloads stop at the first hit that is
 * a T or sits inside one.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using Telerik.Windows.Controls;

namespace RelationshipDepict.Diagram
{
    public static class HitTestHelper
    {
        /// <summary>
        /// 点击Visual上面的对象
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="visual"></param>
        /// <param name="g"></param>
        /// <returns></returns>
        public static List<T> HitTestItem<T>(this Visual visual, Geometry g) where T : DependencyObject
        {
            List<T> result = new List<T>();

            HitTestFilterCallback filterCallback = delegate (DependencyObject potentialHitTestTarget)
            {
                // Continue descends into every visual, so nothing is skipped before the result
                // callback sees it.
                return HitTestFilterBehavior.Continue;
            };

            HitTestResultCallback resultCallback = delegate (HitTestResult f)
            {
                // Only the visual reported as hit is tested, not its ancestors. A T that draws
                // nothing of its own is therefore found only through its children, and only by
                // HitTestFirstItem.
                if (f.VisualHit is T)
                {
                    var t = f.VisualHit as T;
                    result.Add(t);
                }

                // Continue keeps reporting overlapping visuals, so the list can hold several items
                // ordered front to back.
                return HitTestResultBehavior.Continue;
            };

            GeometryHitTestParameters hitTestParameters = new GeometryHitTestParameters(g);
            VisualTreeHelper.HitTest(visual, filterCallback, resultCallback, hitTestParameters);

            return result;
        }

        /// <summary>
        /// 点击visual上面的对象，有一个匹配到的就返回（从上往下找第一个）
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="visual"></param>
        /// <param name="g"></param>
        /// <returns></returns>
        public static T HitTestFirstItem<T>(this Visual visual, Geometry g) where T : DependencyObject
        {
            // Remains null when no hit matches.
            T result = null;
            HitTestFilterCallback filterCallback = delegate (DependencyObject potentialHitTestTarget)
            {
                return HitTestFilterBehavior.Continue;
            };

            HitTestResultCallback resultCallback = delegate (HitTestResult f)
            {

                if (f.VisualHit is T)
                {
                    result = f.VisualHit as T;
                    // Because hits arrive front to back, stopping here returns the top-most match.
                    return HitTestResultBehavior.Stop;
                }

                FrameworkElement fElement = f.VisualHit as FrameworkElement;

                // Fallback for a hit on a visible FrameworkElement nested in a T, such as a
                // TextBlock inside a T. The nearest T ancestor found by Telerik's ParentOfType is
                // returned, and other visual kinds skip this step.
                if (fElement != null && fElement.Visibility == Visibility.Visible && f.VisualHit.ParentOfType<T>() != null)
                {
                    result = f.VisualHit.ParentOfType<T>();
                    return HitTestResultBehavior.Stop;
                }

                return HitTestResultBehavior.Continue;
            };

            GeometryHitTestParameters hitTestParameters = new GeometryHitTestParameters(g);

            VisualTreeHelper.HitTest(visual, filterCallback, resultCallback, hitTestParameters);

            return result;
        }  

        /// <summary>
        /// Point version of the geometry overload above, with the same first-match and ancestor
        /// rules.
        /// </summary>
        public static T HitTestFirstItem<T>(this Visual visual, Point p) where T : DependencyObject
        {
            T result = null;
            HitTestFilterCallback filterCallback = delegate (DependencyObject potentialHitTestTarget)
            {
                return HitTestFilterBehavior.Continue;
            };

            HitTestResultCallback resultCallback = delegate (HitTestResult f)
            {

                if (f.VisualHit is T)
                {
                    result = f.VisualHit as T;
                    return HitTestResultBehavior.Stop;
                }

                FrameworkElement fElement = f.VisualHit as FrameworkElement;

                if(fElement != null && fElement.Visibility == Visibility.Visible && f.VisualHit.ParentOfType<T>() != null)
                {
                    result = f.VisualHit.ParentOfType<T>();
                    return HitTestResultBehavior.Stop;
                }

                return HitTestResultBehavior.Continue;
            };

            PointHitTestParameters hitTestParameters = new PointHitTestParameters(p);

            VisualTreeHelper.HitTest(visual, filterCallback, resultCallback, hitTestParameters);

            return result;
        }

        /// <summary>
        /// The class constraint lets T be an interface implemented by visuals.
        /// </summary>
        public static List<T> HitTestItem<T>(this Visual visual,Point p, HitTestResultBehavior resultBehavior = HitTestResultBehavior.Continue) where T:class
        {
            List<T> result = new List<T>();
            HitTestFilterCallback filterCallback = delegate (DependencyObject potentialHitTestTarget)
            {
                return HitTestFilterBehavior.Continue;
            };

            HitTestResultCallback resultCallback = delegate (HitTestResult f)
            {

                if (f.VisualHit is T)
                {
                    var t = f.VisualHit as T;
                    result.Add(t);
                }

                return HitTestResultBehavior.Continue;
            };

            PointHitTestParameters hitTestParameters = new PointHitTestParameters(p);

            VisualTreeHelper.HitTest(visual, filterCallback, resultCallback, hitTestParameters);


            return result;
           
        }
    }
}
