using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;
using Lantedor.Windows.Controls.SurfaceEditor.Tools;
using Lantedor.Windows.Controls.SurfaceEditor.Tools.Interfaces;

namespace Lantedor.Windows.Controls.SurfaceEditor
{
    /// <summary>
    /// A drawing surface: its children are the elements being edited. With an element type to create and an active
    /// tool, a drag on the surface creates an element through the tool; otherwise a click selects the element under
    /// the mouse (Ctrl adds to or removes from the selection) and a drag moves the selection. The selection can be
    /// deleted, cut, copied, pasted and moved to the front or the back.
    /// </summary>
    public class SurfaceEditor : Canvas
    {
        /// <summary>
        /// The clipboard format of copied elements: an array of XAML strings, one per element.
        /// </summary>
        private const string ClipboardFormat = "Lantedor.SurfaceEditor.Elements";

        /// <summary>
        /// Pasted elements are moved by this much so they do not hide the ones they were copied from.
        /// </summary>
        private const double PasteOffset = 10;

        private readonly List<ISurfaceEditorTool> m_tools = new List<ISurfaceEditorTool>();
        private readonly List<UIElement> m_selectedItems = new List<UIElement>();
        private readonly Dictionary<UIElement, Adorner> m_selectionAdorners = new Dictionary<UIElement, Adorner>();
        private ISurfaceEditorTool m_activeTool;

        // The drag in progress: the tool creating an element, or a move of the selection from m_lastPosition.
        private ISurfaceEditorTool m_dragTool;
        private bool m_isMovingSelection;
        private Point m_lastPosition;

        /// <summary>
        /// Initializes a new instance of the <see cref="SurfaceEditor"/> class, with the built-in rectangle and line tools.
        /// </summary>
        public SurfaceEditor()
        {
            // A background makes the empty parts of the surface take the mouse.
            Background = Brushes.Transparent;
            ClipToBounds = true;

            AddTools(new RectangleSurfaceEditorTool(this), new LineSurfaceEditorTool(this));
        }

        /// <summary>
        /// Gets or sets the tool that creates elements. Setting it also sets <see cref="CreateElementType"/> to the
        /// tool's element type (null for no tool).
        /// </summary>
        public ISurfaceEditorTool ActiveTool
        {
            get { return m_activeTool; }
            set
            {
                m_activeTool = value;
                CreateElementType = value != null ? value.ToolItemType : null;
            }
        }

        /// <summary>
        /// Gets or sets the type of element a drag on the surface creates; null for selecting and moving elements.
        /// </summary>
        public Type CreateElementType { get; set; }

        /// <summary>
        /// Adds tools to the editor. A tool is found again with <see cref="GetTool"/>.
        /// </summary>
        public void AddTools(params ISurfaceEditorTool[] tools)
        {
            if (tools == null)
                return;

            foreach (var tool in tools)
            {
                if (tool != null && !m_tools.Contains(tool))
                    m_tools.Add(tool);
            }
        }

        /// <summary>
        /// Gets the tool whose type has the given GUID, or null when the editor has none.
        /// </summary>
        public ISurfaceEditorTool GetTool(Guid toolTypeId)
        {
            return m_tools.FirstOrDefault(tool => tool.GetType().GUID == toolTypeId);
        }

        /// <summary>
        /// Adds a child of the surface to the selection.
        /// </summary>
        public void SelectItem(UIElement item)
        {
            if (item == null || !Children.Contains(item) || m_selectedItems.Contains(item))
                return;

            m_selectedItems.Add(item);

            var adornerLayer = AdornerLayer.GetAdornerLayer(item);
            if (adornerLayer != null)
            {
                var adorner = new SelectionAdorner(item);
                adornerLayer.Add(adorner);
                m_selectionAdorners[item] = adorner;
            }
        }

        /// <summary>
        /// Empties the selection.
        /// </summary>
        public void ClearSelections()
        {
            foreach (var item in m_selectedItems.ToList())
            {
                Unselect(item);
            }
        }

        /// <summary>
        /// Removes the selected elements from the surface.
        /// </summary>
        public void DeleteSelectedItem()
        {
            foreach (var item in m_selectedItems.ToList())
            {
                Unselect(item);
                Children.Remove(item);
            }
        }

        /// <summary>
        /// Copies the selected elements to the clipboard.
        /// </summary>
        public void CopyToClipboard()
        {
            if (m_selectedItems.Count == 0)
                return;

            string[] elements = m_selectedItems.Select(item => XamlWriter.Save(item)).ToArray();
            try
            {
                Clipboard.SetDataObject(new DataObject(ClipboardFormat, elements), true);
            }
            catch (ExternalException)
            {
                // The clipboard is held by another program; nothing is copied.
            }
        }

        /// <summary>
        /// Copies the selected elements to the clipboard and removes them from the surface.
        /// </summary>
        public void CutToClipboard()
        {
            if (m_selectedItems.Count == 0)
                return;

            CopyToClipboard();
            DeleteSelectedItem();
        }

        /// <summary>
        /// Adds the elements on the clipboard to the surface, a little below and right of where they were copied,
        /// and selects them.
        /// </summary>
        public void PasteFromClipboard()
        {
            string[] elements;
            try
            {
                if (!Clipboard.ContainsData(ClipboardFormat))
                    return;
                elements = Clipboard.GetData(ClipboardFormat) as string[];
            }
            catch (ExternalException)
            {
                return;
            }

            if (elements == null)
                return;

            ClearSelections();
            foreach (string xaml in elements)
            {
                UIElement element;
                try
                {
                    element = XamlReader.Parse(xaml) as UIElement;
                }
                catch (XamlParseException)
                {
                    continue;
                }

                if (element == null)
                    continue;

                SetLeft(element, GetPosition(GetLeft(element)) + PasteOffset);
                SetTop(element, GetPosition(GetTop(element)) + PasteOffset);
                Children.Add(element);
                SelectItem(element);
            }
        }

        /// <summary>
        /// Puts the selected elements above all the others, keeping their order among themselves.
        /// </summary>
        public void BringToFront()
        {
            var selected = SelectionInZOrder();
            if (selected.Count == 0)
                return;

            int top = Children.Cast<UIElement>().Where(child => !m_selectedItems.Contains(child)).Select(GetZIndex).DefaultIfEmpty(0).Max();
            foreach (var item in selected)
            {
                SetZIndex(item, ++top);
            }
        }

        /// <summary>
        /// Puts the selected elements below all the others, keeping their order among themselves.
        /// </summary>
        public void SendToBack()
        {
            var selected = SelectionInZOrder();
            if (selected.Count == 0)
                return;

            int bottom = Children.Cast<UIElement>().Where(child => !m_selectedItems.Contains(child)).Select(GetZIndex).DefaultIfEmpty(0).Min();
            for (int i = selected.Count - 1; i >= 0; i--)
            {
                SetZIndex(selected[i], --bottom);
            }
        }

        /// <inheritdoc />
        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);
            var position = e.GetPosition(this);

            if (CreateElementType != null && m_activeTool != null)
            {
                m_dragTool = m_activeTool;
                CaptureMouse();
                m_dragTool.OnMouseDown(position);
                e.Handled = true;
                return;
            }

            var child = FindCanvasChild(e.OriginalSource as DependencyObject);
            if (child == null)
            {
                ClearSelections();
                return;
            }

            if ((Keyboard.Modifiers & ModifierKeys.Control) != 0)
            {
                if (m_selectedItems.Contains(child))
                {
                    Unselect(child);
                    e.Handled = true;
                    return;
                }
                SelectItem(child);
            }
            else if (!m_selectedItems.Contains(child))
            {
                ClearSelections();
                SelectItem(child);
            }

            m_isMovingSelection = true;
            m_lastPosition = position;
            CaptureMouse();
            e.Handled = true;
        }

        /// <inheritdoc />
        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            var position = e.GetPosition(this);

            if (m_dragTool != null)
            {
                m_dragTool.OnMouseMove(position);
                return;
            }

            if (!m_isMovingSelection || e.LeftButton != MouseButtonState.Pressed)
                return;

            double dx = position.X - m_lastPosition.X;
            double dy = position.Y - m_lastPosition.Y;
            m_lastPosition = position;
            foreach (var item in m_selectedItems)
            {
                SetLeft(item, GetPosition(GetLeft(item)) + dx);
                SetTop(item, GetPosition(GetTop(item)) + dy);
            }
        }

        /// <inheritdoc />
        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonUp(e);
            EndDrag(e.GetPosition(this));
        }

        /// <inheritdoc />
        protected override void OnLostMouseCapture(MouseEventArgs e)
        {
            base.OnLostMouseCapture(e);
            EndDrag(e.GetPosition(this));
        }

        /// <inheritdoc />
        protected override void OnVisualChildrenChanged(DependencyObject visualAdded, DependencyObject visualRemoved)
        {
            base.OnVisualChildrenChanged(visualAdded, visualRemoved);

            // A child removed by other code leaves the selection too.
            var removed = visualRemoved as UIElement;
            if (removed != null)
                Unselect(removed);
        }

        private void EndDrag(Point position)
        {
            // Cleared first: releasing the capture raises LostMouseCapture, which comes back here.
            var tool = m_dragTool;
            bool wasDragging = tool != null || m_isMovingSelection;
            m_dragTool = null;
            m_isMovingSelection = false;

            if (tool != null)
                tool.OnMouseUp(position);
            if (wasDragging && IsMouseCaptured)
                ReleaseMouseCapture();
        }

        private void Unselect(UIElement item)
        {
            if (!m_selectedItems.Remove(item))
                return;

            Adorner adorner;
            if (m_selectionAdorners.TryGetValue(item, out adorner))
            {
                m_selectionAdorners.Remove(item);
                var adornerLayer = VisualTreeHelper.GetParent(adorner) as AdornerLayer;
                if (adornerLayer != null)
                    adornerLayer.Remove(adorner);
            }
        }

        /// <summary>
        /// The selected elements from the bottom one to the top one.
        /// </summary>
        private List<UIElement> SelectionInZOrder()
        {
            return m_selectedItems.OrderBy(GetZIndex).ThenBy(item => Children.IndexOf(item)).ToList();
        }

        /// <summary>
        /// The child of the surface that holds the given element (or is it), or null.
        /// </summary>
        private UIElement FindCanvasChild(DependencyObject element)
        {
            while (element != null)
            {
                var parent = element is Visual || element is System.Windows.Media.Media3D.Visual3D
                    ? VisualTreeHelper.GetParent(element)
                    : LogicalTreeHelper.GetParent(element);
                if (parent == this)
                    return element as UIElement;
                element = parent;
            }
            return null;
        }

        /// <summary>
        /// An unset Canvas.Left or Canvas.Top (NaN) counts as 0.
        /// </summary>
        private static double GetPosition(double value)
        {
            return double.IsNaN(value) ? 0 : value;
        }

        /// <summary>
        /// Draws a dashed frame around a selected element.
        /// </summary>
        private sealed class SelectionAdorner : Adorner
        {
            private static readonly Pen s_pen = CreatePen();

            public SelectionAdorner(UIElement adornedElement)
                : base(adornedElement)
            {
                IsHitTestVisible = false;
            }

            protected override void OnRender(DrawingContext drawingContext)
            {
                var bounds = new Rect(AdornedElement.RenderSize);
                bounds.Inflate(2, 2);
                drawingContext.DrawRectangle(null, s_pen, bounds);
            }

            private static Pen CreatePen()
            {
                var pen = new Pen(Brushes.DodgerBlue, 1) { DashStyle = DashStyles.Dash };
                pen.Freeze();
                return pen;
            }
        }
    }
}
