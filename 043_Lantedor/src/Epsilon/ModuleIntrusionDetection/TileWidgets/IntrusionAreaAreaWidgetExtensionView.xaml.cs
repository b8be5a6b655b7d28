/*
 * Code-behind for the intrusion commands strip on an area tile. A button opens a menu placed above
 * itself, and Initialize binds four buttons to the recursive disarm, perimeter arm, master arm and
 * trigger-alarm workspace commands. The buttons get no command until Initialize is called after
 * construction.
 */
namespace Lantedor.Epsilon.ModuleIntrusionDetection.TileWidgets
{
  using Lantedor.Workspace;
  using Lantedor.Epsilon.Common.Interfaces.Commands;
  using Lantedor.Platform.Common.Core;
  using Lantedor.Sentinel.Common.Enumerations;
  using Lantedor.Sentinel.Resources;
  using System.Windows;
  using System.Windows.Controls;
  using System.Windows.Media.Imaging;

  /// <summary>
  /// Interaction logic for IntrusionAreaAreaWidgetExtensionView.xaml
  /// </summary>
  public partial class IntrusionAreaAreaWidgetExtensionView : UserControl
  {
    /// <summary>
    /// Initializes a new instance of the <see cref="IntrusionAreaAreaWidgetExtensionView"/> class.
    /// </summary>
    public IntrusionAreaAreaWidgetExtensionView()
    {
      InitializeComponent();
      // The menu's DataContext is set to this view so that bindings inside the menu resolve
      // against it.
      m_menuIntrusionArea.DataContext = this;
      // The button icon is the AlarmRecursive small image passed through RenderRecursiveImage; the
      // cast fails if the provider returns an image source that is not a bitmap.
      m_imgIntrusionArea.Source = EntityImage.RenderRecursiveImage((BitmapSource)ImageProvider.GetImageSource(Images.SmallImage.AlarmRecursive));
    }

    private void OnButtonIntrusionAreaClick(object sender, RoutedEventArgs e)
    {
      // The clicked button becomes the anchor, so the menu opens directly above whichever element
      // raised the click.
      m_menuIntrusionArea.PlacementTarget = sender as UIElement;
      m_menuIntrusionArea.Placement = System.Windows.Controls.Primitives.PlacementMode.Top;
      m_menuIntrusionArea.IsOpen = true;
    }

    /// <summary>
    /// Initialize the view
    /// </summary>
    /// <param name="workspace">Current workspace.</param>
    public void Initialize(IWorkspace workspace)
    {
      m_btnIntrusionAreaDisarm.Initialize(workspace, WorkspaceCommands.IntrusionAreaDisarmRecursive);
      m_btnIntrusionPerimeterArm.Initialize(workspace, WorkspaceCommands.IntrusionAreaPerimeterArmRecursive);
      m_btnIntrusionAreaArm.Initialize(workspace, WorkspaceCommands.IntrusionAreaMasterArmRecursive);
      m_btnIntrusionAreaTriggerIntrusionAlarm.Initialize(workspace, WorkspaceCommands.IntrusionAreaTriggerAlarmRecursive);
    }
  }
}
