// Stands in for Telerik.Windows.DragDrop.DragDropManager and DragInitializeEventArgs (Telerik UI for WPF): a press-and-move on an element asks its DragInitialize handlers for the data, then starts a WPF drag-and-drop with it.
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;

namespace Telerik.Windows.DragDrop
{
    public class DragInitializeEventArgs : EventArgs
    {
        public DragInitializeEventArgs(Point relativeStartPoint)
        {
            RelativeStartPoint = relativeStartPoint;
        }

        /// <summary>Where the press happened, relative to the element.</summary>
        public Point RelativeStartPoint { get; }

        public object Data { get; set; }

        public DragDropEffects AllowedEffects { get; set; } = DragDropEffects.All;

        /// <summary>
        /// The stub never shows DragVisual and never applies DragVisualOffset, unlike Telerik,
        /// which draws the visual under the cursor while the drag runs.
        /// </summary>
        public object DragVisual { get; set; }

        public Point DragVisualOffset { get; set; }
    }

    public delegate void DragInitializeEventHandler(object sender, DragInitializeEventArgs e);

    public static class DragDropManager
    {
        /// <summary>
        /// The stub registers and stores this value, but its drag logic never reads it, so it
        /// changes no drag; in Telerik it lets a drag start from elements that capture the mouse.
        /// </summary>
        public static readonly DependencyProperty AllowCapturedDragProperty =
            DependencyProperty.RegisterAttached("AllowCapturedDrag", typeof(bool), typeof(DragDropManager), new PropertyMetadata(false));

        private static readonly Dictionary<UIElement, List<DragInitializeEventHandler>> Handlers = new Dictionary<UIElement, List<DragInitializeEventHandler>>();
        private static readonly Dictionary<UIElement, Point> PressPoints = new Dictionary<UIElement, Point>();

        public static void SetAllowCapturedDrag(DependencyObject element, bool value)
        {
            element.SetValue(AllowCapturedDragProperty, value);
        }

        public static bool GetAllowCapturedDrag(DependencyObject element)
        {
            return (bool)element.GetValue(AllowCapturedDragProperty);
        }

        /// <summary>
        /// The stub starts drags on any UIElement that has a handler, with no AllowDrag check,
        /// unlike Telerik, where DragInitialize is raised only for elements with
        /// DragDropManager.AllowDrag set to true.
        /// </summary>
        public static void AddDragInitializeHandler(DependencyObject element, DragInitializeEventHandler handler)
        {
            var uiElement = element as UIElement;
            if (uiElement == null)
            {
                return;
            }
            if (!Handlers.TryGetValue(uiElement, out var list))
            {
                list = new List<DragInitializeEventHandler>();
                Handlers[uiElement] = list;
                uiElement.PreviewMouseLeftButtonDown += OnPress;
                uiElement.PreviewMouseMove += OnMove;
                uiElement.PreviewMouseLeftButtonUp += OnRelease;
            }
            list.Add(handler);
        }

        public static void RemoveDragInitializeHandler(DependencyObject element, DragInitializeEventHandler handler)
        {
            var uiElement = element as UIElement;
            if (uiElement == null || !Handlers.TryGetValue(uiElement, out var list))
            {
                return;
            }
            list.Remove(handler);
            if (list.Count == 0)
            {
                Handlers.Remove(uiElement);
                PressPoints.Remove(uiElement);
                uiElement.PreviewMouseLeftButtonDown -= OnPress;
                uiElement.PreviewMouseMove -= OnMove;
                uiElement.PreviewMouseLeftButtonUp -= OnRelease;
            }
        }

        private static void OnPress(object sender, MouseButtonEventArgs e)
        {
            var element = (UIElement)sender;
            PressPoints[element] = e.GetPosition(element);
        }

        private static void OnRelease(object sender, MouseButtonEventArgs e)
        {
            PressPoints.Remove((UIElement)sender);
        }

        /// <summary>Once the mouse has moved past the system drag distance with the button held, the handlers fill in the data and the drag starts.</summary>
        private static void OnMove(object sender, MouseEventArgs e)
        {
            var element = (UIElement)sender;
            if (e.LeftButton != MouseButtonState.Pressed || !PressPoints.TryGetValue(element, out var start))
            {
                return;
            }
            var now = e.GetPosition(element);
            if (Math.Abs(now.X - start.X) < SystemParameters.MinimumHorizontalDragDistance && Math.Abs(now.Y - start.Y) < SystemParameters.MinimumVerticalDragDistance)
            {
                return;
            }
            PressPoints.Remove(element);
            var args = new DragInitializeEventArgs(start);
            foreach (var handler in Handlers[element].ToArray())
            {
                handler(element, args);
            }
            if (args.Data != null)
            {
                System.Windows.DragDrop.DoDragDrop(element, args.Data, args.AllowedEffects);
            }
        }
    }
}
