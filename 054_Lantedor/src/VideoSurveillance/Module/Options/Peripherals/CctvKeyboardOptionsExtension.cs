/*
 * Defines the joystick and keyboard options section, whose three values (an auto-connect flag, a
 * selected keyboard guid and a guid-to-string settings map) live in the base class indexer under
 * string keys. The static constructor registers each key with its type and default before any
 * instance exists, so the getters' casts find a registered entry. SetProperties supplies the
 * title, icon, internal name and priority. AddPages builds the options page, initializes it with
 * the workspace and files it under "Peripherals".
 */
namespace Lantedor.VideoSurveillance.Module.Options.Peripherals
{
    using Lantedor.Epsilon.Common.Interfaces.Workspace;
    using Lantedor.Sentinel.Common.Enumerations;
    using Lantedor.Sentinel.Resources;
    using Lantedor.Synergis.Common.Enumerations;
    using Lantedor.Synergis.Windows.Data.Application;
    using Lantedor.Synergis.Windows.Data.Options;
    using Lantedor.VideoSurveillance.Interfaces.Services;
    using Lantedor.VideoSurveillance.Module.Services;
    using Lantedor.Windows.Data.Options;
    using Lantedor.Workspace.Options;
    using System;
    using Lantedor.Collections.Generic;
    using System.Collections.Generic;
    using System.Reflection;

    /// <summary>
    /// "JOYSTICK / KEYBOARD" option extension.
    /// </summary>
    [Serializable]
    [OptionExtension("CctvKeyboardOptionsExtension.xml")]
    [SupportedApplicationType(ApplicationType.VideoProSingle)]
    public sealed class CctvKeyboardOptionsExtension : OptionsExtensionBase
    {
        /// <summary>
        /// Automatically connect to last known keyboard.
        /// </summary>
        [MachinePersistence("AutoConnect")]
        public bool AutoConnect
        {
            // The key string must match the one in RegisterDependencies and in the
            // MachinePersistence attribute; the cast unboxes the stored bool.
            get { return (bool)this["AutoConnect"]; }
            set { this["AutoConnect"] = value; }
        }

        /// <summary>
        /// The selected keyboard.
        /// </summary>
        [MachinePersistence("SelectedKeyboard")]
        public Guid SelectedKeyboard
        {
            // Until a value is stored, this returns the registered default, Guid.Empty.
            get { return (Guid)this["SelectedKeyboard"]; }
            set { this["SelectedKeyboard"] = value; }
        }

        /// <summary>
        /// The keyboard settings.
        /// </summary>
        [MachinePersistence("Settings")]
        public SerializableDictionary<Guid, string> Settings
        {
            // Holds one string per guid key.
            get { return (SerializableDictionary<Guid, string>)this["Settings"]; }
            set { this["Settings"] = value; }
        }

        /// <summary>
        /// Static contructor.
        /// </summary>
        static CctvKeyboardOptionsExtension()
        {
            // The static constructor runs once, before the first instance or static member is
            // used, so the registrations exist before any property getter runs.
            RegisterDependencies();
        }

        /// <summary>
        /// Adds the CctvKeyboard page to the extension.
        /// </summary>
        /// <param name="container">The object that contains the model dependencies</param>
        protected override void AddPages(IDependencyPropertyContainer container)
        {
            var page = new CctvKeyboardOptionsPage();
            // The page gets the workspace before it is added; the cast throws InvalidCastException
            // if Workspace is not an IWorkspace.
            page.Initialize((IWorkspace)this.Workspace);
            AddPage(page, "Peripherals");
        }

        /// <summary>
        /// Set the properties of this option extension.
        /// </summary>
        protected override void SetProperties()
        {
            // The title and page title share one localized string.
            Title = TLanguage.GetString(5086);
            PageTitle = TLanguage.GetString(5086);
            Icon = ImageProvider.GetImageSource(Images.MediumImage.JoystickPageIcon);
            InternalName = "CctvKeyboard";
            Priority = 13;
        }

        private static void RegisterDependencies()
        {
            // The defaults registered here (false, Guid.Empty and an empty dictionary) are the
            // values the properties start from before anything is persisted.
            RegisterDependency("AutoConnect", typeof(bool), typeof(CctvKeyboardOptionsExtension), false);
            RegisterDependency("SelectedKeyboard", typeof(Guid), typeof(CctvKeyboardOptionsExtension), Guid.Empty);
            RegisterDependency("Settings", typeof(Dictionary<Guid, string>), typeof(CctvKeyboardOptionsExtension), new SerializableDictionary<Guid, string>());
        }
    }
}
