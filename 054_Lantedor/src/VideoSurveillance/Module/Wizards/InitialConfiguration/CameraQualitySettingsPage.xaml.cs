/*
 * Two initial-configuration wizard pages that each hold user choices, reset them in Initialize,
 * list them in BuildSummary and write them out in Save. CameraQualitySettingsPage keeps a frame
 * rate and resolution preset and saves them as a video quality preset, once system-wide and once
 * for each device that an entity query finds with the Hid external system type. CameraSecurityPage
 * reads a username, password and HTTPS flag from its security control. On Save it activates a
 * fixed set of manufacturers and hands those credentials to every discovery of each active camera
 * manufacturer, then persists the unit extension settings.
 */
namespace Lantedor.VideoSurveillance.Module.Wizards.InitialConfiguration
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Windows;
    using System.Windows.Controls;

    using Lantedor.Platform.Windows.Controls.Wizards.Pages;

    using Lantedor.Sentinel.Common.DataSet.EntityQuery;
    using Lantedor.Sentinel.Common.XmlBusinessObjects;
    using Lantedor.Sentinel.Common.XmlBusinessObjects.Coverage;
    using Lantedor.Sentinel.Common.XmlBusinessObjects.Devices;
    using Lantedor.Sentinel.Resources;

    using Lantedor.Synergis.Common;
    using Lantedor.Synergis.Common.Config.Enumerations;
    using Lantedor.Synergis.Common.Entities;
    using Lantedor.Synergis.Common.Enumerations;
    using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
    using Lantedor.Synergis.Common.XmlBusinessObjects;
    using Lantedor.Synergis.Common.XmlBusinessObjects.Constants;
    using Lantedor.Synergis.Common.XmlBusinessObjects.Devices.Constants;
    using Lantedor.Synergis.Common.XmlBusinessObjects.Units;
    using Lantedor.Synergis.Common.XmlBusinessObjects.VideoSurveillance;
    using Lantedor.Synergis.Windows.Controls.Wizards;
    using Lantedor.Synergis.Windows.Data;
    using ComboItem = Lantedor.Windows.Data.ComboItem;

    /// <summary>
    /// This page will set system configuration 'VideoPresetSystemConfiguration' and for every external HID device
    /// </summary>
    [FeatureAvailability(new[] { "5fda8299-48d2-413b-98da-f93c07964ddb" })]
    public partial class CameraQualitySettingsPage : WizardPageBase, IInitialConfigurationWizardPage
    {
        #region Dependency Properties
        // Registered without metadata, so it reads 0 until CleanUp sets 30 during Initialize.
        public static readonly DependencyProperty FrameRateProperty =
            DependencyProperty.Register(nameof(CameraQualitySettingsPage.FrameRate), typeof(int), typeof(CameraQualitySettingsPage));
        // Without metadata this holds the enum's default value until CleanUp sets FourCif.
        public static readonly DependencyProperty ResolutionProperty =
            DependencyProperty.Register(nameof(CameraQualitySettingsPage.Resolution), typeof(ResolutionPreset), typeof(CameraQualitySettingsPage));

        #endregion

        #region Properties
        public int FrameRate {
            get => (int)GetValue(FrameRateProperty);
            set => SetValue(FrameRateProperty, value);
        }

        // Constant true, and IsStateValid below is too, so this page never blocks the wizard.
        public bool IsAvailable => true;

        public override bool IsStateValid => true;

        public int Priority => 240;

        public ResolutionPreset Resolution
        {
            get => (ResolutionPreset)GetValue(ResolutionProperty);
            set => SetValue(ResolutionProperty, value);
        }

        public override string StepTitle => TLanguage.GetString(268435605);
        #endregion

        #region Constructor
        public CameraQualitySettingsPage()
        {
            InitializeComponent();
        }
        #endregion
       
        #region Methods
        // Adds two summary rows: the resolution, named through the ResourceId of the enum value's
        // enumeration attribute, and the frame rate followed by a unit label.
        public override void BuildSummary(ref Collection<TreeViewItem> summary)
        {
            string res = $"{TLanguage.GetString(5562)}: {TLanguage.GetString(Resolution.GetEnumerationAttribute().ResourceId)}";
            summary.Add(new TreeViewItem { Header = res });
            string frame = $"{TLanguage.GetString(2425)}: {FrameRate} {TLanguage.GetString(3239)}";
            summary.Add(new TreeViewItem { Header = frame });
        }

        // CleanUp runs after base.Initialize, so each initialization restores 30 and FourCif
        // whatever was chosen before.
        public override void Initialize()
        {
            base.Initialize();
            CleanUp();
        }

        public override void Save()
        {
            base.Save();

            // If there is no Proxy or no system configuration, Save returns quietly and neither
            // the system-wide nor the per-device preset is written.
            if (Proxy == null)
            {
                return;
            }
            IBOSystemConfiguration sysConfig = Proxy.EntityManager.SystemConfiguration;

            if (sysConfig == null)
            {
                return;
            }
            // The query asks for Device entities, narrowed to the Hid external system type, so
            // only those devices get a per-device preset.
            var camReadFilter = new EntityPageQuery();
            camReadFilter.EntityTypes.Add(EntityType.Device, Array.Empty<byte>());
            camReadFilter.EntityExternalSystemTypes = new System.Collections.Generic.List<Lantedor.Synergis.Common.Enumerations.ExternalSystemType>() { ExternalSystemType.Hid };
           

            #region Video Preset
            // Built once from the current property values and reused for the system-wide element
            // and for every device.
            var videoPreset = new VideoPresetSystemConfigurationXml()
            {
                FrameRate = FrameRate,
                Resolution = Resolution
            };
            // Passing Guid.Empty for both identifiers stores the preset as the system-wide
            // element.
            sysConfig.AddOrUpdateSystemConfigElement(SystemConfigurationType.VideoQualityPreset, Guid.Empty, Guid.Empty, videoPreset.Serialize());

           
            // A null result skips the per-device pass, but the system-wide preset above has
            // already been added.
            var hidDevice = Proxy.EntityManager.ExecuteEntityQuery(camReadFilter);
            if (hidDevice != null)
            {
                foreach (var device in hidDevice.Results)
                {
                    // Each returned device gets its own element with the same serialized preset.
                    // AddOrUpdate lets a repeated Save overwrite rather than add.
                    sysConfig.AddOrUpdateSystemConfigElement(SystemConfigurationType.VideoQualityPreset, device, Guid.Empty, videoPreset.Serialize());
                }
            }

            #endregion
        }

        private void CleanUp()
        {
            FrameRate = 30; 
            Resolution = ResolutionPreset.FourCif;
        }
        #endregion
    }


    /// <summary>
    /// Interaction logic for CameraSecurityPage.xaml
    /// </summary>
    [FeatureAvailability(new[] { "5fda8299-48d2-413b-98da-f93c07964ddb" })]
    public partial class CameraSecurityPage : WizardPageBase, IInitialConfigurationWizardPage
    {
        #region Properties
        public bool IsAvailable => true;

        public override bool IsStateValid => true;

        public int Priority => 220;

        public override string StepTitle => TLanguage.GetString(268435607);
        #endregion
        #region Constructors
        public CameraSecurityPage()
        {
            InitializeComponent();
        }
        #endregion
        #region Methods
        // Shows the username, or a fallback text when the field is empty.
        public override void BuildSummary(ref Collection<TreeViewItem> summary)
        {
            var user = string.IsNullOrEmpty(m_cameraSecurityControl.Username)
                ? TLanguage.GetString(570) : m_cameraSecurityControl.Username;
            string text = $"{TLanguage.GetString(268435626)}: {user}";
            summary.Add(new TreeViewItem { Header = text });
        }

        public override void Initialize()
        {
            base.Initialize();
            CleanUp();
        }

        public override void Save()
        {
            base.Save();


            // Without a Workspace or an IUnitExtensionService nothing is changed or saved.
            if(Workspace != null)
            {
                var unitExtensionService = Workspace.Services.Get<Lantedor.Synergis.Common.Interfaces.Services.IUnitExtensionService>();
                if (unitExtensionService != null)
                {


                    // The names are lowercase because each manufacturer's name is lowercased
                    // before the lookup. This makes the match ignore case but still need the whole
                    // name, so "Axis" matches while "Axis Communications" does not.
                    List<string> VendorLst = new List<string>()
                {
                    "axis",
                    "bosch",
                    "lantedor protocol",
                    "panasonic",
                    "sony",
                };
                    foreach (var manufacturer in unitExtensionService.Manufacturers)
                    {
                        // This only sets IsActive to true and never clears it, so a manufacturer
                        // that was already active stays active and also gets the credentials.
                        if (VendorLst.Contains(manufacturer.Name.ToLower())) manufacturer.IsActive = true;
                        // Only active manufacturers of camera type get credentials. For example, a
                        // listed vendor whose TypeOfUnit is not Camera is activated but skipped
                        // here.
                        if (manufacturer.IsActive && manufacturer.TypeOfUnit == UnitType.Camera)
                        {
                            foreach (var discovery in manufacturer.Discoveries)
                            {
                                var discoverable = discovery.Value;
                                // Null discovery values are skipped. Each remaining one gets the
                                // same username, password and HTTPS flag.
                                discoverable?.ChangeUsernameAndPassword(m_cameraSecurityControl.Username, m_cameraSecurityControl.Password, m_cameraSecurityControl.UsesHttps);
                            }
                        }

                    }
                    // Called once after the loop, so the activation and credential changes are
                    // persisted together.
                    unitExtensionService.SaveExtensionSettings();
                }
              

            }

           

        }

        // Clears the username and resets the password so a new wizard run never shows the previous
        // credentials.
        private void CleanUp()
        {
            m_cameraSecurityControl.Username = string.Empty;
            m_cameraSecurityControl.ResetPassword();
        }
        #endregion
    }
}
