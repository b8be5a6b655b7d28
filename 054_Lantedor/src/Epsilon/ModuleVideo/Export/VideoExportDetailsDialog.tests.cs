/*
 * A results window for a video export sequence. After construction, Initialize must be called with
 * the workspace. It first connects the icon and name converters in the resources to that
 * workspace. It then sets the title to the export file name and binds the list to the sequence
 * results. OK simply closes the window.
 */
using System.Windows;

using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Platform.Windows.Controls;
using Lantedor.Synergis.Windows.Data.Converters;

namespace Lantedor.Epsilon.ModuleVideo.Export
{
  public partial class VideoExportDetailsDialog : WorkspaceWindow
  {
    public VideoExportDetailsDialog()
    {
      InitializeComponent();
    }

    private void OnButtonOkClicked(object sender, RoutedEventArgs e)
    {
      Close();
    }

    public void Initialize(IWorkspace workspace, VideoExportSequence sequence)
    {
      base.Initialize(workspace);
      // This must follow base.Initialize because the converters read the Workspace that call sets.
      InitializeConverters();

      // With a null sequence the window keeps its default title and an empty list.
      if (sequence != null)
      {
        Title = sequence.ExportFileName;
        m_ListViewVideoSequences.ItemsSource = sequence.Results;
      }
    }

    private void InitializeConverters()
    {
      // The as cast yields null when the resource is absent or of another type, and that converter
      // is then skipped.
      var iconConverter = Resources["EntityToIconConverter"] as EntityToIconConverter;
      if (iconConverter != null)
        iconConverter.Initialize(Workspace);

      var nameConverter = Resources["EntityToNameConverter"] as EntityToNameConverter;
      if (nameConverter != null)
        nameConverter.Initialize(Workspace);
    }
  }
}
