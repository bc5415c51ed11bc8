namespace Miverio.IA.Client.Controls
{
    using System.Windows;
    using System.Windows.Media;

    /// <summary>
    /// Presentation source that shows a visual tree owned by another thread's dispatcher inside a
    /// HostVisual of this thread's tree.
    /// </summary>
    public class VisualTargetPresentationSource : PresentationSource
    {
        private readonly VisualTarget _visualTarget;

        public VisualTargetPresentationSource(HostVisual hostVisual)
        {
            _visualTarget = new VisualTarget(hostVisual);
        }

        public override Visual RootVisual
        {
            get { return _visualTarget.RootVisual; }
            set
            {
                Visual oldRoot = _visualTarget.RootVisual;
                _visualTarget.RootVisual = value;
                RootChanged(oldRoot, value);
                // Nothing lays out a tree behind a VisualTarget, so the root is measured and
                // arranged here.
                UIElement rootElement = value as UIElement;
                if (rootElement != null)
                {
                    rootElement.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
                    rootElement.Arrange(new Rect(rootElement.DesiredSize));
                }
            }
        }

        public override bool IsDisposed
        {
            get { return false; }
        }

        protected override CompositionTarget GetCompositionTargetCore()
        {
            return _visualTarget;
        }
    }
}
