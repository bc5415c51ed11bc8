/*
 * Starts a Telerik drag-and-drop from any FrameworkElement. Setting AllowDrag adds or removes a
 * DragBehavior on the element once it is loaded, and DragData falls back to its DataContext. When
 * attached, the behavior handles drag initialization. It builds a semi-transparent snapshot of
 * Element, or of the element itself, as the drag visual. It also wraps DragData, Source, Format
 * and the snapshot element in a DropData object. PanelDropStatusBehavior accepts a drop only when
 * its own Format equals that Format.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Shapes;
using System.Windows.Threading;
using Telerik.Windows.Diagrams.Core;
using System.Windows.Interactivity;
using System.Windows.Input;
using Telerik.Windows.DragDrop;
using Telerik.Windows.Controls.Diagrams;

namespace RelationshipDepict.Diagram
{
    public class DragBehavior : Behavior<FrameworkElement>
    {
        public static readonly DependencyProperty SourceProperty =
            DependencyProperty.RegisterAttached("Source", typeof(string), typeof(DragBehavior), new PropertyMetadata(""));

        public static readonly DependencyProperty DragDataProperty =
           DependencyProperty.RegisterAttached("DragData", typeof(object), typeof(DragBehavior), new PropertyMetadata(null));

        public static readonly DependencyProperty AllowDragProperty =
         DependencyProperty.RegisterAttached("AllowDrag", typeof(bool), typeof(DragBehavior), new PropertyMetadata(false, AllowDragChanged));


        public static readonly DependencyProperty ElementProperty =
            DependencyProperty.RegisterAttached("Element", typeof(FrameworkElement), typeof(DragBehavior), new PropertyMetadata(null, ElementChanged));

        /// <summary>
        /// Format is the key a drop panel compares against; the default is an empty string.
        /// </summary>
        public static readonly DependencyProperty FormatProperty =
            DependencyProperty.RegisterAttached("Format", typeof(string), typeof(DragBehavior), new PropertyMetadata(string.Empty));

        public static string GetSource(DependencyObject obj)
        {
            return (string)obj.GetValue(SourceProperty);
        }

        public static void SetSource(DependencyObject obj, string value)
        {
            obj.SetValue(SourceProperty, value);
        }

        public static object GetDragData(DependencyObject obj)
        {
            return obj.GetValue(DragDataProperty);
        }

        public static void SetDragData(DependencyObject obj, object value)
        {
            obj.SetValue(DragDataProperty, value);
        }

        public static bool GetAllowDrag(DependencyObject obj)
        {
            return (bool)obj.GetValue(AllowDragProperty);
        }

        public static void SetAllowDrag(DependencyObject obj, bool value)
        {
            obj.SetValue(AllowDragProperty, value);
        }

        private static void AllowDragChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var ele = d as FrameworkElement;
            if (ele != null)
            {
                // The work is deferred to Loaded so the behaviors collection and DataContext are
                // ready. The handler uses the value from this change and runs on every Loaded
                // event of the element.
                ele.Loaded += (a, b) =>
                {
                    BehaviorCollection behaviorCollection = Interaction.GetBehaviors(ele);
                    if ((bool)e.NewValue)
                    {
                        DragBehavior behavior = new DragBehavior();
                        // Checking by exact type keeps at most one DragBehavior on the element,
                        // even if Loaded fires more than once.
                        if (behaviorCollection.FirstOrDefault((T) => T.GetType() == typeof(DragBehavior)) == null)
                        {
                            behaviorCollection.Add(behavior);
                            if (GetDragData(ele) == null && ele != null)
                            {
                                // DataContext is read only at this point, so a later DataContext
                                // change does not update the drag data.
                                SetDragData(ele, ele.DataContext);
                            }
                        }
                    }
                    else
                    {
                        var behavior = behaviorCollection.FirstOrDefault((T) => T.GetType() == typeof(DragBehavior));
                        if (behavior != null)
                        {
                            behaviorCollection.Remove(behavior);
                        }
                    }
                };


            }
        }

        public static FrameworkElement GetElement(DependencyObject obj)
        {
            return (FrameworkElement)obj.GetValue(ElementProperty);
        }

        public static void SetElement(DependencyObject obj, FrameworkElement value)
        {
            obj.SetValue(ElementProperty, value);
        }

        private static void ElementChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {

        }

        public static string GetFormat(DependencyObject obj)
        {
            return (string)obj.GetValue(FormatProperty);
        }

        public static void SetFormat(DependencyObject obj, string value)
        {
            obj.SetValue(FormatProperty, value);
        }

        protected override void OnAttached()
        {
            // Mouse capture is allowed during the drag, and the initialize handler is registered
            // on the element this behavior is attached to.
            DragDropManager.SetAllowCapturedDrag(AssociatedObject, true);
            DragDropManager.AddDragInitializeHandler(AssociatedObject, IniteDrag);
        }

        protected override void OnDetaching()
        {
            // Unregisters the handler added in OnAttached so a removed behavior no longer starts
            // drags.
            DragDropManager.RemoveDragInitializeHandler(AssociatedObject, IniteDrag);
            base.OnDetaching();
        }


        private ContentControl _dragVisual;

        private void IniteDrag(object sender, DragInitializeEventArgs e)
        {
            // A drag begun while the right button is held gets no visual or data from this
            // handler.
            if (Mouse.RightButton == MouseButtonState.Pressed)
            {
                return;
            }
            // Element lets the snapshot show a different element from the one the user grabs; it
            // is read from the element the behavior is attached to.
            FrameworkElement associatedElement = GetElement(this.AssociatedObject);
            if (associatedElement == null)
            {
                associatedElement = this.AssociatedObject;
            }
            VisualBrush visualBrush = new VisualBrush(associatedElement);
            visualBrush.Opacity = 0.8;
            visualBrush.Stretch = Stretch.Uniform;

            // The rectangle takes the rendered size of the element, and the brush paints the live
            // visual uniformly into it at 0.8 opacity.
            Rectangle dragVisual = new Rectangle() { Width = associatedElement.ActualWidth, Height = associatedElement.ActualHeight };
            dragVisual.Fill = visualBrush;

            this._dragVisual = new ContentControl() { Content = dragVisual };

            e.DragVisual = this._dragVisual;

            // Worked example: for a 200 by 100 element grabbed at (50, 30), the center is (100,
            // 50), so the offset is (-50, -20).
            Point startRelativePosition = new Point(associatedElement.ActualWidth / 2, associatedElement.ActualHeight / 2);

            e.DragVisualOffset = new Point(e.RelativeStartPoint.X - startRelativePosition.X,
                e.RelativeStartPoint.Y - startRelativePosition.Y);

            // Only Copy is allowed, so a drop target setting Effects to AllowedEffects gets Copy.
            e.AllowedEffects = DragDropEffects.Copy;
            // SourceElement is the snapshot element, which is Element when it is set, while the
            // other values are read from the element the behavior is attached to.
            e.Data = new DropData()
            {
                Value = GetDragData(this.AssociatedObject),
                SourceElement = associatedElement,
                Source = GetSource(this.AssociatedObject),
                Format = GetFormat(this.AssociatedObject)
            };
        }


    }
}
