/*
 * Lets a WPF Panel act as a drop target for one data format. A red frame shows while a matching
 * drag hovers, and the drop is handed to a command. Setting the AllowDrop attached property adds
 * or removes the behavior once the element loads. When Command or CommandParameter is unset, it
 * binds them to DropCompletedCommand and to the data context. OnAttached builds the frame and its
 * two visual states. The drag handlers switch between those states and pass the drop to the
 * command, with the parameter placed in the event's Source.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Interactivity;
using System.Windows.Data;


namespace RelationshipDepict.ThinkingMap
{
    public class PanelDropStatusBehavior : Behavior<FrameworkElement>
    {
        /// <summary>
        /// The format a drag must carry. It is compared with the Format of the DropData read from
        /// the drag data, and every handler ignores drags whose format differs.
        /// </summary>
        public static readonly DependencyProperty FormatProperty = DependencyProperty.RegisterAttached("Format", typeof(string), typeof(PanelDropStatusBehavior), new PropertyMetadata(string.Empty));

        public static string GetFormat(DependencyObject obj)
        {
            return (string)obj.GetValue(FormatProperty);
        }

        public static void SetFormat(DependencyObject obj, string value)
        {
            obj.SetValue(FormatProperty, value);
        }

        /// <summary>
        /// The command receives the DragEventArgs itself in both CanExecute and Execute, not
        /// CommandParameter; the parameter reaches it through the args' Source.
        /// </summary>
        public static readonly DependencyProperty CommandProperty = DependencyProperty.RegisterAttached("Command", typeof(ICommand), typeof(PanelDropStatusBehavior), new PropertyMetadata(null));

        public static ICommand GetCommand(DependencyObject obj)
        {
            return (ICommand)obj.GetValue(CommandProperty);
        }

        public static void SetCommand(DependencyObject obj, ICommand value)
        {
            obj.SetValue(CommandProperty, value);
        }

        public static readonly DependencyProperty CommandParameterProperty = DependencyProperty.RegisterAttached("CommandParameter", typeof(object), typeof(PanelDropStatusBehavior), new PropertyMetadata(null));

        public static object GetCommandParameter(DependencyObject obj)
        {
            return obj.GetValue(CommandParameterProperty);
        }

        public static void SetCommandParameter(DependencyObject obj, object value)
        {
            obj.SetValue(CommandParameterProperty, value);
        }

        /// <summary>
        /// Only the changed callback acts on this value; the drag handlers never read it.
        /// </summary>
        public static readonly DependencyProperty AllowDropProperty = DependencyProperty.RegisterAttached("AllowDrop", typeof(bool), typeof(PanelDropStatusBehavior), new PropertyMetadata(false, AllowDragChanged));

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
            FrameworkElement fwi = d as FrameworkElement;
            if (fwi != null)
            {
                // The work is deferred to Loaded, so nothing is added or removed until the element
                // loads.
                fwi.Loaded += (a, b) =>
                    {
                        BehaviorCollection collection = Interaction.GetBehaviors(fwi);
                        if ((bool)e.NewValue)
                        {
                            PanelDropStatusBehavior dragBehavior = new PanelDropStatusBehavior();
                            // Adds at most one instance: if any PanelDropStatusBehavior is already
                            // in the collection, neither it nor the bindings are touched.
                            if (collection.FirstOrDefault(T => T.GetType() == typeof(PanelDropStatusBehavior)) == null)
                            {
                                collection.Add(dragBehavior);
                                if (GetCommand(fwi) == null)
                                {
                                    // A binding with only a path resolves against the element's
                                    // DataContext, so the command comes from its
                                    // DropCompletedCommand property; a command set explicitly is
                                    // kept.
                                    Binding bind = new Binding();
                                    bind.Path = new PropertyPath("DropCompletedCommand");
                                    fwi.SetBinding(CommandProperty, bind);
                                }
                                if (GetCommandParameter(fwi) == null)
                                {
                                    // Path "." binds to the DataContext object itself, which the
                                    // handlers later copy into e.Source for the command.
                                    Binding bind = new Binding();
                                    bind.Path = new PropertyPath(".");
                                    fwi.SetBinding(CommandParameterProperty, bind);
                                }
                            }
                        }
                        else
                        {
                            // Turning the value off removes the first such behavior found, which
                            // triggers OnDetaching and undoes its frame and handlers.
                            var existBehave = collection.FirstOrDefault(T => T.GetType() == typeof(PanelDropStatusBehavior));
                            if (existBehave != null)
                                collection.Remove(existBehave);
                        }
                    };
            }
        }


        protected override void OnAttached()
        {
            // Elements that are not Panels get no frame and no handlers, so the behavior does
            // nothing on them; OnDetaching checks the same condition.
            if (AssociatedObject is Panel)
            {
                //创建Drag时候的效果
                Border element = new Border
                {
                    BorderThickness = new Thickness(5),
                    BorderBrush = Brushes.Red,
                    Opacity = 0.8,
                    Visibility = Visibility.Collapsed,
                };
                (AssociatedObject as Panel).Children.Add(element);
                // Kept so that OnDetaching removes exactly the child this behavior added.
                dropFrame = element;

                //给效果添加样式
                VisualStateGroup visualStateGroupWWW = new VisualStateGroup() { Name = "DropStateGroup" };
                visualStateGroupWWW.States.Add(AddVisualState("DragOver", element, Border.VisibilityProperty, Visibility.Visible));
                visualStateGroupWWW.States.Add(AddVisualState("DragLeave", element, Border.VisibilityProperty, Visibility.Collapsed));
                // The group is attached to the panel itself because GoToElementState reads groups
                // from the element it is given, and a panel has no control template.
                VisualStateManager.GetVisualStateGroups(AssociatedObject).Add(visualStateGroupWWW);
                dropStateGroup = visualStateGroupWWW;

                // Without AllowDrop the panel would raise none of the drag events handled below.
                AssociatedObject.AllowDrop = true;
                AssociatedObject.Drop += AssociatedObject_Drop;
                AssociatedObject.DragOver += AssociatedObject_DragOver;
                AssociatedObject.DragLeave += AssociatedObject_DragLeave;
            }
        }

        private Border dropFrame;
        private VisualStateGroup dropStateGroup;

        protected override void OnDetaching()
        {
            if (AssociatedObject is Panel)
            {
                AssociatedObject.Drop -= AssociatedObject_Drop;
                AssociatedObject.DragOver -= AssociatedObject_DragOver;
                AssociatedObject.DragLeave -= AssociatedObject_DragLeave;
                // Removing the frame and the group lets the behavior be attached again later
                // without a second frame or a duplicate state group.
                if (dropFrame != null)
                    (AssociatedObject as Panel).Children.Remove(dropFrame);
                if (dropStateGroup != null)
                    VisualStateManager.GetVisualStateGroups(AssociatedObject).Remove(dropStateGroup);
                dropFrame = null;
                dropStateGroup = null;
            }
            base.OnDetaching();
        }

        void AssociatedObject_DragLeave(object sender, DragEventArgs e)
        {
            // Only a drag of the panel's format hides the frame. When no DropData is found, the
            // compared value is null.
            if (GetFormat(AssociatedObject) != DropData.GetData(e.Data)?.Format)
            {
                return;
            }
            VisualStateManager.GoToElementState(AssociatedObject, "DragLeave", true);
        }

        void AssociatedObject_DragOver(object sender, DragEventArgs e)
        {
            // DragOver bubbles, so an enclosing panel of the matching format can still set Effects
            // again after this panel refuses the drag.
            if (GetFormat(AssociatedObject) != DropData.GetData(e.Data)?.Format)
            {
                e.Effects = DragDropEffects.None;
                return;
            }
            // This overwrites the event's source with the parameter so that CanExecute can read it
            // from the args.
            e.Source = GetCommandParameter(AssociatedObject);
            ICommand com = GetCommand(AssociatedObject);
            // The frame shows only when CanExecute accepts this drag, and Effects is given back
            // the allowed effects that a nested panel of another format set to None; otherwise
            // the state stays unchanged.
            if (com != null && com.CanExecute(e))
            {
                e.Effects = e.AllowedEffects;
                VisualStateManager.GoToElementState(AssociatedObject, "DragOver", true);
            }
        }

        void AssociatedObject_Drop(object sender, DragEventArgs e)
        {
            string format = GetFormat(AssociatedObject);
            DropData dropDataFromEvent = DropData.GetData(e.Data);
            object param = GetCommandParameter(AssociatedObject);
            // A drop of another format is left unhandled, so an ancestor panel of that format
            // still receives it.
            if (format != dropDataFromEvent?.Format)
            {
                return;
            }
            // The frame is hidden before the command runs, so it does not stay visible if the
            // command throws.
            VisualStateManager.GoToElementState(AssociatedObject, "DragLeave", true);
            try
            {
                e.Source = GetCommandParameter(AssociatedObject);
                ICommand com = GetCommand(AssociatedObject);
                if (com != null && com.CanExecute(e))
                {
                    com.Execute(e);
                }
            }
            catch (Exception exa)
            {
                // Exceptions from CanExecute or Execute are written to debug output and dropped,
                // so they do not escape the Drop handler.
                System.Diagnostics.Debug.WriteLine(exa.Message);
            }
        }


        /// <summary>
        /// Builds a state that sets one property to a fixed value. It uses a zero-length key-frame
        /// animation with a single discrete frame, targeted by object reference, so no name scope
        /// is needed. With the default hold-at-end fill, the value stays until another state in the
        /// group replaces it. For example, DragOver keeps the frame Visible until DragLeave
        /// collapses it.
        /// </summary>
        VisualState AddVisualState(string visualStateName, DependencyObject target, DependencyProperty property, object propertyValue)
        {
            VisualState visualState = new VisualState() { Name = visualStateName };
            Storyboard storyBoard = new Storyboard();
            ObjectAnimationUsingKeyFrames dao = new ObjectAnimationUsingKeyFrames() { Duration = new Duration(TimeSpan.FromSeconds(0)) };
            DiscreteObjectKeyFrame dokf = new DiscreteObjectKeyFrame() { Value = propertyValue };
            dao.KeyFrames.Add(dokf);
            Storyboard.SetTarget(dao, target);
            Storyboard.SetTargetProperty(dao, new PropertyPath(property));
            storyBoard.Children.Add(dao);
            visualState.Storyboard = storyBoard;
            return visualState;
        }
    }
}
