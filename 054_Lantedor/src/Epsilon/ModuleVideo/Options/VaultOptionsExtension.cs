using System;
using System.Globalization;
using System.Windows.Media;
using Lantedor.Configuration;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Epsilon.Common.Routables;
using Lantedor.Epsilon.ModuleVideo.Export;
using Lantedor.Epsilon.ModuleVideo.Export.VideoExportFormats.G64x;
using Lantedor.Epsilon.ModuleVideo.Usages;
using Lantedor.RoleManagement;
using Lantedor.Sentinel.Common.Enumerations;
using Lantedor.Sentinel.Common.Routables;
using Lantedor.Sentinel.Reporting;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Common.Config.Enumerations;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Windows.Data.Application;
using Lantedor.Synergis.Windows.Data.Options;
using Lantedor.VideoSurveillance.BusinessObjects;
using Lantedor.VideoSurveillance.Common;
using Lantedor.VideoSurveillance.Common.Options;
using Lantedor.VideoSurveillance.DataModel.Keyboards;
using Lantedor.VideoSurveillance.Interfaces.Export;
using Lantedor.VideoSurveillance.Interfaces.Workspace;
using Lantedor.Windows.Data.Options;
using Lantedor.Workspace.Options;
using IOptionsPage = Lantedor.Workspace.Options.IOptionsPage;

namespace Lantedor.Epsilon.ModuleVideo.Options
{
  /// <summary>
  /// I represent the class that manages the Vault part of the options.
  /// </summary>
  [Serializable]
  [AllowOfflineExecution]
  [OptionExtension("VaultOptionsExtension.xml")]
  [FeatureAvailability(new[] { "5fda8299-48d2-413b-98da-f93c07964ddb" })]
  [SupportedApplicationType(ApplicationType.Workspace)]
  public sealed class VaultOptionsExtension : OptionsExtensionBase
  {
    static VaultOptionsExtension()
    {
      // Runs once before any instance is built, so each indexer key below is registered with its
      // type and default before a getter casts it. A getter whose key was never registered would
      // have no registered default to cast.
      RegisterDependencies();
    }

    /// <summary>
    /// Gets or sets whether the snapshots are exported with metadata
    /// </summary>
    [UserPersistence("AdditionalDataOnSnapshots", true)]
    public bool AdditionalDataOnSnapshots
    {
      // The cast unboxes the stored value, so it only works while the value held under this key is
      // a bool. Changing the registered type or default to another type breaks every read with an
      // InvalidCastException.
      get => (bool)this["AdditionalDataOnSnapshots"];
      set => this["AdditionalDataOnSnapshots"] = value;
    }

    /// <summary>
    /// Gets or sets the default ASF profile in use
    /// </summary>
    [LocalPersistence("AsfDefaultProfile")]
    public Guid AsfDefaultProfile
    {
      get => (Guid)this["AsfDefaultProfile"];
      set => this["AsfDefaultProfile"] = value;
    }

    /// <summary>
    /// Gets or sets whether to delete intermediary files during the export process to ASF format.
    /// </summary>
    [LocalPersistence("AsfDeleteIntermediaryFiles")]
    public bool AsfDeleteIntermediaryFiles
    {
      get => (bool)this["AsfDeleteIntermediaryFiles"];
      set => this["AsfDeleteIntermediaryFiles"] = value;
    }

    /// <summary>
    /// Gets or sets whether to display the date and time on the ASF video
    /// </summary>
    [LocalPersistence("AsfDisplayDateTime")]
    public bool AsfDisplayDateTime
    {
      get => (bool)this["AsfDisplayDateTime"];
      set => this["AsfDisplayDateTime"] = value;
    }

    /// <summary>
    /// Gets or sets whether to include an audio stream in video exported to ASF format (if available).
    /// </summary>
    [LocalPersistence("AsfExportAudio")]
    public bool AsfExportAudio
    {
      get => (bool)this["AsfExportAudio"];
      set => this["AsfExportAudio"] = value;
    }

    /// <summary>
    /// Gets or sets whether the snapshots are exported with metadata
    /// </summary>
    [UserPersistence("DataOnSnapshots", true)]
    public bool DataOnSnapshots
    {
      get => (bool)this["DataOnSnapshots"];
      set => this["DataOnSnapshots"] = value;
    }

    /// <summary>
    /// Gets or sets the default video export format in use.
    /// This value should match the default format identifier. See <see cref="IVideoExportFormat.Identifier"/>
    /// </summary>
    [LocalPersistence("DefaultVideoExportFormat")]
    public string DefaultVideoExportFormat
    {
      get => (string)this["DefaultVideoExportFormat"];
      set => this["DefaultVideoExportFormat"] = value;
    }

    /// <summary>
    /// Gets or sets whether to delete intermediary files during the export process to File type .g64
    /// </summary>
    [LocalPersistence("G64DeleteIntermediaryFiles")]
    public bool G64DeleteIntermediaryFiles
    {
      get => (bool)this["G64DeleteIntermediaryFiles"];
      set => this["G64DeleteIntermediaryFiles"] = value;
    }

    /// <summary>
    /// Gets or sets whether the file type .g64 is encrypted.
    /// </summary>
    [LocalPersistence("G64EncryptFiles")]
    public bool G64EncryptFiles
    {
      get => (bool)this["G64EncryptFiles"];
      set => this["G64EncryptFiles"] = value;
    }

    /// <summary>
    /// Gets or sets the default password for encrypting .g64 exported video
    /// </summary>
    [LocalPersistence("G64EncryptionKey")]
    public string G64EncryptionKey
    {
      get => (string)this["G64EncryptionKey"];
      set => this["G64EncryptionKey"] = value;
    }

    /// <summary>
    /// Gets or sets whether to delete intermediary files during the export process to File type .g64x
    /// </summary>
    [LocalPersistence("G64XDeleteIntermediaryFiles")]
    public bool G64XDeleteIntermediaryFiles
    {
      get => (bool)this["G64XDeleteIntermediaryFiles"];
      set => this["G64XDeleteIntermediaryFiles"] = value;
    }

    /// <summary>
    /// Gets or sets whether the file type .g64x is encrypted.
    /// </summary>
    [LocalPersistence("G64XEncryptFiles")]
    public bool G64XEncryptFiles
    {
      get => (bool)this["G64XEncryptFiles"];
      set => this["G64XEncryptFiles"] = value;
    }

    /// <summary>
    /// Gets or sets the default password for encrypting .g64x exported video
    /// </summary>
    [LocalPersistence("G64XEncryptionKey")]
    public string G64XEncryptionKey
    {
      get => (string)this["G64XEncryptionKey"];
      set => this["G64XEncryptionKey"] = value;
    }

    /// <summary>
    /// Gets or sets whether to delete intermediary files during the export process to File type .mp4
    /// </summary>
    [LocalPersistence("Mp4DeleteIntermediaryFiles")]
    public bool Mp4DeleteIntermediaryFiles
    {
      get => (bool)this["Mp4DeleteIntermediaryFiles"];
      set => this["Mp4DeleteIntermediaryFiles"] = value;
    }

    /// <summary>
    /// Gets or sets whether to include an audio stream in video exported to Mp4 format (if available).
    /// </summary>
    [LocalPersistence("Mp4ExportAudio")]
    public bool Mp4ExportAudio
    {
      get => (bool)this["Mp4ExportAudio"];
      set => this["Mp4ExportAudio"] = value;
    }

    /// <summary>
    /// Gets or sets the default snapshot folder in use
    /// </summary>
    [LocalPersistence("SnapshotFolder")]
    public string SnapshotFolder
    {
      get => (string)this["SnapshotFolder"];
      set => this["SnapshotFolder"] = value;
    }

    /// <summary>
    /// Gets or sets the default snapshot format in use
    /// </summary>
    [LocalPersistence("SnapshotFormat")]
    public SnapshotFormat SnapshotFormat
    {
      get => (SnapshotFormat)this["SnapshotFormat"];
      set => this["SnapshotFormat"] = value;
    }

    /// <summary>
    /// Adds the pages to this extension.
    /// </summary>
    /// <param name="container">The property container.</param>
    protected override void AddPages(IDependencyPropertyContainer container)
    {
      // The page is built with a cast of Workspace to the Epsilon workspace interface. A host
      // whose Workspace does not implement that interface throws here when the page is created.
      var page = new VaultOptionsPage(container, Proxy, (Lantedor.Epsilon.Common.Interfaces.Workspace.IWorkspace)Workspace);
      // "Video" is the key LoadOptions uses to find this page again. The two strings must stay the
      // same.
      AddPage(page, "Video");
    }

    /// <summary>
    /// Loads the options.
    /// </summary>
    protected override void LoadOptions()
    {
      // The base load runs first so the stored values are in place before the page is told the
      // options are loaded. Reversing the order lets the page read stale or default values.
      base.LoadOptions();

      // Pages exist only after AddPages has run, so nothing is notified while the collection is
      // empty.
      if (OwnedPages.Count > 0)
      {
        // The "as" cast plus the null check skips notification when the page under "Video" is
        // missing or of another type. No exception is thrown in that case.
        var optionsPage = OwnedPages["Video"] as VaultOptionsPage;
        if (optionsPage != null)
        {
          optionsPage.OptionsLoaded();
        }
      }
    }

    /// <summary>
    /// We are implementing this method to set the internal and display name of the extension.
    /// </summary>
    protected override void SetProperties()
    {
      Title = TLanguage.GetString(10171);
      PageTitle = TLanguage.GetString(10171);
      // The image is used only if the provider returns an ImageSource. Any other result leaves
      // Icon null.
      Icon = ImageProvider.GetImageSource(Images.LargeImage.Video) as ImageSource;
      InternalName = "Vault";
      // A relative ordering value read by the options host.
      Priority = 5;
    }

    private static void RegisterDependencies()
    {
      // Each key and type here has to match the string used in the property's indexer and its
      // persistence attribute exactly. A name spelled one way here and another way there gives two
      // separate settings.
      RegisterDependency("AdditionalDataOnSnapshots", typeof(bool), typeof(VaultOptionsExtension), false);
      RegisterDependency("DataOnSnapshots", typeof(bool), typeof(VaultOptionsExtension), false);
      RegisterDependency("SnapshotFolder", typeof(string), typeof(VaultOptionsExtension), string.Empty);
      RegisterDependency("SnapshotFormat", typeof(SnapshotFormat), typeof(VaultOptionsExtension), SnapshotFormat.Jpg);
      // A fresh install defaults to the G64x format. This string must match the identifier of an
      // export format, as the DefaultVideoExportFormat property notes; a typo here leaves the
      // default pointing at no format.
      RegisterDependency("DefaultVideoExportFormat", typeof(string), typeof(VaultOptionsExtension), VideoExportFormatG64x.G64xName);
      RegisterDependency("G64EncryptFiles", typeof(bool), typeof(VaultOptionsExtension), false);
      // The encryption keys default to an empty string, not null, so the string cast in the getter
      // yields a value. This holds only while nothing else stores null under the key.
      RegisterDependency("G64EncryptionKey", typeof(string), typeof(VaultOptionsExtension), "");
      RegisterDependency("G64DeleteIntermediaryFiles", typeof(bool), typeof(VaultOptionsExtension), false);
      RegisterDependency("G64XEncryptFiles", typeof(bool), typeof(VaultOptionsExtension), false);
      RegisterDependency("G64XEncryptionKey", typeof(string), typeof(VaultOptionsExtension), "");
      RegisterDependency("G64XDeleteIntermediaryFiles", typeof(bool), typeof(VaultOptionsExtension), false);
      // Guid.Empty means no ASF profile has been picked yet. Code that reads AsfDefaultProfile has
      // to treat it as "unset" and not look it up as a real profile.
      RegisterDependency("AsfDefaultProfile", typeof(Guid), typeof(VaultOptionsExtension), Guid.Empty);
      // Audio export is the only flag here that defaults to true. Leaving it out of this list
      // would turn audio off for ASF and MP4 unless the user set it.
      RegisterDependency("AsfExportAudio", typeof(bool), typeof(VaultOptionsExtension), true);
      RegisterDependency("AsfDisplayDateTime", typeof(bool), typeof(VaultOptionsExtension), true);
      RegisterDependency("AsfDeleteIntermediaryFiles", typeof(bool), typeof(VaultOptionsExtension), false);
      RegisterDependency("Mp4ExportAudio", typeof(bool), typeof(VaultOptionsExtension), true);
      RegisterDependency("Mp4DeleteIntermediaryFiles", typeof(bool), typeof(VaultOptionsExtension), false);
    }
  }

  internal sealed class VideoFormatToStringConverter : Lantedor.Windows.Data.Converters.OneWayValueConverter
  {
    public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
      // Export formats are shown by their Name. Any other value, null included, is passed through
      // unchanged.
      if (value is IVideoExportFormat format)
      {
        return format.Name;
      }
      return value;
    }
  }
}
