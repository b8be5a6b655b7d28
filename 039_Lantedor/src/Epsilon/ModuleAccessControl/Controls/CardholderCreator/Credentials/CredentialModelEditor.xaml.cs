/*
 * WPF user control whose bindable CredentialModel dependency property supplies the credential
 * model that its markup-defined editor shows.
 */
using Lantedor.AccessControl.Windows.Controls.Credentials;
using System.Windows;
using System.Windows.Controls;

namespace Lantedor.Epsilon.ModuleAccessControl.Controls.CardholderCreator.Credentials
{
    public partial class CredentialModelEditor : UserControl
    {
        /// <summary>
        /// Registered without metadata, so the value defaults to null and no callback fires on
        /// change.
        /// </summary>
        public static readonly DependencyProperty CredentialModelProperty =
            DependencyProperty.Register("CredentialModel", typeof(CredentialModel), typeof(CredentialModelEditor));

        /// <summary>
        /// Bindings bypass this wrapper, so keep extra logic out.
        /// </summary>
        public CredentialModel CredentialModel
        {
            get
            {
                return (CredentialModel)GetValue(CredentialModelProperty);
            }
            set
            {
                SetValue(CredentialModelProperty, value);
            }
        }

        public CredentialModelEditor()
        {
            InitializeComponent();
        }
    }
}
