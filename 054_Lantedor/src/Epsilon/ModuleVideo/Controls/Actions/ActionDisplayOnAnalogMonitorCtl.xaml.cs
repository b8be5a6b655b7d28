/*
 * Binds the settings editor for a display-on-analog-monitor action to two GUID dependency
 * properties, one for the camera and one for the monitor. Initialize sets up the camera and
 * monitor browsers first, then loads the action, so the values read from it are pushed into
 * browsers that are already configured and subscribed. Each selection then flows in both
 * directions: a browser pick sets the property, and a property change selects the entity in the
 * browser, writes it into the held action and raises OnModified. The same action object is held in
 * m_action and edited in place.
 */
using System;
using System.Runtime.CompilerServices;
using System.Windows;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Platform.Windows.Controls;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.Actions;
using Lantedor.Synergis.Routables.Actions;
using Action = Lantedor.Synergis.Routables.Actions.Action;

namespace Lantedor.Epsilon.ModuleVideo.Controls.Actions;

/// <summary>
/// Interaction logic for ActionDisplayOnAnalogMonitorCtl.xaml
/// </summary>
[ActionControl(ActionType.DisplayOnAnalogMonitor, ActionUsage.ActionHandler)]
public partial class ActionDisplayOnAnalogMonitorCtl : ActionConfigCtlBase
{
    /// <summary>
    /// The action being edited, or null when UpdateAction received an action of another type.
    /// </summary>
    private DisplayOnAnalogMonitorAction m_action;

    /// <summary>
    /// WPF calls the change callback only when the stored GUID actually differs, so setting the
    /// same camera again does not mark the action modified.
    /// </summary>
    public static readonly DependencyProperty SelectedCameraProperty =
        DependencyProperty.Register("SelectedCamera", typeof(Guid), typeof(ActionDisplayOnAnalogMonitorCtl), new PropertyMetadata(Guid.Empty,
            OnPropertySelectedCameraChanged));

    public static readonly DependencyProperty SelectedMonitorProperty =
        DependencyProperty.Register("SelectedMonitor", typeof(Guid), typeof(ActionDisplayOnAnalogMonitorCtl), new PropertyMetadata(Guid.Empty,
            OnPropertySelectedMonitorChanged));

    public override bool IsStateValid
    {
        get
        {
            // Valid only when both are chosen: an empty monitor gives false, and a set monitor
            // with an empty camera also gives false.
            if (SelectedMonitor != Guid.Empty)
            {
                return SelectedCamera != Guid.Empty;
            }
            return false;
        }
    }

    public Guid SelectedCamera
    {
        get
        {
            return (Guid)GetValue(SelectedCameraProperty);
        }
        set
        {
            SetValue(SelectedCameraProperty, value);
        }
    }

    public Guid SelectedMonitor
    {
        get
        {
            return (Guid)GetValue(SelectedMonitorProperty);
        }
        set
        {
            SetValue(SelectedMonitorProperty, value);
        }
    }

    public ActionDisplayOnAnalogMonitorCtl()
    {
        InitializeComponent();
    }

    public override void Dispose()
    {
        // Handlers are detached before the browsers are disposed, and the fields are then nulled
        // so any later callback skips the browser through its null check.
        UnsubscribeEntityBrowsers();
        if (m_cameraEntityBrowser != null)
        {
            m_cameraEntityBrowser.Dispose();
            m_cameraEntityBrowser = null;
        }

        if (m_monitorEntityBrowser != null)
        {
            m_monitorEntityBrowser.Dispose();
            m_monitorEntityBrowser = null;
        }

        base.Dispose();
    }

    private static void OnPropertySelectedCameraChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        ActionDisplayOnAnalogMonitorCtl actionDisplayOnAnalogMonitorCtl = d as ActionDisplayOnAnalogMonitorCtl;
        if (actionDisplayOnAnalogMonitorCtl != null)
        {
            actionDisplayOnAnalogMonitorCtl.OnSelectedCameraChanged();
        }
    }

    private static void OnPropertySelectedMonitorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        ActionDisplayOnAnalogMonitorCtl actionDisplayOnAnalogMonitorCtl = d as ActionDisplayOnAnalogMonitorCtl;
        if (actionDisplayOnAnalogMonitorCtl != null)
        {
            actionDisplayOnAnalogMonitorCtl.OnSelectedMonitorChanged();
        }
    }

    private void OnCameraEntityBrowserSelectionChanged(object sender, EventArgs e)
    {
        // The inequality check stops a ping-pong: the property change pushes the same GUID back to
        // the browser only when it differs from the browser's selection.
        if (m_cameraEntityBrowser != null && SelectedCamera != m_cameraEntityBrowser.SelectedEntity)
        {
            SelectedCamera = m_cameraEntityBrowser.SelectedEntity;
        }
    }

    private void OnMonitorEntityBrowserSelectionChanged(object sender, EventArgs e)
    {
        if (m_monitorEntityBrowser != null && SelectedMonitor != m_monitorEntityBrowser.SelectedEntity)
        {
            SelectedMonitor = m_monitorEntityBrowser.SelectedEntity;
        }
    }

    private void OnSelectedCameraChanged()
    {
        // Syncs the browser when the value came from code, as from UpdateAction; a value that came
        // from the browser already matches and is not pushed back.
        if (m_cameraEntityBrowser != null && SelectedCamera != m_cameraEntityBrowser.SelectedEntity)
        {
            m_cameraEntityBrowser.SelectEntity(SelectedCamera);
        }

        // The camera is stored as the action's EntityId, while the monitor goes to Recipient.
        m_action.EntityId = SelectedCamera;
        OnModified();
    }

    private void OnSelectedMonitorChanged()
    {
        if (m_monitorEntityBrowser != null && SelectedMonitor != m_monitorEntityBrowser.SelectedEntity)
        {
            m_monitorEntityBrowser.SelectEntity(SelectedMonitor);
        }

        ((Action)m_action).Recipient = SelectedMonitor;
        OnModified();
    }

    public override void Initialize(IWorkspace workspace, Action action, ActionUsage actionUsage)
    {
        // The browsers must be set up before UpdateAction so the loaded GUIDs can be selected in
        // them.
        base.Initialize(workspace, action, actionUsage);
        InitializeEntityBrowsers(workspace);
        UpdateAction(action);
    }

    public override void UpdateAction(Action action)
    {
        base.UpdateAction(action);
        // For any other action type m_action becomes null and the two properties keep their
        // previous values.
        m_action = action as DisplayOnAnalogMonitorAction;
        if (m_action != null)
        {
            SelectedCamera = m_action.EntityId;
            SelectedMonitor = ((Action)m_action).Recipient;
        }
    }

    private void InitializeEntityBrowsers(IWorkspace workspace)
    {
        m_cameraEntityBrowser.Initialize(workspace);
        m_cameraEntityBrowser.ViewType = typeof(EntityBrowserLogicalView);
        m_cameraEntityBrowser.EntityTypes.Clear();
        m_cameraEntityBrowser.SelectableEntityTypes.Clear();
        // Both camera kinds are shown and selectable in the camera browser, and both use the
        // logical view.
        m_cameraEntityBrowser.EntityTypes.Add(EntityType.Camera);
        m_cameraEntityBrowser.EntityTypes.Add(EntityType.HybridCamera);
        m_cameraEntityBrowser.SelectableEntityTypes.Add(EntityType.Camera);
        m_cameraEntityBrowser.SelectableEntityTypes.Add(EntityType.HybridCamera);
        m_cameraEntityBrowser.AllowSynchronizedEntities = true;
        m_cameraEntityBrowser.Refresh();
        m_monitorEntityBrowser.Initialize(workspace);
        m_monitorEntityBrowser.ViewType = typeof(EntityBrowserLogicalView);
        m_monitorEntityBrowser.EntityTypes.Clear();
        m_monitorEntityBrowser.SelectableEntityTypes.Clear();
        // The monitor browser shows and allows only analog monitors.
        m_monitorEntityBrowser.EntityTypes.Add(EntityType.AnalogMonitor);
        m_monitorEntityBrowser.SelectableEntityTypes.Add(EntityType.AnalogMonitor);
        m_monitorEntityBrowser.Refresh();
        // Subscribing last means the handlers are attached only once the entity types are set and
        // both browsers refreshed.
        SubscribeEntityBrowsers();
    }

    private void SubscribeEntityBrowsers()
    {
        if (m_cameraEntityBrowser != null)
        {
            m_cameraEntityBrowser.SelectionChanged += OnCameraEntityBrowserSelectionChanged;
        }

        if (m_monitorEntityBrowser != null)
        {
            m_monitorEntityBrowser.SelectionChanged += OnMonitorEntityBrowserSelectionChanged;
        }
    }

    private void UnsubscribeEntityBrowsers()
    {
        if (m_cameraEntityBrowser != null)
        {
            m_cameraEntityBrowser.SelectionChanged -= OnCameraEntityBrowserSelectionChanged;
        }

        if (m_monitorEntityBrowser != null)
        {
            m_monitorEntityBrowser.SelectionChanged -= OnMonitorEntityBrowserSelectionChanged;
        }
    }
}
