/*
 * Code-behind for a hardware configuration sub-page. It links three combo entity browsers
 * (speaker, microphone, serial port) to a `HardwarePagePresenter` and opens modal dialogs for
 * lens, PTZ delay and PTZ calibration settings. `Initialize` must run first, because it caches the
 * presenter that every handler uses. The shared `m_isResfreshing` flag is raised while the
 * browsers are set up or refilled. This makes the selection-changed handlers ignore those changes,
 * so only user picks reach the presenter.
 */
namespace Lantedor.Epsilon.ModuleVideo.Configurations
{
  using Lantedor.Platform.Windows.Controls;
  using Lantedor.Platform.Windows.Controls.Configurations;
  using Lantedor.Synergis.Common.Enumerations;
  using System;
  using System.Collections.Generic;
  using System.Windows;
  using System.Windows.Input;

  public partial class HardwarePage : ConfigurationSubPageView
  {
    #region Constructors

    public HardwarePage()
    {
      InitializeComponent();
    }

    #endregion

    #region Overrides

    /// <summary>
    /// Runs the base disposal first, then disposes each browser that is still set and nulls it. A
    /// repeated call with `disposing` true therefore skips browsers already released.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      base.Dispose(disposing);

      if (disposing)
      {
        if (m_microphoneComboBrowser != null)
        {
          m_microphoneComboBrowser.Dispose();
          m_microphoneComboBrowser = null;
        }

        if (m_serialPortComboBrowser != null)
        {
          m_serialPortComboBrowser.Dispose();
          m_serialPortComboBrowser = null;
        }

        if (m_speakerComboBrowser != null)
        {
          m_speakerComboBrowser.Dispose();
          m_speakerComboBrowser = null;
        }
      }
    }

    #endregion

    #region Event callback

    /// <summary>
    /// Only raises the presenter flag; the presenter decides what changes on the page.
    /// </summary>
    private void OnButtonSpecifyDirectionRotationClicked(object sender, RoutedEventArgs e)
    {
      m_presenter.SpecifyRotationAndDirectionOffsets = true;
    }

    private void OnEditLensConfigurationClick(object sender, RoutedEventArgs e)
    {
      // The dialog borrows the presenter's lens control for its lifetime and is disposed by the
      // `using` block when the handler ends.
      using (CalibrateCameraLensDlg dlg = new CalibrateCameraLensDlg())
      {
        dlg.Initialize(Workspace.Proxy);
        dlg.CameraLensConfigControl = null;
        dlg.CameraLensConfigControl = m_presenter.CameraLensConfiguration.Control;

        dlg.Title = Sentinel.Resources.TLanguage.GetString(8547) + " - " + m_presenter.Camera.Name;
        dlg.Owner = Application.Current.MainWindow;

        if (m_presenter.CameraLensConfiguration.ControlWindowResizeSupported is false)
        {
          dlg.ResizeMode = ResizeMode.NoResize;
        }

        // `ShowDialog` returns `bool?`, so a cancelled or closed dialog (false or null) takes the
        // else branch.
        if (dlg.ShowDialog() == true)
        {
          // With no lens on the camera the update always happens. Otherwise it happens only when
          // the serialized forms differ, so accepting an unchanged lens fires no configuration
          // change.
          if (m_presenter.Camera.Lens == null || m_presenter.CameraLensConfiguration.Lens.Serialize() != m_presenter.Camera.Lens.Serialize())
          {
            m_presenter.UpdateBoCameraLens();
            m_presenter.FireConfigurationChanged();
          }
        }
        else
        {
          // On cancel, the presenter re-applies its lens to the control.
          m_presenter.UpdateControlLens();
        }

        // Detaches the presenter-owned control before the dialog is disposed, so disposal of the
        // dialog does not carry it along and the control stays attached to the presenter.
        dlg.CameraLensConfigControl = null;
      }
    }

    /// <summary>
    /// Copies the four PTZ values into the dialog and writes them back only when the dialog returns
    /// true; any other result leaves the presenter untouched.
    /// </summary>
    private void OnIconButtonClick(object sender, RoutedEventArgs e)
    {
      using (PtzConfigDialog dlg = new PtzConfigDialog())
      {
        dlg.Owner = Application.Current.MainWindow;
        dlg.LockDelay = m_presenter.PtzLockDelay;
        dlg.IdleDelay = m_presenter.PtzIdleDelay;
        dlg.IdleCommand = m_presenter.PtzIdleCommand;
        dlg.IdleCommandNumber = m_presenter.PtzIdleCommandNumber;

        var result = dlg.ShowDialog();
        if (result.HasValue && result.Value)
        {
          m_presenter.PtzLockDelay = dlg.LockDelay;
          m_presenter.PtzIdleDelay = dlg.IdleDelay;
          m_presenter.PtzIdleCommand = dlg.IdleCommand;
          m_presenter.PtzIdleCommandNumber = dlg.IdleCommandNumber;
        }
      }
    }

    private void OnCalibratePtzButtonClick(object sender, RoutedEventArgs e)
    {
      // Without a presenter or camera the calibration viewer is not opened at all.
      if (m_presenter != null && m_presenter.Camera != null)
      {
        Dialogs.VideoViewerDlg dlg = new Dialogs.VideoViewerDlg();
        dlg.Initialize(Workspace, m_presenter.Camera);
        dlg.InCoortinatesCalibrationMode = true;
        dlg.UpdateCalibrationPresenter(m_presenter.CalibrationPresenter);
        // The handler is attached only for the modal call and removed as soon as `ShowDialog`
        // returns, so the dialog stops reaching this page afterwards.
        dlg.CalibrationParametersChanged += OnVideoCalibrationDlgCalibrationParametersChanged;
        dlg.Title = Sentinel.Resources.TLanguage.GetString(8853) + " - " + m_presenter.Camera.Name;
        dlg.ShowDialog();
        dlg.CalibrationParametersChanged -= OnVideoCalibrationDlgCalibrationParametersChanged;
      }
    }

    private void OnVideoCalibrationDlgCalibrationParametersChanged(object sender, DependencyPropertyChangedEventArgs e)
    {
      // Only an absolute PTZ calibration presenter is forwarded; any other sender is ignored.
      var calibration = sender as PTZ.PtzCalibration.AbsolutePtzCalibrationPresenter;
      if (calibration != null)
      {
        m_presenter.UpdateCalibrationPresenter(calibration);
      }
    }

    private void OnMicrophoneSelectionChanged(object sender, EventArgs e)
    {
      // Selection changes caused by initialization or `FillComboEntityBrowser` are dropped here
      // rather than written to the presenter.
      if (m_isResfreshing == true)
      {
        return;
      }

      m_presenter.Microphone = m_microphoneComboBrowser.SelectedEntity;
    }

    private void OnMouseDoubleClick(object sender, MouseButtonEventArgs e)
    {
      // Tests the Control bit with a mask, so Ctrl+Shift+double-click also passes; a plain
      // double-click does nothing.
      if ((Keyboard.Modifiers & ModifierKeys.Control) != ModifierKeys.Control)
      {
        return;
      }

      m_presenter.EnableProtocolChange();
    }

    private void OnSerialPortSelectionChanged(object sender, EventArgs e)
    {
      if (m_isResfreshing == true)
      {
        return;
      }

      m_presenter.PtzSerialPort = m_serialPortComboBrowser.SelectedEntity;
    }

    private void OnSpeakerSelectionChanged(object sender, EventArgs e)
    {
      if (m_isResfreshing == true)
      {
        return;
      }

      m_presenter.Speaker = m_speakerComboBrowser.SelectedEntity;
    }

    #endregion

    #region Public methods

    /// <summary>
    /// Public entry for refilling the microphone browser with `microphone` selected; the other two
    /// fill methods follow the same pattern for their browsers.
    /// </summary>
    public void FillMicrophoneComboEntityBrowser(Guid microphone, Guid archiverFilter)
    {
      FillComboEntityBrowser(m_microphoneComboBrowser, microphone, archiverFilter);
    }

    public void FillSerialPortComboEntityBrowser(Guid serialPort, Guid archiverFilter)
    {
      FillComboEntityBrowser(m_serialPortComboBrowser, serialPort, archiverFilter);
    }

    public void FillSpeakerComboEntityBrowser(Guid speaker, Guid archiverFilter)
    {
      FillComboEntityBrowser(m_speakerComboBrowser, speaker, archiverFilter);
    }

    #endregion

    #region Protected methods

    /// <summary>
    /// The `finally` clears the refresh flag even if a browser setup throws, so later user
    /// selections are not silently ignored.
    /// </summary>
    protected override void Initialize()
    {
      base.Initialize();

      // Cached here; handlers that run before this point would find `m_presenter` null.
      m_presenter = (HardwarePagePresenter)base.Presenter;
      try
      {
        m_isResfreshing = true;
        InitializeSpeakerComboBrowser();
        InitializeMicrophoneComboBrowser();
        InitializeSerialPortComboBrowser();
      }
      finally
      {
        m_isResfreshing = false;
      }
    }

    #endregion

    #region Private methods

    /// <summary>
    /// Resets the browser's filter and role restriction, then refreshes it with `entity` selected.
    /// For example, an `archiverFilter` of `Guid.Empty` leaves `SpecificRoles` empty, while any
    /// other id leaves exactly that one id. The refresh flag keeps the selection event raised
    /// during `Refresh` from reaching the presenter.
    /// </summary>
    private void FillComboEntityBrowser(ComboEntityBrowser comboEntityBrowser, Guid entity, Guid archiverFilter)
    {
      try
      {
        m_isResfreshing = true;

        comboEntityBrowser.ClearFilter();
        EntityBrowserRoleView roleView = comboEntityBrowser.Provider as EntityBrowserRoleView;

        if (roleView != null)
        {
          // Cleared on every fill, so a filter from an earlier call never carries over.
          roleView.SpecificRoles.Clear();

          if (archiverFilter != Guid.Empty)
          {
            roleView.SpecificRoles.Add(archiverFilter);
          }
        }

        comboEntityBrowser.Refresh(entity);
      }
      finally
      {
        m_isResfreshing = false;
      }
    }

    /// <summary>
    /// Drops `SafetyArea` from the browsed types and makes directories the only selectable type.
    /// Directories then list microphone children, and directory references get an empty child
    /// array. The serial port and speaker setups differ only in the child entity type.
    /// </summary>
    private void InitializeMicrophoneComboBrowser()
    {
      this.m_microphoneComboBrowser.Initialize(Workspace);
      ((ICollection<EntityType>)this.m_microphoneComboBrowser.EntityTypes).Remove(EntityType.SafetyArea);
      this.m_microphoneComboBrowser.SelectableEntityTypes.Clear();
      this.m_microphoneComboBrowser.SelectableEntityTypes.Add(EntityType.Directory);
      this.m_microphoneComboBrowser.EntityTypes.Add(EntityType.Directory, new byte[] { (byte)EntityType.Microphone });
      this.m_microphoneComboBrowser.EntityTypes.Add(EntityType.DirectoryReference, new byte[] { });

      EntityBrowserProvider provider = m_microphoneComboBrowser.Provider;
      if (provider != null)
      {
        // Limits the provider to archiver and simulation roles when a provider exists; the browser
        // is left without role types if it has none.
        provider.RoleTypes.Add(Sentinel.Common.Config.Define.RoleGuids.Archiver);
        provider.RoleTypes.Add(Sentinel.Common.Config.Define.RoleGuids.SimulationRole);
      }
    }

    private void InitializeSerialPortComboBrowser()
    {
      this.m_serialPortComboBrowser.Initialize(Workspace);
      ((ICollection<EntityType>)this.m_serialPortComboBrowser.EntityTypes).Remove(EntityType.SafetyArea);
      this.m_serialPortComboBrowser.SelectableEntityTypes.Clear();
      this.m_serialPortComboBrowser.SelectableEntityTypes.Add(EntityType.Directory);
      this.m_serialPortComboBrowser.EntityTypes.Add(EntityType.Directory, new byte[] { (byte)EntityType.SerialPort });
      this.m_serialPortComboBrowser.EntityTypes.Add(EntityType.DirectoryReference, new byte[] { });

      EntityBrowserProvider provider = m_serialPortComboBrowser.Provider;
      if (provider != null)
      {
        provider.RoleTypes.Add(Sentinel.Common.Config.Define.RoleGuids.Archiver);
        provider.RoleTypes.Add(Sentinel.Common.Config.Define.RoleGuids.SimulationRole);
      }
    }

    private void InitializeSpeakerComboBrowser()
    {
      this.m_speakerComboBrowser.Initialize(Workspace);
      ((ICollection<EntityType>)this.m_speakerComboBrowser.EntityTypes).Remove(EntityType.SafetyArea);
      this.m_speakerComboBrowser.SelectableEntityTypes.Clear();
      this.m_speakerComboBrowser.SelectableEntityTypes.Add(EntityType.Directory);
      this.m_speakerComboBrowser.EntityTypes.Add(EntityType.Directory, new byte[] { (byte)EntityType.Speaker });
      this.m_speakerComboBrowser.EntityTypes.Add(EntityType.DirectoryReference, new byte[] { });

      EntityBrowserProvider provider = m_speakerComboBrowser.Provider;
      if (provider != null)
      {
        provider.RoleTypes.Add(Sentinel.Common.Config.Define.RoleGuids.Archiver);
        provider.RoleTypes.Add(Sentinel.Common.Config.Define.RoleGuids.SimulationRole);
      }
    }

    #endregion

    #region Fields

    /// <summary>
    /// True while code, not the user, is changing browser contents.
    /// </summary>
    private bool m_isResfreshing;
    /// <summary>
    /// Set once in `Initialize` from the base presenter; the event handlers that use it do not
    /// check for null, apart from the calibration button.
    /// </summary>
    private HardwarePagePresenter m_presenter;

    #endregion
  }
}
