// Written from its caller (FieldOfViewAdorner): an adorner that shows one element (a thumb) over the
// element it adorns, arranged over the whole adorned element.
using System.Windows;
using System.Windows.Media;

namespace Lantedor.Platform.Maps.Views
{
    public class AdornerContentPresenter : System.Windows.Documents.Adorner
    {
        private readonly VisualCollection m_visuals;

        public AdornerContentPresenter(UIElement adornedElement, UIElement content)
            : base(adornedElement)
        {
            m_visuals = new VisualCollection(this);
            Content = content;
            m_visuals.Add(content);
        }

        public UIElement Content { get; }

        protected override int VisualChildrenCount => m_visuals.Count;

        protected override Visual GetVisualChild(int index)
        {
            return m_visuals[index];
        }

        protected override Size MeasureOverride(Size constraint)
        {
            Content.Measure(constraint);
            return Content.DesiredSize;
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            Content.Arrange(new Rect(finalSize));
            return finalSize;
        }
    }
}
