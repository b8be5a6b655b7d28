/*
 * An options control for MP4 export that holds two flags: whether to export audio and whether to
 * delete intermediary files. The flags are read from either the PropertiesContainer or the
 * workspace's vault options extension. They are written back only to the PropertiesContainer.
 * Toggling a check box raises Modified, and validation always reports the options as valid.
 */
using System;

using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Synergis.Common.Interfaces.Export;
using Lantedor.VideoSurveillance.Interfaces.Export;
using Lantedor.Workspace.Options;

namespace Lantedor.Epsilon.ModuleVideo.Options.VideoExportFormats.Mp4
{
  public partial class VideoExportFormatMp4OptionsCtl : System.Windows.Controls.UserControl, IVideoExportFormatOptionsCtl
  {
    public VideoExportFormatMp4OptionsCtl()
    {
      // Created before the XAML is built, so FormatOptions returns this instance from construction
      // until Dispose.
      VideoExportOptions = new VideoExportFormatMp4Options();
      InitializeComponent();
    }

    public event EventHandler<ModifiedEventsArgs> Modified;

    public bool AreOptionsValid
    {
      get { return ValidateSettings(); }
    }

    public IVideoExportFormatOptions FormatOptions
    {
      get { return VideoExportOptions; }
    }

    public IDependencyPropertyContainer PropertiesContainer { get; set; }

    public VideoExportFormatMp4Options VideoExportOptions { get; private set; }

    public void Dispose()
    {
      // After this, FormatOptions returns null and the load and save methods would dereference
      // null.
      VideoExportOptions = null;
    }

    private void OnCheckToggle(object sender, EventArgs eventArgs)
    {
      FireModified();
    }

    public void LoadUserSetting()
    {
      if (PropertiesContainer != null)
      {
        // An unboxing cast, which throws if the stored value is missing or is not a bool.
        VideoExportOptions.ExportAudio = (bool)PropertiesContainer["Mp4ExportAudio"];
        VideoExportOptions.DeleteIntermediaryFiles = (bool)PropertiesContainer["Mp4DeleteIntermediaryFiles"];
      }
    }

    public void LoadUserSetting(IWorkspace workspace)
    {
      // When the workspace has no vault options extension, the current flags stay unchanged.
      var options = workspace.Options.Get<VaultOptionsExtension>();
      if (options != null)
      {
        VideoExportOptions.ExportAudio = (bool)options["Mp4ExportAudio"];
        VideoExportOptions.DeleteIntermediaryFiles = (bool)options["Mp4DeleteIntermediaryFiles"];
      }
    }

    public void SaveUserSetting()
    {
      // Without a container, saving writes nothing.
      if (PropertiesContainer == null)
        return;

      PropertiesContainer["Mp4ExportAudio"] = VideoExportOptions.ExportAudio;
      PropertiesContainer["Mp4DeleteIntermediaryFiles"] = VideoExportOptions.DeleteIntermediaryFiles;
    }

    /// <summary>
    /// This overload persists nothing to the workspace, so values read through
    /// LoadUserSetting(workspace) are saved only through the parameterless overload.
    /// </summary>
    public void SaveUserSetting(IWorkspace workspace)
    {
    }

    public bool ValidateSettings()
    {
      return true;
    }

    private void FireModified()
    {
      // Raised only when a handler is subscribed, and each time with a fresh empty argument.
      if (Modified != null)
        Modified(this, new ModifiedEventsArgs());
    }
  }
}
