using System.Windows;
using System.Windows.Controls;

using Lantedor.AccessControl.Module.Properties;
using Lantedor.Platform.Windows.Controls;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;

namespace Lantedor.AccessControl.Module.Configurations.AccessControlUnit
{
    /// <summary>
    /// Interaction logic for EntityEditorDlg.xaml
    /// </summary>
    public partial class EntityEditorDlg : WorkspaceWindow
    {
        /// <summary>
        /// Dependency property for the EntityName property
        /// </summary>
        public static readonly DependencyProperty EntityNameProperty = DependencyProperty.Register("EntityName", typeof(string), typeof(EntityEditorDlg));

        /// <summary>
        /// Dependency property for the IsReadOnly property
        /// </summary>
        public static readonly DependencyProperty IsReadOnlyProperty = DependencyProperty.Register("IsReadOnly", typeof(bool), typeof(EntityEditorDlg));

        /// <summary>
        /// Gets or sets the name of the entity
        /// </summary>
        public string EntityName
        {
            get { return (string)GetValue(EntityNameProperty); }
            set { SetValue(EntityNameProperty, value); }
        }

        /// <summary>
        /// Gets or sets the value indicating whether the controls are read only
        /// </summary>
        public bool IsReadOnly
        {
            get { return (bool)GetValue(IsReadOnlyProperty); }
            set { SetValue(IsReadOnlyProperty, value); }
        }
        private readonly IBOEntity m_entity;

        /// <summary>
        /// Constructor
        /// </summary>
        public EntityEditorDlg(IBOEntity entity)
        {
            InitializeComponent();
            // The entity is kept so Save can write the edited name back to it; Cancel leaves it
            // unchanged.
            m_entity = entity;
            // Set after InitializeComponent so the TextBox binding already exists and shows the
            // initial name.
            EntityName = entity.Name;
        }

        private void OnButtonCancelClicked(object sender, RoutedEventArgs e)
        {
            // A false result tells the caller nothing was written to the entity.
            DialogResult = false;
            Close();
        }

        private void OnButtonSaveClicked(object sender, RoutedEventArgs e)
        {
            // The name reaches the entity only here; typing updates EntityName on each keystroke
            // but not the entity.
            m_entity.Name = EntityName;
            // Setting DialogResult closes a modal dialog on its own, and a non-null result tells
            // the caller whether to save.
            DialogResult = true;
            Close();
        }
    }
}
