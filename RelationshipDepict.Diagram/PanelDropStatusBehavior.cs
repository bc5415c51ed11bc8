/*
 * Turns a Panel into a drop target for DropData drags started by DragBehavior, showing a red frame
 * while an accepted drag is over it. Setting AllowDrop adds the behavior once the panel is loaded.
 * Unless set beforehand, Command is bound to DropCompletedCommand on the DataContext and
 * CommandParameter to the DataContext itself. When attached to a Panel, the behavior adds a
 * collapsed Border to its children and a visual state group whose two states show or hide that
 * Border. It then handles DragOver, DragLeave and Drop. Each handler first compares the panel's
 * Format with the Format of the dragged DropData. On a match it puts CommandParameter into
 * e.Source and passes the event args to the command's CanExecute and Execute. OnDetaching removes
 * the handlers, the Border and the state group.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Interactivity;
using System.Windows.Media.Animation;
using Telerik.Windows.DragDrop;
using System.Windows.Shapes;
using System.Windows.Data;

namespace RelationshipDepict.Diagram
{
    /// <summary>
    /// 为panel添加拖拽按钮状态
    /// 包含两种状态拖拽悬浮，以及拖拽离开
    /// </summary>
    public class PanelDropStatusBehavior : Behavior<FrameworkElement>
    {
        /// <summary>
        /// Fields hold what OnAttached added to the panel, so OnDetaching can remove exactly those.
        /// </summary>
        private Border dropFrame;
        private VisualStateGroup dropStateGroup;

        public static readonly DependencyProperty FormatProperty =
            DependencyProperty.RegisterAttached("Format", typeof(string), typeof(PanelDropStatusBehavior), new PropertyMetadata(string.Empty));

        public static readonly DependencyProperty CommandProperty =
            DependencyProperty.RegisterAttached("Command", typeof(ICommand), typeof(PanelDropStatusBehavior), new PropertyMetadata(null));

        public static readonly DependencyProperty CommandParameterProperty =
            DependencyProperty.RegisterAttached("CommandParameter", typeof(object), typeof(PanelDropStatusBehavior), new PropertyMetadata(null));

        /// <summary>
        /// Registered with AllowDragChanged, which adds or removes the behavior when the value
        /// changes.
        /// </summary>
        public static readonly DependencyProperty AllowDropProperty =
         DependencyProperty.RegisterAttached("AllowDrop", typeof(bool), typeof(PanelDropStatusBehavior), new PropertyMetadata(false, AllowDragChanged));


        public static string GetFormat(DependencyObject obj)
        {
            return (string)obj.GetValue(FormatProperty);
        }

        public static void SetFormat(DependencyObject obj, string value)
        {
            obj.SetValue(FormatProperty, value);
        }

        public static ICommand GetCommand(DependencyObject obj)
        {
            return (ICommand)obj.GetValue(CommandProperty);
        }

        public static void SetCommand(DependencyObject obj, ICommand value)
        {
            obj.SetValue(CommandProperty, value);
        }

        public static object GetCommandParameter(DependencyObject obj)
        {
            return obj.GetValue(CommandParameterProperty);
        }

        public static void SetCommandParameter(DependencyObject obj, object value)
        {
            obj.SetValue(CommandParameterProperty, value);
        }

        public static bool GetAllowDrop(DependencyObject obj)
        {
            return (bool)obj.GetValue(AllowDropProperty);
        }

        public static void SetAllowDrop(DependencyObject obj, bool value)
        {
            obj.SetValue(AllowDropProperty, value);
        }

        private static void AllowDragChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            FrameworkElement ele = d as FrameworkElement;
            if (ele != null)
            {
                // As in DragBehavior, the change is applied on each Loaded event using the value
                // from this change, and the type check stops a second instance.
                ele.Loaded += (a, b) =>
                {
                    BehaviorCollection behaviorCollection = Interaction.GetBehaviors(ele);
                    if ((bool)e.NewValue)
                    {
                        var behavior = new PanelDropStatusBehavior();
                        if (behaviorCollection.FirstOrDefault((T) => T.GetType() == typeof(PanelDropStatusBehavior)) == null)
                        {
                            behaviorCollection.Add(behavior);
                            var targetele = ele;

                            // The default binding is applied only when no Command is set, so one
                            // given in XAML wins. A binding with no Source resolves against the
                            // panel's DataContext.
                            if (GetCommand(ele) == null)
                            {
                                Binding binging = new Binding();
                                binging.Path = new PropertyPath("DropCompletedCommand");
                                targetele.SetBinding(PanelDropStatusBehavior.CommandProperty, binging);
                            }
                            if (GetCommandParameter(ele) == null)
                            {

                                Binding binging = new Binding();
                                // Path "." binds to the DataContext object itself.
                                binging.Path = new PropertyPath(".");
                                targetele.SetBinding(PanelDropStatusBehavior.CommandParameterProperty, binging);

                            }
                        }
                    }
                    else
                    {

                        var behavior = behaviorCollection.FirstOrDefault((T) => T.GetType() == typeof(PanelDropStatusBehavior));
                        if (behavior != null)
                        {
                            behaviorCollection.Remove(behavior);
                        }
                    }
                };
            }
        }

        protected override void OnAttached()
        {

            // Elements that are not Panels get nothing: no frame, no states, no drop handlers, and
            // AllowDrop is left unchanged.
            if (this.AssociatedObject is Panel)
            {
                var rect = new Border()
                {
                    BorderThickness = new Thickness(5),
                    BorderBrush = Brushes.Red,
                    Opacity = 0.8,
                    Visibility = Visibility.Collapsed,
                };
                (this.AssociatedObject as System.Windows.Controls.Panel).Children.Add(rect);
                dropFrame = rect;

                VisualStateGroup vsg = new VisualStateGroup();

                vsg.Name = "DropStateGroup";

                vsg.States.Add(AddVisualState("DragOver", rect, Border.VisibilityProperty, Visibility.Visible));
                vsg.States.Add(AddVisualState("DragLeave", rect, Border.VisibilityProperty, Visibility.Collapsed));

                // The group is placed on the element itself because GoToElementState looks up
                // groups on the element it is given, not in a control template.
                VisualStateManager.GetVisualStateGroups(this.AssociatedObject).Add(vsg);
                dropStateGroup = vsg;


                // WPF raises DragOver, DragLeave and Drop on an element only when AllowDrop is
                // true.
                this.AssociatedObject.AllowDrop = true;

                this.AssociatedObject.Drop += AssociatedObject_Drop;
                this.AssociatedObject.DragOver += AssociatedObject_DragOver;
                this.AssociatedObject.DragLeave += AssociatedObject_DragLeave;
            }
        }

        protected override void OnDetaching()
        {
            // Only Panels had handlers and visuals added, so only they have anything to undo.
            if (this.AssociatedObject is Panel)
            {
                this.AssociatedObject.Drop -= AssociatedObject_Drop;
                this.AssociatedObject.DragOver -= AssociatedObject_DragOver;
                this.AssociatedObject.DragLeave -= AssociatedObject_DragLeave;
                if (dropFrame != null)
                {
                    (this.AssociatedObject as Panel).Children.Remove(dropFrame);
                    dropFrame = null;
                }
                if (dropStateGroup != null)
                {
                    VisualStateManager.GetVisualStateGroups(this.AssociatedObject).Remove(dropStateGroup);
                    dropStateGroup = null;
                }
            }
            base.OnDetaching();
        }


        private void AssociatedObject_DragLeave(object sender, DragEventArgs e)
        {
            // When e.Data holds no DropData, the right side is null, and the default empty Format
            // does not match it. For example, an external file drag over a panel with Format ""
            // leaves the frame alone.
            if (GetFormat(AssociatedObject) != DropData.GetData(e.Data)?.Format) { return; }
            VisualStateManager.GoToElementState(this.AssociatedObject, "DragLeave", true);
        }

        private void AssociatedObject_DragOver(object sender, DragEventArgs e)
        {
            if (GetFormat(AssociatedObject) != DropData.GetData(e.Data)?.Format)
            {
                e.Effects = DragDropEffects.None;
                return;
            }

            // The command receives the panel's parameter through e.Source, since the whole event
            // args object is what CanExecute and Execute get.
            e.Source = GetCommandParameter(AssociatedObject);
            var command = GetCommand(this.AssociatedObject);
            // The frame is shown only if the command accepts the drag, and Effects is given back
            // the allowed effects that a nested panel of another format set to None. When it
            // refuses, the visual state and Effects are left as they were.
            if (command != null && command.CanExecute(e))
            {
                e.Effects = e.AllowedEffects;
                VisualStateManager.GoToElementState(this.AssociatedObject, "DragOver", true);
            }
        }

        private void AssociatedObject_Drop(object sender, DragEventArgs e)
        {
            var format = GetFormat(AssociatedObject);
            var data = DropData.GetData(e.Data);
            var commandParameter = GetCommandParameter(AssociatedObject);
            if (format != data?.Format)
            {
                // A drop with a different format is left unhandled, so an ancestor panel of that
                // format still receives it.
                return;
            }
            // The frame is hidden as soon as a matching drop arrives, whether or not the command
            // then accepts it.
            VisualStateManager.GoToElementState(this.AssociatedObject, "DragLeave", true);
            try
            {
                e.Source = GetCommandParameter(AssociatedObject);
                var command = GetCommand(this.AssociatedObject);
                // Execute runs only when CanExecute agrees for the same args, so the same test
                // decides both the frame in DragOver and the drop here.
                if (command != null && command.CanExecute(e))
                {
                    command.Execute(e);
                }
            }
            catch (Exception)
            {
            }
        }


        /// <summary>
        /// Builds a visual state whose storyboard sets one property of one target to a fixed value
        /// at once. Both states here target the frame's Visibility, so switching states simply
        /// swaps Visible and Collapsed.
        /// </summary>
        private VisualState AddVisualState(
  string visualStateName, DependencyObject target, DependencyProperty property, object propertyValue)
        {
            // Create a custom VisualState and Storyboard 
            VisualState vs = new VisualState();
            vs.Name = visualStateName;
            Storyboard sb = new Storyboard();

            // Create one animation 
            ObjectAnimationUsingKeyFrames oauk = new ObjectAnimationUsingKeyFrames();

            // Animate duration InstantlyDuration to a value  
            oauk.Duration = new Duration(TimeSpan.FromSeconds(0));

            // Create DiscreteObjectKeyFrame and specify the value to animate to  
            DiscreteObjectKeyFrame dokf = new DiscreteObjectKeyFrame();
            dokf.Value = propertyValue;
            // Add DiscreteObjectKeyFrame to the animation  
            oauk.KeyFrames.Add(dokf);

            // Set the property to animate and the target item to animate  
            Storyboard.SetTarget(oauk, target);
            // The path is built from the DependencyProperty object itself rather than a name
            // string, so the property is identified without text lookup.
            Storyboard.SetTargetProperty(oauk, new PropertyPath(property));
            // Add the animation to the Storyboard  
            sb.Children.Add(oauk);
            // Add the Storyboard to the VisualState  
            vs.Storyboard = sb;

            return vs;
        }
    }
}
