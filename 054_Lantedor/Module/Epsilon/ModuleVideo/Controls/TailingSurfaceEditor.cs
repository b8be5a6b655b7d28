// Written from its callers in 054 (the tailing panel's XAML and code-behind): the canvas the tailing zones are drawn
// on. A click with a shape type chosen (CreateElementType) drags out a new shape of that type; a click on a shape
// selects it and drags it; Delete removes the selected shape and Ctrl+V hands the clipboard's text to the panel
// (ItemPasting), which checks and loads it. SetSizeRatio scales the shapes when the panel's width changes.
// It is the platform's surface editor that the tailing page's toolbar items and select tool take: its selection is
// the editor's, so delete, cut, copy, paste and z-order act on the selected zone; a zone the toolbar removes is
// handed to the panel as a deleted one. Drawing and moving stay this canvas's own (the editor's mouse rules not run).
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using Lantedor.VideoSurveillance.Common.Macros;

namespace Lantedor.Epsilon.ModuleVideo.Controls
{
    public class TailingSurfaceEditor : Lantedor.Windows.Controls.SurfaceEditor.SurfaceEditor, IDisposable
    {
        public static readonly DependencyProperty CreateElementTypeProperty = DependencyProperty.Register(
            "CreateElementType", typeof(Type), typeof(TailingSurfaceEditor), new PropertyMetadata(null, OnCreateElementTypeChanged));

        public static readonly DependencyProperty SelectedItemProperty = DependencyProperty.Register(
            "SelectedItem", typeof(FrameworkElement), typeof(TailingSurfaceEditor), new PropertyMetadata(null, OnSelectedItemChanged));

        private Point m_dragOrigin;
        private Point m_elementOrigin;
        private bool m_isCreating;
        private bool m_moved;
        private double m_width;
        private bool m_isSelectionChangedSuppressed;
        private bool m_isDeleting;

        public TailingSurfaceEditor()
        {
            Focusable = true;
        }

        public event EventHandler SelectionChanged;

        public event EventHandler CreateElementTypeChanged;

        /// <summary>A shape was drawn, moved or deleted.</summary>
        public event EventHandler Modified;

        public event EventHandler<ElementEventArgs> SelectedItemDeleted;

        public event EventHandler<StringEventArgs> ItemPasting;

        /// <summary>The type of shape the next click draws (a Shape type); null to select and move instead.</summary>
        public new Type CreateElementType
        {
            get { return (Type)GetValue(CreateElementTypeProperty); }
            set { SetValue(CreateElementTypeProperty, value); }
        }

        public FrameworkElement SelectedItem
        {
            get { return (FrameworkElement)GetValue(SelectedItemProperty); }
            set { SetValue(SelectedItemProperty, value); }
        }

        /// <summary>The shape the mouse is drawing or moving; null when none.</summary>
        public FrameworkElement ElementBeingDragged { get; set; }

        /// <summary>The shape of the editor that holds the element (the element itself or one of its parts), or null.</summary>
        public FrameworkElement FindCanvasChild(DependencyObject element)
        {
            while (element != null)
            {
                var parent = element is Visual ? VisualTreeHelper.GetParent(element) : LogicalTreeHelper.GetParent(element);
                if (parent == this)
                    return element as FrameworkElement;
                element = parent;
            }
            return null;
        }

        public void SetCanvasLeft(UIElement element, double left)
        {
            SetLeft(element, left);
        }

        public void SetCanvasTop(UIElement element, double top)
        {
            SetTop(element, top);
        }

        public void SelectItem(FrameworkElement element)
        {
            SelectedItem = element;
        }

        /// <summary>Selects nothing; SelectionChanged is raised only when <paramref name="notify"/> is true.</summary>
        public void ClearSelections(bool notify)
        {
            m_isSelectionChangedSuppressed = !notify;
            SelectedItem = null;
            m_isSelectionChangedSuppressed = false;
        }

        /// <summary>Removes every shape.</summary>
        public void Clear()
        {
            ElementBeingDragged = null;
            SelectedItem = null;
            Children.Clear();
        }

        /// <summary>Scales the shapes' positions and sizes to a new width of the panel (the first call only takes the width).</summary>
        public void SetSizeRatio(double width)
        {
            if (m_width > 0 && width > 0 && width != m_width)
            {
                double ratio = width / m_width;
                foreach (UIElement child in Children)
                {
                    var element = child as FrameworkElement;
                    if (element == null)
                        continue;
                    SetLeft(element, GetLeft(element) * ratio);
                    SetTop(element, GetTop(element) * ratio);
                    element.Width *= ratio;
                    element.Height *= ratio;
                }
            }
            if (width > 0)
                m_width = width;
        }

        public void Dispose()
        {
            Clear();
            SelectionChanged = CreateElementTypeChanged = Modified = null;
            SelectedItemDeleted = null;
            ItemPasting = null;
        }

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            Focus();
            m_dragOrigin = e.GetPosition(this);
            m_moved = false;
            if (CreateElementType != null && typeof(Shape).IsAssignableFrom(CreateElementType))
            {
                var shape = (Shape)Activator.CreateInstance(CreateElementType);
                shape.Fill = Brushes.SteelBlue;
                shape.Stroke = Brushes.Black;
                shape.StrokeThickness = 1;
                shape.Opacity = 0.5;
                shape.RenderTransformOrigin = new Point(0.5, 0.5);
                shape.Tag = Guid.NewGuid();
                SetLeft(shape, m_dragOrigin.X);
                SetTop(shape, m_dragOrigin.Y);
                Children.Add(shape);
                ElementBeingDragged = shape;
                m_isCreating = true;
            }
            else
            {
                var child = FindCanvasChild(e.OriginalSource as DependencyObject);
                SelectedItem = child;
                ElementBeingDragged = child;
                m_isCreating = false;
                if (child != null)
                    m_elementOrigin = new Point(GetLeft(child), GetTop(child));
            }
            if (ElementBeingDragged != null)
                CaptureMouse();
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            var element = ElementBeingDragged;
            if (element == null || e.LeftButton != MouseButtonState.Pressed)
                return;
            var position = e.GetPosition(this);
            if (m_isCreating)
            {
                SetLeft(element, Math.Min(position.X, m_dragOrigin.X));
                SetTop(element, Math.Min(position.Y, m_dragOrigin.Y));
                element.Width = Math.Abs(position.X - m_dragOrigin.X);
                element.Height = Math.Abs(position.Y - m_dragOrigin.Y);
            }
            else
            {
                SetLeft(element, m_elementOrigin.X + position.X - m_dragOrigin.X);
                SetTop(element, m_elementOrigin.Y + position.Y - m_dragOrigin.Y);
            }
            m_moved = true;
        }

        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            var element = ElementBeingDragged;
            ElementBeingDragged = null;
            if (IsMouseCaptured)
                ReleaseMouseCapture();
            if (element == null)
                return;
            if (m_isCreating)
            {
                m_isCreating = false;
                CreateElementType = null;
                SelectedItem = element;
                Modified?.Invoke(this, EventArgs.Empty);
            }
            else if (m_moved)
            {
                Modified?.Invoke(this, EventArgs.Empty);
            }
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            if (e.Handled)
                return;
            if (e.Key == Key.Delete && SelectedItem != null)
            {
                OnSelectedItemDeleted(SelectedItem);
                e.Handled = true;
            }
            else if (e.Key == Key.V && Keyboard.Modifiers == ModifierKeys.Control && Clipboard.ContainsText())
            {
                ItemPasting?.Invoke(this, new StringEventArgs(Clipboard.GetText()));
                e.Handled = true;
            }
        }

        private static void OnCreateElementTypeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var editor = (TailingSurfaceEditor)d;
            editor.CreateElementTypeChanged?.Invoke(editor, EventArgs.Empty);
        }

        private static void OnSelectedItemChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var editor = (TailingSurfaceEditor)d;
            editor.ClearSelections();
            if (e.NewValue != null)
                editor.SelectItem((UIElement)e.NewValue);
            if (!editor.m_isSelectionChangedSuppressed)
                editor.SelectionChanged?.Invoke(editor, EventArgs.Empty);
        }

        /// <summary>The selected zone removed by the editor's delete or cut is handed on as deleted.</summary>
        protected override void OnVisualChildrenChanged(DependencyObject visualAdded, DependencyObject visualRemoved)
        {
            base.OnVisualChildrenChanged(visualAdded, visualRemoved);
            if (visualRemoved != null && visualRemoved == SelectedItem && !m_isDeleting)
                OnSelectedItemDeleted(SelectedItem);
        }

        /// <summary>Hands the deleted zone on once (the panel's own removal of it comes back here).</summary>
        private void OnSelectedItemDeleted(FrameworkElement element)
        {
            m_isDeleting = true;
            try
            {
                SelectedItemDeleted?.Invoke(this, new ElementEventArgs(element));
            }
            finally
            {
                m_isDeleting = false;
            }
        }
    }
}
