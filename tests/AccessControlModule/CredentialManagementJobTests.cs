using System;
using System.Collections.Generic;
using Lantedor.AccessControl.Interfaces.Services;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Epsilon.ModuleAccessControl.Services;
using Lantedor.Synergis.Common.Interfaces.Entities.Models;
using Xunit;

namespace Tests.AccessControlModule
{
    // 039's credential management service keeps the registry of credential entry controls the pages and dialogs offer
    // (a module registers its own, as the service does print-and-enroll once the modules are loaded). Its Initialize
    // registers the built-in controls, which are WPF user controls Mono cannot load, so its privilege check and the
    // card request count (both after Initialize) were followed through the code.
    public class CredentialManagementJobTests
    {
        abstract class EntryControl : ICredentialEntryControl
        {
            public CardEntryControlType OperationMode { get; set; } = CardEntryControlType.Add;
            public event EventHandler<CredentialEntryEventArgs> CredentialRetrieved { add { } remove { } }
            public bool ReadOnlyMode { get; set; }
            public bool IsBatchEntryEnabled { get; set; }
            public int BatchCreationMaximum { get; set; }
            public ICardholderModel Cardholder { get; set; }
            public bool Initialized, SettingsLoaded;
            public void Initialize(IWorkspace workspace) => Initialized = true;
            public void LoadUserSettings() => SettingsLoaded = true;
            public void SaveUserSettings() { }
            public void Dispose() { }
        }

        [CredentialEntryControl(1, CardEntryControlType.Add, EntryName = "Keypad")] class AddEntry : EntryControl { }
        [CredentialEntryControl(2, CardEntryControlType.Remove, EntryName = "Return")] class RemoveEntry : EntryControl { }
        [CredentialEntryControl(3, CardEntryControlType.Both, EntryName = "Either")] class BothEntry : EntryControl { }

        [Fact]
        public void A_registered_entry_control_is_offered_for_its_operation_once_and_created_ready()
        {
            var service = new CredentialManagementService();
            foreach (var type in new[] { typeof(AddEntry), typeof(RemoveEntry), typeof(BothEntry), typeof(AddEntry) })
                service.RegisterEntryControl(type);
            Assert.Throws<ArgumentException>(() => service.RegisterEntryControl(typeof(string)));

            Assert.Equal(new List<Type> { typeof(RemoveEntry), typeof(BothEntry) }, service.EnumerateCardEntryControls(CardEntryControlType.Remove));
            Assert.Equal(new List<Type> { typeof(AddEntry), typeof(RemoveEntry), typeof(BothEntry) }, service.EnumerateCardEntryControls(CardEntryControlType.Both));
            Assert.Equal("Return", service.GetCardEntryControlName(typeof(RemoveEntry)));

            var control = (EntryControl)service.CreateCardEntryControl(typeof(AddEntry));
            Assert.True(control.Initialized && control.SettingsLoaded);
            Assert.Equal(CardEntryControlType.Both, control.OperationMode);

            service.UnregisterEntryControl(typeof(BothEntry));
            Assert.Equal(new List<Type> { typeof(RemoveEntry) }, service.EnumerateCardEntryControls(CardEntryControlType.Remove));
        }
    }
}
