// Written from its callers (the quick door configuration control and the unit row that opens it to add a door to a
// unit): the door's settings as the control edits them. The view's XAML was not shipped, nor the popup that saves it;
// this holds what the view reads and writes, with the rules its commands ask (what can be added, deleted or edited).
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Lantedor.Platform.Windows.Controls.Configurations;
using Lantedor.Synergis.Common.Enumerations;

namespace Lantedor.Epsilon.ModuleAccessControl.Configurations
{
    public class DoorConfigurationCtlPresenter : ConfigurationSubPagePresenter
    {
        private readonly Dictionary<string, Guid[]> m_templates = new Dictionary<string, Guid[]>();
        private ObservableCollection<Guid> m_camerasSideA = new ObservableCollection<Guid>();
        private ObservableCollection<Guid> m_camerasSideB = new ObservableCollection<Guid>();
        private ObservableCollection<Guid> m_doorForcedAlarmRecipients = new ObservableCollection<Guid>();
        private ObservableCollection<Guid> m_doorHeldAlarmRecipients = new ObservableCollection<Guid>();
        private ObservableCollection<Guid> m_freeAccessSchedules = new ObservableCollection<Guid>();
        private bool m_showAdvancedSettings;

        /// <summary>The unit (or interface module) the door's devices are wired to; empty for none.</summary>
        public Guid UnitOrInterface { get; set; }

        public ObservableCollection<Guid> CamerasSideA { get { return m_camerasSideA; } set { m_camerasSideA = Changed(value); } }
        public ObservableCollection<Guid> CamerasSideB { get { return m_camerasSideB; } set { m_camerasSideB = Changed(value); } }
        public ObservableCollection<Guid> DoorForcedAlarmRecipients { get { return m_doorForcedAlarmRecipients; } set { m_doorForcedAlarmRecipients = Changed(value); } }
        public ObservableCollection<Guid> DoorHeldAlarmRecipients { get { return m_doorHeldAlarmRecipients; } set { m_doorHeldAlarmRecipients = Changed(value); } }
        public ObservableCollection<Guid> FreeAccessSchedules { get { return m_freeAccessSchedules; } set { m_freeAccessSchedules = Changed(value); } }

        public bool ShowAdvancedSettings
        {
            get { return m_showAdvancedSettings; }
            set { m_showAdvancedSettings = value; Refreshed?.Invoke(this, EventArgs.Empty); }
        }

        /// <summary>The access rules granted on the door, and the one chosen in the list.</summary>
        public ObservableCollection<Guid> AccessRules { get; } = new ObservableCollection<Guid>();
        public Guid SelectedAccessRule { get; set; }
        /// <summary>The access rule picked to be added.</summary>
        public Guid AccessRuleToAdd { get; set; }

        /// <summary>The devices of the unit wired to the door's sides, and the rows chosen in the list.</summary>
        public ObservableCollection<WiringAssociationItem> WiringAssociations { get; } = new ObservableCollection<WiringAssociationItem>();
        public List<WiringAssociationItem> SelectedAssociations { get; set; } = new List<WiringAssociationItem>();

        /// <summary>The settings template the door is configured from, by name; TemplateName is the one shown.</summary>
        public string TemplateName { get; set; }
        public string NewTemplateName { get; set; }
        public IEnumerable<string> Templates { get { return m_templates.Keys; } }

        public event EventHandler Refreshed;

        public override IConfigurationSubPageView CreateView()
        {
            return new DoorConfigurationCtl();
        }

        public override void RefreshData()
        {
            Refreshed?.Invoke(this, EventArgs.Empty);
        }

        public bool CanAddAccessRule() { return AccessRuleToAdd != Guid.Empty && !AccessRules.Contains(AccessRuleToAdd); }
        public void AddAccessRule() { if (CanAddAccessRule()) { AccessRules.Add(AccessRuleToAdd); FireConfigurationChanged(); } }
        public bool CanDeleteAccessRule() { return AccessRules.Contains(SelectedAccessRule); }
        public void DeleteAccessRule() { if (AccessRules.Remove(SelectedAccessRule)) FireConfigurationChanged(); }
        public bool CanEditAccessRule() { return CanDeleteAccessRule() && CanAddAccessRule(); }

        /// <summary>Puts the rule picked in place of the one chosen in the list.</summary>
        public void EditAccessRule()
        {
            if (!CanEditAccessRule())
                return;
            AccessRules[AccessRules.IndexOf(SelectedAccessRule)] = AccessRuleToAdd;
            FireConfigurationChanged();
        }

        public bool CanAddWiringAssociation() { return UnitOrInterface != Guid.Empty; }

        public void AddWiringAssociation()
        {
            if (!CanAddWiringAssociation())
                return;
            WiringAssociations.Add(new WiringAssociationItem(null, AccessPointType.CardReader, AccessPointSide.In, FireConfigurationChanged));
            FireConfigurationChanged();
        }

        public bool CanDeleteWiringAssociation() { return SelectedAssociations != null && SelectedAssociations.Count > 0; }

        public void DeleteWiringAssociation()
        {
            foreach (var item in SelectedAssociations.ToList())
                WiringAssociations.Remove(item);
            SelectedAssociations = new List<WiringAssociationItem>();
            FireConfigurationChanged();
        }

        /// <summary>Stores the door's lists under TemplateName (SaveTemplateAs: under NewTemplateName, which becomes the one shown).</summary>
        public void SaveTemplate() { if (!string.IsNullOrEmpty(TemplateName)) m_templates[TemplateName] = Snapshot(); }
        public void SaveTemplateAs() { if (!string.IsNullOrEmpty(NewTemplateName)) { TemplateName = NewTemplateName; SaveTemplate(); } }

        public void RenameTemplate()
        {
            Guid[] settings;
            if (string.IsNullOrEmpty(NewTemplateName) || TemplateName == null || !m_templates.TryGetValue(TemplateName, out settings))
                return;
            m_templates.Remove(TemplateName);
            m_templates[NewTemplateName] = settings;
            TemplateName = NewTemplateName;
        }

        public void DeleteTemplate() { if (TemplateName != null && m_templates.Remove(TemplateName)) TemplateName = null; }

        private Guid[] Snapshot()
        {
            return AccessRules.Concat(FreeAccessSchedules).ToArray();
        }

        private ObservableCollection<Guid> Changed(ObservableCollection<Guid> value)
        {
            FireConfigurationChanged();
            return value ?? new ObservableCollection<Guid>();
        }
    }
}
