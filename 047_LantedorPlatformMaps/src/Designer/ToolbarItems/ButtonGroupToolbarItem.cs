using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace Lantedor.Platform.Maps.Designer.ToolbarItems
{
    /// <summary>
    /// A Toolbar item which holds a sub list of buttons
    /// </summary>
    public class ButtonGroupToolbarItem : MapToolbarItem
    {
        #region Dependency Property Declarations
        /// <summary>
        /// The icon dependency property.
        /// </summary>
        public static readonly DependencyProperty IconProperty = DependencyProperty.Register("Icon", typeof(ImageSource), typeof(ButtonGroupToolbarItem), new PropertyMetadata(null));

        /// <summary>
        /// The title dependency property.
        /// </summary>
        public static readonly DependencyProperty TitleProperty = DependencyProperty.Register("Title", typeof(string), typeof(ButtonGroupToolbarItem), new PropertyMetadata(null));

        /// <summary>
        /// A flag indicating whether the popup is open or not
        /// </summary>
        public static readonly DependencyProperty IsPopupOpenProperty = DependencyProperty.Register("IsPopupOpen", typeof(bool), typeof(ButtonGroupToolbarItem), new PropertyMetadata(false));

        /// <summary>
        /// The group elements dependency property.
        /// </summary>
        public static readonly DependencyProperty GroupElementsProperty = DependencyProperty.Register("GroupElements", typeof(ObservableCollection<ButtonGroupToolbarElement>), typeof(ButtonGroupToolbarItem), new PropertyMetadata(null));
        #endregion

        #region Properties
        /// <summary>
        /// The group buttons
        /// </summary>
        public ObservableCollection<ButtonGroupToolbarElement> GroupElements
        {
            get
            {
                return (ObservableCollection<ButtonGroupToolbarElement>)GetValue(GroupElementsProperty);
            }
            set
            {
                SetValue(GroupElementsProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the state of the popup.
        /// </summary>
        /// <value>The state of the popup.</value>
        public bool IsPopupOpen
        {
            get { return (bool)GetValue(IsPopupOpenProperty); }
            set { SetValue(IsPopupOpenProperty, value); }
        }

        /// <summary>
        /// The icon.
        /// </summary>
        public ImageSource Icon
        {
            get { return (ImageSource)GetValue(IconProperty); }
            set { SetValue(IconProperty, value); }
        }

        /// <summary>
        /// The title.
        /// </summary>
        public string Title
        {
            get { return (string)GetValue(TitleProperty); }
            set { SetValue(TitleProperty, value); }
        }
        #endregion

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="title">The title.</param>
        /// <param name="icon">The icon.</param>
        public ButtonGroupToolbarItem(string title, ImageSource icon)
        {
            Title = title;
            Icon = icon;
            // Each instance gets its own collection here because the metadata default is null; a
            // collection set as the metadata default would be shared by every instance.
            GroupElements = new ObservableCollection<ButtonGroupToolbarElement>();
            VerticalAlignment = VerticalAlignment.Center;
        }

        static ButtonGroupToolbarItem()
        {
            // Looks up the theme style keyed by this type, so the template (and PART_MainButton)
            // comes from the ButtonGroupToolbarItem style rather than the base class's style.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ButtonGroupToolbarItem), new FrameworkPropertyMetadata(typeof(ButtonGroupToolbarItem)));
        }

        /// <inheritdoc />
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // The template must name its button PART_MainButton; if it doesn't, no click handler
            // is attached and the popup can only be closed, never opened.
            var button = Template.FindName(@"PART_MainButton", this) as Button;
            if (button != null)
            {
                button.Click += OnClicked;
            }

            // The Preview event tunnels, so this handler runs on any left click inside the
            // designer, even when a child element handles the click.
            Designer.PreviewMouseLeftButtonDown += OnDesignerMouseLeftButtonDown;
        }

        private void OnDesignerMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Any left click in the designer outside the main button closes the popup.
            var button = Template.FindName(@"PART_MainButton", this) as Button;
            var source = e.OriginalSource as Visual;
            if (button != null && source != null && button.IsAncestorOf(source))
            {
                return;
            }
            IsPopupOpen = false;
        }

        private void OnClicked(object sender, RoutedEventArgs e)
        {
            // Toggles, so clicking the main button a second time closes an open popup.
            IsPopupOpen = !IsPopupOpen;
        }

        /// <summary>
        /// Initialize the control with available elements
        /// </summary>
        /// <param name="groupElements">The list of button elements</param>
        public void Initialize(List<ButtonGroupToolbarElement> groupElements)
        {
            // Replaces the collection instead of filling it, copying the list's items. Bindings
            // follow the property change, but code holding the old collection does not see the new
            // items. A null list throws.
            GroupElements = new ObservableCollection<ButtonGroupToolbarElement>(groupElements);
        }
    }
}
