/*
 * Defines the view-model row for a door in the configuration browser, plus a converter that colors
 * text by a boolean offline flag. DoorItem exposes dependency properties for the header to bind
 * to. It loads its access points and main unit lazily through the shared EntityConfigFetcher and
 * refreshes them when fetch responses or invalidation notices arrive. Update starts the load once:
 * a Door request for Children comes back first, then each child access point is fetched, and the
 * resolved list is turned into comma-separated text. BuildAccessPointsList and UpdateUnit re-post
 * themselves to the Dispatcher when called off the UI thread.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Threading;
using Lantedor.AccessControl.Windows.Controls.Doors;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Sentinel.Resources;
using Lantedor.Platform.Windows.Controls;
using Lantedor.Platform.Windows.Controls.Configurations;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;

namespace Lantedor.AccessControl.Module.Pages.Neat.EntityConfigBrowser.Door
{
  /// <summary>
  /// Maps true to red, false to white and anything that is not a bool, null included, to black;
  /// conversion is one-way only.
  /// </summary>
  internal sealed class IsOfflineToForegroundConverter : IValueConverter
  {
    public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
      if (!(value is bool))
        return Brushes.Black;
      return !(bool) value ? Brushes.White : Brushes.Red;
    }

    public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
      throw new NotSupportedException();
    }
  }

  public class DoorItem : EntityConfigItem
  {
    public static readonly DependencyProperty AccessPointsTextProperty =
      DependencyProperty.Register(nameof (AccessPointsText), typeof (string), typeof (DoorItem),
        new PropertyMetadata(string.Empty));

    public static readonly DependencyProperty LoadingAccessPointsProperty =
      DependencyProperty.Register(nameof (LoadingAccessPoints), typeof (bool), typeof (DoorItem),
        new PropertyMetadata(false));

    public static readonly DependencyProperty LoadingUnitProperty = DependencyProperty.Register(nameof (LoadingUnit),
      typeof (bool), typeof (DoorItem), new PropertyMetadata(false));

    /// <summary>
    /// Defaults to Idle; the constructor copies the entity's state when the entity exists.
    /// </summary>
    public static readonly DependencyProperty RunningStateProperty = DependencyProperty.Register(nameof (RunningState),
      typeof (RunningState), typeof (DoorItem), new PropertyMetadata(RunningState.Idle));

    /// <summary>
    /// Has no default value, so it stays null until UpdateUnit resolves a main unit.
    /// </summary>
    public static readonly DependencyProperty UnitProperty =
      DependencyProperty.Register(nameof (Unit), typeof (EntityItem), typeof (DoorItem));

    public static readonly DependencyProperty CanUnlockForMaintenanceProperty =
      DependencyProperty.Register(nameof (CanUnlockForMaintenance), typeof (bool), typeof (DoorItem),
        new PropertyMetadata(false));

    public static readonly DependencyProperty CanCancelOverrideProperty = DependencyProperty.Register(nameof (CanCancelOverride),
      typeof (bool), typeof (DoorItem), new PropertyMetadata(false));

    /// <summary>
    /// Holds the door's resolved access point entities. BuildAccessPointsList rebuilds it whole on
    /// the UI thread, and UpdateAccessPointsText reads it.
    /// </summary>
    private readonly ObservableCollection<IBOAccessPoint> m_accessPoints = new ObservableCollection<IBOAccessPoint>();
    /// <summary>
    /// Set by Update once the first load has been requested. It gates the child, unit and state
    /// handling in OnInvalidated and keeps the Loading flags from being raised again.
    /// </summary>
    private bool m_loaded;

    public string AccessPointsText
    {
      get { return (string) GetValue(AccessPointsTextProperty); }
      set { SetValue(AccessPointsTextProperty, value); }
    }

    public bool LoadingAccessPoints
    {
      get { return (bool) GetValue(LoadingAccessPointsProperty); }
      set { SetValue(LoadingAccessPointsProperty, value); }
    }

    public bool LoadingUnit
    {
      get { return (bool) GetValue(LoadingUnitProperty); }
      set { SetValue(LoadingUnitProperty, value); }
    }

    public RunningState RunningState
    {
      get { return (RunningState) GetValue(RunningStateProperty); }
      set { SetValue(RunningStateProperty, value); }
    }


    public EntityItem Unit
    {
      get { return (EntityItem) GetValue(UnitProperty); }
      set { SetValue(UnitProperty, value); }
    }

    public bool CanUnlockForMaintenance
    {
      get { return (bool) GetValue(CanUnlockForMaintenanceProperty); }
      set { SetValue(CanUnlockForMaintenanceProperty, value); }
    }

    public bool CanCancelOverride
    {
      get { return (bool) GetValue(CanCancelOverrideProperty); }
      set { SetValue(CanCancelOverrideProperty, value); }
    }

    public DoorItem(IDatastoreProxy proxy, Guid entity, IWorkspace workspace, EntityConfigFetcher fetcher,
      EntityDeleter deleter) : base(proxy, entity, workspace, fetcher, deleter)
    {
      // When Entity is null, RunningState keeps its Idle default.
      if (Entity != null)
        RunningState = Entity.RunningState;
    }

    protected override void OnInvalidated(Guid entity, EntityType type, ValidFlags flags)
    {
      base.OnInvalidated(entity, type, flags);
      // The base class sees every notification; only those about this door continue past here.
      if (type != EntityType.Door || entity != Guid)
        return;
      if (!(m_boEntity is IBODoor boEntity))
        return;
      if (flags.HasFlag(ValidFlags.Name))
        Name = boEntity.Name;
      if (flags.HasFlag(ValidFlags.Icon))
        UpdateIcon();
      if (flags.HasFlag(ValidFlags.RunningState))
        RunningState = m_boEntity.RunningState;
      // Name, icon and running state are kept current even before loading, but children, unit and
      // access point text are rebuilt only after Update has run.
      if (!m_loaded)
        return;
      if (flags.HasFlag(ValidFlags.Children))
        BuildAccessPointsList();
      if (flags.HasFlag(ValidFlags.Node))
        UpdateUnit();
      // The State flag only re-renders the text from the existing list; it does not re-resolve the
      // access points.
      if (flags.HasFlag(ValidFlags.State))
        UpdateAccessPointsText();
    }

    /// <summary>
    /// The Loading flags are cleared through Dispatcher.BeginInvoke, so the change runs on the UI
    /// thread whichever thread delivered the response.
    /// </summary>
    public override void ConfigResponseReceived(EntityConfigRequest request)
    {
      if (!(m_boEntity is IBODoor entity))
        return;
      switch (request.Type)
      {
        case EntityType.Unit:
          UpdateUnit();
          Dispatcher.BeginInvoke((Action) (() => LoadingUnit = false), new object[0]);
          break;
        case EntityType.AccessPoint:
          BuildAccessPointsList();
          Dispatcher.BeginInvoke((Action) (() => LoadingAccessPoints = false), new object[0]);
          break;
        case EntityType.Door:
          // A Door response means Children is now known. With no children no AccessPoint responses
          // will follow, so the empty list is built and the loading flag is cleared here.
          // Otherwise the flag stays set until the first AccessPoint response, and the list is
          // rebuilt once per arriving response.
          if (!entity.Children.Any())
          {
            BuildAccessPointsList();
            Dispatcher.BeginInvoke((Action) (() => LoadingAccessPoints = false), new object[0]);
          }
          FetchConfigs(entity.Children, EntityType.AccessPoint, ValidFlags.Name | ValidFlags.Node);
          break;
      }
    }

    public override void Update()
    {
      // Runs once per item; m_loaded is set only after both loads are requested, so the Loading
      // flags can be raised during this first call.
      if (m_loaded)
        return;
      LoadAccessPoints();
      LoadUnit();
      m_loaded = true;
    }

    public override void RefreshCommands()
    {
      base.RefreshCommands();
      if (Entity == null)
        return;
      // Maintenance actions need the MaintenanceMode privilege on this door and a non-federated
      // entity. At most one of the two flags is true. For example, with the privilege and the door
      // currently unlocked, CanUnlockForMaintenance is false and CanCancelOverride is true;
      // without the privilege both are false.
      bool canUseMaintenanceMode = Workspace.Privileges.HasPrivilege(Guid, Privilege.MaintenanceMode) && !Entity.IsFederated;
      // A missing behavior counts as not unlocked.
      bool isUnlockedForMaintenance = Entity is IBODoor entity &&
                   (entity.GetBehavior(BehaviorType.UnlockForMaintenance) is IBehavior behavior && behavior.Active);
      CanUnlockForMaintenance = canUseMaintenanceMode && !isUnlockedForMaintenance;
      CanCancelOverride = canUseMaintenanceMode && isUnlockedForMaintenance;
    }

    private void BuildAccessPointsList()
    {
      // Off the UI thread the method re-queues itself, because it changes the bound collection and
      // the text.
      if (!Dispatcher.CheckAccess())
      {
        Dispatcher.BeginInvoke(DispatcherPriority.Normal, (Action) BuildAccessPointsList);
      }
      else
      {
        // The list is cleared and refilled rather than patched, so removed children disappear; any
        // child the entity manager cannot return as IBOAccessPoint is skipped.
        m_accessPoints.Clear();
        if (m_boEntity is IBODoor entity)
        {
          foreach (Guid child in entity.Children)
          {
            var boAccessPoint = Proxy.EntityManager.GetEntity<IBOAccessPoint>(child);
            if (boAccessPoint != null)
              m_accessPoints.Add(boAccessPoint);
          }
        }

        UpdateAccessPointsText();
      }
    }

    private void FetchConfigs(IEnumerable<Guid> entities, EntityType type, ValidFlags flags)
    {
      // One request per guid, each naming this item as the Requester.
      foreach (Guid guid in entities)
        ConfigFetcher.Fetch(new EntityConfigRequest
        {
          Entity = guid,
          Type = type,
          Requester = this,
          Flags = flags
        });
    }

    private void LoadAccessPoints()
    {
      if (!m_loaded)
        LoadingAccessPoints = true;
      // Asks only for the door's Children; the Door case in ConfigResponseReceived then fetches
      // the access points themselves.
      FetchConfigs(new List<Guid> {Guid}, Type, ValidFlags.Children);
    }

    private void LoadUnit()
    {
      if (Entity is IBODoor door)
      {
        Guid mainUnit = door.MainUnit;
        // A door without a main unit sends no fetch and never sets LoadingUnit, so Unit stays
        // null.
        if (mainUnit != Guid.Empty)
        {
          if (!m_loaded)
            LoadingUnit = true;
          FetchConfigs(new List<Guid> {mainUnit}, EntityType.Unit,
            ValidFlags.Name | ValidFlags.RunningState | ValidFlags.Config);
        }
      }
    }

    private void UpdateAccessPointsText()
    {
      var stringBuilder = new StringBuilder();
      foreach (IBOAccessPoint accessPoint in m_accessPoints)
      {
        // A value of -1 means this access point adds no text. Only points with a Device and a
        // matched type and side contribute. For example, an Entry point on neither side still gets
        // 501, while an Exit point on neither side adds nothing.
        int value = -1;
        if (accessPoint.Device != Guid.Empty)
        {
          switch (accessPoint.AccessPointType)
          {
            case AccessPointType.Exit:
              if (accessPoint.AccessPointSide == AccessPointSide.Outside)
                value = 67108982;
              else if (accessPoint.AccessPointSide == AccessPointSide.Inside)
                value = 67108983;
              break;
            case AccessPointType.Entry:
              if (accessPoint.AccessPointSide == AccessPointSide.Outside)
                value = 67108978;
              else if (accessPoint.AccessPointSide == AccessPointSide.Inside)
                value = 67108979;
              else
                value = 501;
              break;
            case AccessPointType.Reader:
              value = 500;
              break;
          }

          if (value != -1)
          {
            // Separates entries, so two contributing points give "A, B".
            if (stringBuilder.Length > 0)
              stringBuilder.Append(", ");
            stringBuilder.Append(TLanguage.GetString(value));
          }
        }
      }

      AccessPointsText = stringBuilder.ToString();
      // When nothing contributed (no access points, none with a Device, or none matched), the
      // string for 570 is shown instead of an empty cell.
      if (!string.IsNullOrEmpty(AccessPointsText))
        return;
      AccessPointsText = TLanguage.GetString(570);
    }

    private void UpdateUnit()
    {
      if (!Dispatcher.CheckAccess())
      {
        Dispatcher.BeginInvoke(DispatcherPriority.Normal, (Action) UpdateUnit);
      }
      else
      {
        // Reset first, so a cleared main unit or a missing proxy leaves Unit null rather than
        // stale.
        Unit = null;
        if (Entity is IBODoor door)
        {
          Guid mainUnit = door.MainUnit;
          // A new EntityItem is created on each call rather than reused.
          if (mainUnit != Guid.Empty && Proxy != null)
            Unit = new EntityItem(Proxy, mainUnit);
        }
      }
    }
  }
}
