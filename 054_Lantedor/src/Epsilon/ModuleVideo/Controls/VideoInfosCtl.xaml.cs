/*
 * Shows the information controls for a video tile: a stream usage box and a diagnostic button
 * whose state depends on the current video content. When VideoContent changes, the handler leaves
 * the old content's VideoModeChanged event, re-evaluates the controls and joins the new one, so
 * mode switches also re-run the evaluation. Initialize stores the workspace and hands it to every
 * WorkspaceConverter among the resources. Evaluation happens only on content and mode changes and
 * treats a missing workspace like missing content.
 */
using System;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Sentinel.Common.Interfaces.Video;
using Lantedor.Synergis.Common.Interfaces.Tiles;
using Lantedor.Synergis.Windows.Data.Converters;
using Lantedor.Workspace;
using IWorkspace = Lantedor.Epsilon.Common.Interfaces.Workspace.IWorkspace;

namespace Lantedor.Epsilon.ModuleVideo.Controls;

/// <summary>
/// Interaction logic for VideoInfosCtl.xaml
/// </summary>
public partial class VideoInfosCtl : UserControl, IVideoInfosCtl, IWorkspaceExtension, IDisposable
{
    public static readonly DependencyProperty VideoContentProperty = DependencyProperty.Register("VideoContent", typeof(IVideoContent), typeof(VideoInfosCtl),
        new UIPropertyMetadata(null, OnPropertyVideoContentChanged));

    public IVideoContent VideoContent
    {
        get
        {
            return (IVideoContent)GetValue(VideoContentProperty);
        }
        set
        {
            SetValue(VideoContentProperty, value);
        }
    }

    public IWorkspace Workspace { get; private set; }

    public VideoInfosCtl()
    {
        InitializeComponent();
    }

    public void Dispose()
    {
        Dispose(disposing: true);
    }

    private void Dispose(bool disposing)
    {
        if (disposing)
        {
            // Clearing VideoContent after leaving its event fires the change callback once more,
            // which re-runs the evaluation with no content and hides the controls.
            CommandBindings.Clear();
            if (VideoContent != null)
            {
                UnsubcribeContent(VideoContent);
                VideoContent = null;
            }
        }
    }

    private static void OnPropertyVideoContentChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        VideoInfosCtl videoInfosCtl = d as VideoInfosCtl;
        if (videoInfosCtl != null)
        {
            videoInfosCtl.OnVideoContentChanged(e.OldValue as IVideoContent, e.NewValue as IVideoContent);
        }
    }

    private void OnButtonDiagnosticClick(object sender, RoutedEventArgs e)
    {
        if (VideoContent != null)
        {
            VideoContent.ShowDiagnosticInformation();
        }
    }

    private void OnVideoContentChanged(IVideoContent oldContent, IVideoContent newContent)
    {
        // By the time the callback runs, the dependency property already holds the new content, so
        // the evaluation uses it.
        UnsubcribeContent(oldContent);
        EvaluateControlAvailability();
        SubcribeContent(newContent);
    }

    private void EvaluateControlAvailability()
    {
        // These defaults apply when content or workspace is null: the stream box is hidden and
        // disabled, and the diagnostic button is hidden.
        bool isLive = false;
        bool canOverrideVideoQuality = false;
        bool hasCamera = false;
        if (VideoContent != null && Workspace != null)
        {
            isLive = VideoContent.VideoMode == Lantedor.Sentinel.Common.Config.Enumerations.VideoMode.Live;
            // Overriding needs live mode, a camera that is not a plugin camera and the
            // OverrideVideoQuality privilege on that camera; for example a live plugin camera
            // shows the box but leaves it disabled.
            canOverrideVideoQuality = isLive && !VideoContent.IsPluginCamera && Workspace.Privileges.HasPrivilege(VideoContent.Camera, Lantedor.Synergis.Common.Enumerations.Privilege.OverrideVideoQuality);
            hasCamera = VideoContent.Camera != Guid.Empty;
        }

        m_cbStreamUsage.Visibility = (isLive ? Visibility.Visible : Visibility.Collapsed);
        // In the compact feature mode the box stays disabled even when every other condition
        // holds.
        m_cbStreamUsage.IsEnabled = canOverrideVideoQuality && !Lantedor.Synergis.Windows.Data.FeatureManager.FeatureAvailabilityManager.IsSecurityCenterCompact;
        // The diagnostic button appears only when the content has a camera id other than
        // Guid.Empty.
        m_diagnosticButton.Visibility = (hasCamera ? Visibility.Visible : Visibility.Collapsed);
    }

    private void UnsubcribeContent(IVideoContent content)
    {
        if (content != null)
        {
            content.VideoModeChanged -= OnContentVideoModeChanged;
        }
    }

    private void SubcribeContent(IVideoContent content)
    {
        if (content != null)
        {
            content.VideoModeChanged += OnContentVideoModeChanged;
        }
    }

    private void OnContentVideoModeChanged(object sender, EventArgs e)
    {
        EvaluateControlAvailability();
    }

    public void Initialize(Lantedor.Workspace.IWorkspace workspace)
    {
        // The incoming workspace is cast to the module's own workspace interface.
        Workspace = (IWorkspace)workspace;
        foreach (object value in Resources.Values)
        {
            // Converters in the resources get the workspace here, since they are built from XAML
            // without it.
            WorkspaceConverter workspaceConverter = value as WorkspaceConverter;
            if (workspaceConverter != null)
            {
                workspaceConverter.Initialize(Workspace);
            }
        }
    }
}
