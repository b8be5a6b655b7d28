using System.Windows;
using System.Windows.Controls;

namespace Lantedor.Epsilon.ModuleAccessControl.Controls
{
    /// <summary>
    /// Interaction logic for AccessPermissionLevelCtl.
    /// </summary>
    public partial class AccessPermissionLevelCtl : UserControl
    {
        #region #2 - Dependency properties

        /// <summary>
        /// Specifies if the current level is inherited.
        /// </summary>
        public static readonly DependencyProperty IsLevelInheritedProperty =
            DependencyProperty.Register("IsLevelInherited", typeof(bool), typeof(AccessPermissionLevelCtl), new PropertyMetadata(false));

        /// <summary>
        /// Specifies the level of the current access permission.
        /// </summary>
        public static readonly DependencyProperty LevelProperty =
            DependencyProperty.Register("Level", typeof(int), typeof(AccessPermissionLevelCtl), new PropertyMetadata(7));
        #endregion

        #region #3 - Properties
        /// <summary>
        /// Gets or sets a value indicating whether this access permission level is the same as its parent.
        /// </summary>
        public bool IsLevelInherited
        {
            // The property defaults to false, so a new control shows a specific level until this
            // is bound.
            get { return (bool)GetValue(IsLevelInheritedProperty); }
            set { SetValue(IsLevelInheritedProperty, value); }
        }

        /// <summary>
        /// Gets or sets the level value to use.
        /// </summary>
        /// <value>The access permission level.</value>
        public int Level
        {
            // The property defaults to 7 when no value is set.
            get { return (int)GetValue(LevelProperty); }
            set { SetValue(LevelProperty, value); }
        }
        #endregion

        #region #5 - Constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="AccessPermissionLevelCtl"/> class.
        /// </summary>
        public AccessPermissionLevelCtl()
        {
            // The radio buttons exist only after InitializeComponent, so group names can be
            // assigned only from here on.
            InitializeComponent();

            // We use a unique RadioboxGroup name in order for both radiobox component's IsChecked binding to work properly. 
            // using an empty string would cause the IsChecked Property to display arbitrary values for the myRadioButton not checked by default.
            // For instance, when IsLevelInherited value would be false, the myRadioButton IsChecked property is true when it should not be selected at all.        
            m_radioInherit.GroupName = System.Guid.NewGuid().ToString();
            // Each button gets its own random group, so the two never uncheck each other; each
            // one's IsChecked comes only from its own binding.
            m_radioSpecific.GroupName = System.Guid.NewGuid().ToString();
        }
        #endregion
    }
}
