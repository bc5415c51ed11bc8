/*
 * Extension methods that hit-test a visual's subtree with WPF's VisualTreeHelper.HitTest, either
 * at a point or against a geometry, and pick out the hit visuals of a requested type. The list
 * overloads collect every hit that is itself a T. The HitTestFirstItem overloads stop at the first
 * hit that is a T, or at the first visible FrameworkElement that has a T ancestor. All of them
 * share one filter that lets every element be tested.
 */
using System.Collections.Generic;
using System.Windows.Media;
using System.Windows;
using Telerik.Windows.Controls;

namespace RelationshipDepict.ThinkingMap
{
	public static class HitTestHelper
	{
		public static List<T> HitTestItem<T>(this System.Windows.Media.Visual visual, System.Windows.Media.Geometry g) 
			where T : DependencyObject
		{
			List<T> result = new List<T>();
			VisualTreeHelper.HitTest(visual, filterCallback, f =>
			{
				if (f.VisualHit is T)
				{
					T item = f.VisualHit as T;
					result.Add(item);
				}
				// Returning Continue keeps the walk going, so every overlapping T under the
				// geometry is collected, not just the topmost one.
				return System.Windows.Media.HitTestResultBehavior.Continue;
			}, new System.Windows.Media.GeometryHitTestParameters(g));
			return result;
		}

		public static T HitTestFirstItem<T>(this System.Windows.Media.Visual visual, System.Windows.Media.Geometry g)
			where T : DependencyObject
		{
			T item = null;
			VisualTreeHelper.HitTest(visual, filterCallback, f =>
			{
				// WPF reports hits starting from the topmost visual, so the match taken here is
				// the frontmost one.
				if (f.VisualHit is T)
				{
					item = f.VisualHit as T;
					return System.Windows.Media.HitTestResultBehavior.Stop;
				}
				else
				{
					// A hit on an inner part, such as an element inside a template, still resolves
					// to its enclosing T through Telerik's ParentOfType, but only when that part
					// is visible.
					FrameworkElement ele = f.VisualHit as FrameworkElement;
					if (ele != null && ele.Visibility == Visibility.Visible && ele.ParentOfType<T>() != null)
					{
						item = ele.ParentOfType<T>();
						return System.Windows.Media.HitTestResultBehavior.Stop;
					}
				}
				return System.Windows.Media.HitTestResultBehavior.Continue;
			}, new System.Windows.Media.GeometryHitTestParameters(g));
			return item;
		}

		public static T HitTestFirstItem<T>(this System.Windows.Media.Visual visual, Point p)
			where T : DependencyObject
		{
			T item = null;
			VisualTreeHelper.HitTest(visual, filterCallback, f =>
			{
				if (f.VisualHit is T)
				{
					item = f.VisualHit as T;
					return System.Windows.Media.HitTestResultBehavior.Stop;
				}
				else
				{
					FrameworkElement ele = f.VisualHit as FrameworkElement;
					if (ele != null && ele.Visibility == Visibility.Visible && ele.ParentOfType<T>() != null)
					{
						item = ele.ParentOfType<T>();
						return System.Windows.Media.HitTestResultBehavior.Stop;
					}
				}
				return System.Windows.Media.HitTestResultBehavior.Continue;
			}, new System.Windows.Media.PointHitTestParameters(p));
			return item;
		}

		public static List<T> HitTestItem<T>(this System.Windows.Media.Visual visual, Point p, System.Windows.Media.HitTestResultBehavior resultBehavior = System.Windows.Media.HitTestResultBehavior.Continue)
			where T : class
		{
			List<T> result = new List<T>();
			VisualTreeHelper.HitTest(visual, filterCallback, f =>
			{
				if (f.VisualHit is T)
				{
					T item = f.VisualHit as T;
					result.Add(item);
				}
				return System.Windows.Media.HitTestResultBehavior.Continue;
			}, new System.Windows.Media.PointHitTestParameters(p));
			return result;
		}

		/// <summary>
		/// Returning Continue for every candidate means no branch of the visual tree is skipped or
		/// pruned.
		/// </summary>
		private static System.Windows.Media.HitTestFilterBehavior filterCallback(DependencyObject potentialHitTestTarget)
		{
			return System.Windows.Media.HitTestFilterBehavior.Continue;
		}
	}
}
