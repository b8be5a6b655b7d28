/*
 * A templated toolbar button for the map designer. Its title, icon and keyboard shortcut live in
 * dependency properties. A left press on the template's main grid calls the overridable OnClicked,
 * and key presses on the designer are forwarded to the overridable OnDesignerKeyDown. Initialize
 * supplies the surface editor and designer and hooks the designer's KeyDown. Dispose unhooks it,
 * so Initialize must run before Dispose.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Lantedor.Platform.Maps.Common;
using Lantedor.Windows.Controls.SurfaceEditor;

namespace Lantedor.Platform.Maps.Designer.ToolbarItems
{
    /// <summary>
    /// The default element in the map designer toolbar group. Most of toolbar elements derive from it.
    /// You can use it yourself and extend OnClick. 
    /// </summary>
    [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling")]
    public class ButtonGroupToolbarElement : ContentControl, IDisposable
    {
        /// <summary>
        /// Stays null until Initialize runs, and is exposed read-only through SurfaceEditor.
        /// </summary>
        private SurfaceEditor m_surfaceEditor;
        private MapDesigner m_designer;

        #region Dependency Properties

        /// <summary>
        /// All three properties default to null, so an element built with null arguments simply has
        /// no icon, title or shortcut.
        /// </summary>
        public static readonly DependencyProperty IconProperty = DependencyProperty.Register(
            "Icon", typeof(ImageSource), typeof(ButtonGroupToolbarElement), new PropertyMetadata(null));

        public static readonly DependencyProperty TitleProperty = DependencyProperty.Register(
            "Title", typeof(string), typeof(ButtonGroupToolbarElement), new PropertyMetadata(null));

        public static readonly DependencyProperty KeyboardShortcutProperty = DependencyProperty.Register(
            "KeyboardShortcut", typeof(KeyboardShortcutItem), typeof(ButtonGroupToolbarElement), new PropertyMetadata(null));

        #endregion
        #region Public Properties

        public string Title
        {
            get
            {
                return (string)GetValue(TitleProperty);
            }
            set
            {
                SetValue(TitleProperty, value);
            }
        }

        public ImageSource Icon
        {
            get
            {
                return (ImageSource)GetValue(IconProperty);
            }
            set
            {
                SetValue(IconProperty, value);
            }
        }

        public KeyboardShortcutItem KeyboardShortcut
        {
            get
            {
                return (KeyboardShortcutItem)GetValue(KeyboardShortcutProperty);
            }
            set
            {
                SetValue(KeyboardShortcutProperty, value);
            }
        }

        public SurfaceEditor SurfaceEditor
        {
            get
            {
                return m_surfaceEditor;
            }
        }

        public MapDesigner Designer
        {
            get
            {
                return m_designer;
            }
        }

        #endregion

        /// <summary>
        /// Each argument may be null; SeparatorGroupToolbarElement passes null for both shortcut
        /// and icon.
        /// </summary>
        public ButtonGroupToolbarElement(string title, KeyboardShortcutItem keyboardShortcut, ImageSource icon)
        {
            Title = title;
            KeyboardShortcut = keyboardShortcut;
            Icon = icon;
        }

        static ButtonGroupToolbarElement()
        {
            // Makes WPF look up the default style keyed by this type rather than the
            // ContentControl style; each subclass repeats this for its own style.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ButtonGroupToolbarElement), new FrameworkPropertyMetadata(typeof(ButtonGroupToolbarElement)));
        }

        #region Public Methods

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // If the template has no Grid named PART_MainGrid, no click hook is attached and
            // OnClicked never fires.
            Grid mainGrid = Template.FindName("PART_MainGrid", this) as Grid;
            if (mainGrid != null)
            {
                mainGrid.MouseLeftButtonDown += OnClicked;
            }
        }

        /// <summary>
        /// Empty hook that subclasses override to act on a left mouse press on the main grid.
        /// </summary>
        protected virtual void OnClicked()
        {

        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Drops the event arguments so that subclasses override a parameterless method.
        /// </summary>
        private void OnClicked(object sender, RoutedEventArgs e)
        {
            OnClicked();
        }

        public void Initialize(SurfaceEditor surfaceEditor, MapDesigner designer)
        {
            m_surfaceEditor = surfaceEditor;
            m_designer = designer;
            // The handler keeps this element referenced from the designer until Dispose removes
            // it.
            m_designer.KeyDown += OnDesignerKeyDown;
        }

        private void OnDesignerKeyDown(object sender, KeyEventArgs e)
        {
            OnDesignerKeyDown(e);
        }

        /// <summary>
        /// Empty hook that receives each KeyDown the designer raises once Initialize has
        /// subscribed.
        /// </summary>
        public virtual void OnDesignerKeyDown(KeyEventArgs args)
        {
        }

        /// <summary>
        /// Overrides that skip calling base leave the designer's KeyDown subscription in place.
        /// </summary>
        public virtual void Dispose()
        {
            m_designer.KeyDown -= OnDesignerKeyDown;
        }
        #endregion
    }
}
