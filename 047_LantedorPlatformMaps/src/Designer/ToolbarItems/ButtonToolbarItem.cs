/*
 * An abstract toolbar button base: subclasses pass a title and icon to the protected constructor,
 * and once the template is applied, clicks on its PART_MainButton reach the parameterless virtual
 * OnClicked, which does nothing unless overridden. Title and Icon are dependency properties that
 * templates can bind to, but only this class and subclasses can set them.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Lantedor.Platform.Maps.Designer.ToolbarItems
{
    /// <summary>
    /// Generic Toolbar button
    /// </summary>
    public abstract class ButtonToolbarItem : MapToolbarItem
    {
        #region Dependency Property Declarations
        /// <summary>
        /// The icon dependency property.
        /// </summary>
        public static readonly DependencyProperty IconProperty = DependencyProperty.Register("Icon", typeof(ImageSource), typeof(ButtonToolbarItem));

        /// <summary>
        /// The title dependency property.
        /// </summary>
        public static readonly DependencyProperty TitleProperty = DependencyProperty.Register("Title", typeof(string), typeof(ButtonToolbarItem));
        #endregion

        #region Properties
        /// <summary>
        /// The icon.
        /// </summary>
        public ImageSource Icon
        {
            get { return (ImageSource)GetValue(IconProperty); }
            protected set { SetValue(IconProperty, value); }
        }

        /// <summary>
        /// The title.
        /// </summary>
        public string Title
        {
            get { return (string)GetValue(TitleProperty); }
            protected set { SetValue(TitleProperty, value); }
        }
        #endregion

        static ButtonToolbarItem()
        {
            // Sets this type as the default style key, so the theme's style keyed by
            // ButtonToolbarItem is used; subclasses inherit this key unless they override it.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ButtonToolbarItem), new FrameworkPropertyMetadata(typeof(ButtonToolbarItem)));
        }

        /// <summary>
        /// Constructor
        /// </summary>
        protected ButtonToolbarItem(string title, ImageSource icon)
        {
            Title = title;
            Icon = icon;
            VerticalAlignment = VerticalAlignment.Center;
        }

        /// <inheritdoc />
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // If the template has no part with this name, or it is not a Button, no handler is
            // attached and OnClicked never runs.
            var button = Template.FindName(@"PART_MainButton", this) as Button;
            if (button != null)
            {
                button.Click += OnClicked;
            }
        }

        /// <summary>
        /// Called when the button is clicked.
        /// </summary>
        protected virtual void OnClicked()
        {
        }

        /// <summary>
        /// Drops the sender and event arguments and calls the virtual hook.
        /// </summary>
        private void OnClicked(object sender, RoutedEventArgs e)
        {
            OnClicked();
        }
    }
}
