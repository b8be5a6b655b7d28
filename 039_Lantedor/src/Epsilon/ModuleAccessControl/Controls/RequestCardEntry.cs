// Written from its callers (the card request dialog binds Request and asks IsValid; the credential service registers it
// as an entry control): the control in which a card request's reason and activation are entered. Its XAML was not
// shipped; this is its plainest working form, in code.
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using Lantedor.AccessControl.Interfaces.Services;
using Lantedor.AccessControl.Windows.Controls.Credentials;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Sentinel.Common.Enumerations;

namespace Lantedor.Epsilon.ModuleAccessControl.Controls
{
    public class RequestCardEntry : UserControl, ICredentialEntryControl, IDisposable
    {
        public static readonly DependencyProperty RequestProperty =
            DependencyProperty.Register("Request", typeof(CredentialRequestData), typeof(RequestCardEntry), new PropertyMetadata(null));

        public RequestCardEntry()
        {
            var reason = new TextBox();
            reason.SetBinding(TextBox.TextProperty, new Binding("Request.Reason") { Source = this, Mode = BindingMode.TwoWay });
            var activation = new ComboBox { ItemsSource = Enum.GetValues(typeof(CredentialRequestActivationEnum)) };
            activation.SetBinding(Selector.SelectedItemProperty, new Binding("Request.ActivationPeriod") { Source = this, Mode = BindingMode.TwoWay });
            var date = new DatePicker();
            date.SetBinding(DatePicker.SelectedDateProperty, new Binding("Request.ActivationDate") { Source = this, Mode = BindingMode.TwoWay });
            var panel = new StackPanel();
            panel.Children.Add(reason);
            panel.Children.Add(activation);
            panel.Children.Add(date);
            Content = panel;
        }

        public CredentialRequestData Request
        {
            get { return (CredentialRequestData)GetValue(RequestProperty); }
            set { SetValue(RequestProperty, value); }
        }

        public CardEntryControlType OperationMode { get; set; }

        /// <summary>A request reads no credential: the card is printed once the request is done.</summary>
        public event EventHandler<CredentialEntryEventArgs> CredentialRetrieved { add { } remove { } }

        public IWorkspace Workspace { get; private set; }

        /// <summary>True when there is a request, with a date when its activation is on a date the user gives.</summary>
        public bool IsValid
        {
            get
            {
                var request = Request;
                return request != null &&
                    (request.ActivationPeriod != CredentialRequestActivationEnum.UserSpecified || request.ActivationDate != DateTime.MinValue);
            }
        }

        public void Initialize(IWorkspace workspace)
        {
            Workspace = workspace;
        }

        public bool ReadOnlyMode { get; set; }

        public bool IsBatchEntryEnabled { get; set; }

        public int BatchCreationMaximum { get; set; }

        public Lantedor.Synergis.Common.Interfaces.Entities.Models.ICardholderModel Cardholder { get; set; }

        /// <summary>The control keeps no choices between uses.</summary>
        public void LoadUserSettings()
        {
        }

        public void SaveUserSettings()
        {
        }

        public void Dispose()
        {
            Workspace = null;
        }
    }
}
