using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Shapes;

namespace CameraCompanion.Devices.Storage.Private.Configuration
{
    /// <summary>
    /// A semitransparent ghost of the dragged camera that follows the cursor (same as the list
    /// sorting behaviour's private adorner).
    /// </summary>
    internal class DragAdorner : Adorner
    {
        private readonly Rectangle child;
        private double offsetLeft;
        private double offsetTop;

        public DragAdorner(UIElement adornedElement, Size size, Brush brush) : base(adornedElement)
        {
            child = new Rectangle { Fill = brush, Width = size.Width, Height = size.Height, IsHitTestVisible = false };
        }

        protected override int VisualChildrenCount => 1;

        public override GeneralTransform GetDesiredTransform(GeneralTransform transform)
        {
            var result = new GeneralTransformGroup();
            result.Children.Add(base.GetDesiredTransform(transform));
            result.Children.Add(new TranslateTransform(offsetLeft, offsetTop));
            return result;
        }

        public void SetOffsets(double left, double top)
        {
            offsetLeft = left;
            offsetTop = top;
            (Parent as AdornerLayer)?.Update(AdornedElement);
        }

        protected override Size MeasureOverride(Size constraint)
        {
            child.Measure(constraint);
            return child.DesiredSize;
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            child.Arrange(new Rect(finalSize));
            return finalSize;
        }

        protected override Visual GetVisualChild(int index) => child;
    }
}
