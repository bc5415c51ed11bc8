// Stand-in for ControlzEx.Behaviors.GlowWindowBehavior of the outside assembly ControlzEx.
// Plain stand-in: it keeps the glow settings a window binds to it and draws no glow windows.
using System.Windows;
using System.Windows.Media;
using Microsoft.Xaml.Behaviors;

namespace ControlzEx.Behaviors
{
    /// <summary>
    /// Setting GlowBrush, NonActiveGlowBrush or IsGlowTransitionEnabled here changes nothing on
    /// screen, unlike ControlzEx, where attaching opens glow windows around the window and these
    /// values set their colour and fade.
    /// </summary>
    public class GlowWindowBehavior : Behavior<Window>
    {
        public static readonly DependencyProperty GlowBrushProperty =
            DependencyProperty.Register("GlowBrush", typeof(Brush), typeof(GlowWindowBehavior), new PropertyMetadata(null));

        public static readonly DependencyProperty NonActiveGlowBrushProperty =
            DependencyProperty.Register("NonActiveGlowBrush", typeof(Brush), typeof(GlowWindowBehavior), new PropertyMetadata(null));

        public static readonly DependencyProperty ResizeBorderThicknessProperty =
            DependencyProperty.Register("ResizeBorderThickness", typeof(Thickness), typeof(GlowWindowBehavior), new PropertyMetadata(new Thickness(6)));

        public static readonly DependencyProperty IsGlowTransitionEnabledProperty =
            DependencyProperty.Register("IsGlowTransitionEnabled", typeof(bool), typeof(GlowWindowBehavior), new PropertyMetadata(false));

        public Brush GlowBrush
        {
            get { return (Brush)GetValue(GlowBrushProperty); }
            set { SetValue(GlowBrushProperty, value); }
        }

        public Brush NonActiveGlowBrush
        {
            get { return (Brush)GetValue(NonActiveGlowBrushProperty); }
            set { SetValue(NonActiveGlowBrushProperty, value); }
        }

        public Thickness ResizeBorderThickness
        {
            get { return (Thickness)GetValue(ResizeBorderThicknessProperty); }
            set { SetValue(ResizeBorderThicknessProperty, value); }
        }

        public bool IsGlowTransitionEnabled
        {
            get { return (bool)GetValue(IsGlowTransitionEnabledProperty); }
            set { SetValue(IsGlowTransitionEnabledProperty, value); }
        }
    }
}
