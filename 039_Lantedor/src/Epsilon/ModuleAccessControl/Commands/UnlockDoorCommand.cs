using System;
using System.Collections.Generic;
using System.Windows.Input;
using Lantedor.AccessControl.Windows.Controls.Doors;
using Lantedor.Epsilon.Common.Interfaces.Commands;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Synergis.Common.Config.Enumerations;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Windows.Data;
using Lantedor.Synergis.Windows.Data.Application;
using Lantedor.Workspace.Commands;
using Lantedor.Windows.Data.Input;
using Lantedor.Sentinel.Common.Interfaces.DeviceExtension;
using Lantedor.Sentinel.DeviceExtension;
using Lantedor.Sentinel.Resources;
using Lantedor.Sentinel.Common.Enumerations;

namespace Lantedor.Epsilon.ModuleAccessControl.Commands
{
  /// <summary>
  /// This class represents a user command that allows the user to unlock a door
  /// whenever it is executed in a given workspace. Whenever possible, this type
  /// will be instantiated by the command manager with the active workspace.
  /// </summary>
  [SupportedApplicationType(new ApplicationType[] { ApplicationType.SecurityDesk })]
  [FeatureAvailability("3b68e4de-4e4e-406f-9212-41f340717a6a")]
  public sealed class UnlockDoorCommand : WorkspaceCommand
  {
    #region Constants
    // Must match the FeatureAvailability attribute on this class; the same id gates Evaluate and
    // both input-gesture checks.
    private const string UnlockDoorFeatureGuid = "3b68e4de-4e4e-406f-9212-41f340717a6a";

    // Extension type compared against the door's main unit; only units of this type get the
    // per-output manual unlock check.
    private const byte PeripheralSupportExtensionType = 8;
    #endregion

    #region Properties
    /// <summary>
    /// Gets the group where the command will appear. The combination of
    /// the <see cref="Priority"/> and the <see cref="ICommandInfoGroup.Priority"/>
    /// will determine the exact position where the command will appear in
    /// the menu.
    /// </summary>
    public override ICommandInfoGroup Group
    {
      get { return WorkspaceCommandGroups.Doors; }
    }

    /// <summary>
    /// Gets the image displayed for this command if any is available.
    /// </summary>
    public override System.Windows.Media.ImageSource Icon
    {
      get { return ImageProvider.GetImageSource((Enum)Images.SmallImage.DoorUnlock); }
    }

    /// <summary>
    /// Gets the unique identifier of the command.
    /// </summary>
    public override Guid Id
    {
      get { return WorkspaceCommands.UnlockDoor; }
    }

    /// <summary>
    /// Gets the name of the command that will appear in the menu UI.
    /// </summary>
    public override string Name
    {
      get { return TLanguage.GetString(6781); }
    }

    /// <summary>
    /// Gets the priority in the <see cref="Group"/>. this parameter as well as
    /// the <see cref="ICommandInfoGroup.Priority"/> will determine the position
    /// in the menu.
    /// </summary>
    public override int Priority
    {
      get { return 1; }
    }

    /// <summary>
    /// Gets the scope(s) where the command can be executed.
    /// In this case, the command is applicable on a parameter.
    /// </summary>
    public override CommandScope Scope
    {
      get { return CommandScope.Parameter; }
    }
    #endregion

    #region Constructor
    /// <summary>
    /// Creates a new instance of <see cref="UnlockDoorCommand"/>
    /// </summary>
    /// <param name="workspace">Workspace the command to act on. This can be null.</param>
    public UnlockDoorCommand(IWorkspace workspace)
      : base(workspace)
    {
      InputGestures.Add(new SingleKeyGesture(Key.U));
    }
    #endregion

    #region Methods
    /// <summary>
    /// Evaluate if the command should be visible and/or enabled.
    /// </summary>
    /// <param name="args">WF command arguments.</param>
    public override void Evaluate(EvaluateCommandEventArgs args)
    {
      base.Evaluate(args);

      // Overwritten below in both branches, so the feature check does not decide the final result
      // of Evaluate.
      args.CanExecute = FeatureManager.FeatureAvailabilityManager.Instance.IsAvailable(UnlockDoorFeatureGuid);

      // Anything other than a door Guid, or a request already handled, leaves the command
      // disabled.
      if (!args.Handled && args.Parameter is Guid)
      {
        var doorId = (Guid)args.Parameter;

        // The static check re-reads the door, so a door missing from the entity manager yields
        // false.
        args.CanExecute = Evaluate(Workspace, doorId);

        args.Handled = true;
      }
      else
      {// Shouldn't execute AT ALL with no parameters
        args.CanExecute = false;
      }
    }

    /// <summary>
    /// This will evaluate if this command can be performed on this Door.
    /// </summary>
    /// <param name="workspace">The Workspace</param>
    /// <param name="doorId">the door guid</param>
    /// <returns>true if it can proceed, false otherwise</returns>
    public static bool Evaluate(IWorkspace workspace, Guid doorId)
    {
      // Starts false; an unknown door, or one neither running nor supporting offline open, stays
      // disabled.
      bool canExecute = false;

      IBODoor door = workspace.Proxy.EntityManager.GetEntity<IBODoor>(doorId);
      if (door != null)
      {
        //To be able to unlock online an entity that is synchronized need to have a server running but if supports offline open door we can enable the button.
        if (door.Running || door.SupportsOfflineOpenDoor)
        {
          // final check, only users with the privilege can manually unlock door
          if (DoorCanManageManualUnlock(workspace.Proxy, door))
          {
            canExecute = true;
          }

          // Runs after the manual-unlock check and can only clear the result, so the privilege and
          // lock-device checks always win.
          if (!workspace.Privileges.HasPrivilege(doorId, Privilege.ExplicitlyUnlockDoor))
          {
            canExecute = false;
          }

          // A door without a lock wired to a device cannot be unlocked even when every other check
          // passes.
          if (!Helpers.DoorHasDoorLockWithDevice(workspace.Proxy, door))
          {
            canExecute = false;
          }
        }
      }

      return canExecute;
    }

    /// <summary>
    /// Executes the command.
    /// </summary>
    /// <param name="args">Command args.</param>
    public override void Execute(ExecuteCommandEventArgs args)
    {
      base.Execute(args);
      Guid doorId;
      if (!args.Handled && args.Parameter is Guid)
      {
        doorId = (Guid)args.Parameter;
        args.Handled = Execute(Workspace, doorId);
      }
    }

    /// <summary>
    /// Actually performs the unlocking
    /// </summary>
    /// <param name="workspace">The Workspace</param>
    /// <param name="doorId">The door's Guid</param>
    /// <returns>True if successful, false otherwise</returns>
    public static bool Execute(IWorkspace workspace, Guid doorId)
    {
      bool executed = false;

      IDatastoreProxy proxy = workspace.Proxy;
      IBODoor door = proxy.EntityManager.GetEntity<IBODoor>(doorId);
      if (door != null)
      {
        // Set once the door exists, so true is returned even when the manual-unlock check skips
        // the unlock and no unlock is sent.
        executed = true;

        if (DoorCanManageManualUnlock(proxy, door))
        {
          // The force-open is wrapped in its own event transaction; the id returned here must be
          // ended with the same value.
          int transactionId = proxy.EventManager.BeginEventTransaction();
          door.ForceOpenDoor(transactionId);
          proxy.EventManager.EndEventTransaction(transactionId);

          // The incident report is requested only after the unlock has been sent, and only when
          // the system configuration demands it.
          if (proxy.EntityManager.SystemConfiguration.ForceIncidentToOverrideDoor)
          {
            var list = new List<Guid>() { doorId };
            DoorHelper.ForceUserToWriteIndicentReport(workspace, EventType.DoorOverride, list);
          }
        }
      }

      return executed;
    }

    /// <summary>
    /// Checks to see if the gestures type is supported.
    /// </summary>
    /// <param name="gestureType">The gestures type.</param>
    /// <returns><c>True</c> if the gestures type is supported, otherwise <c>false</c>.</returns>
    public override bool IsInputGestureTypeSupported(CommandGesturesType gestureType)
    {
      return base.IsInputGestureTypeSupported(gestureType) && FeatureManager.FeatureAvailabilityManager.Instance.IsAvailable(UnlockDoorFeatureGuid);
    }

    /// <summary>
    /// Checks to see if the input args are supported.
    /// </summary>
    /// <param name="args">The input args.</param>
    /// <returns><c>True</c> if the input args are supported, otherwise <c>false</c>.</returns>
    public override bool IsInputSupported(InputEventArgs args)
    {
      return base.IsInputSupported(args) && FeatureManager.FeatureAvailabilityManager.Instance.IsAvailable(UnlockDoorFeatureGuid);
    }
    #endregion

    #region Private Static Methods
    private static bool DoorCanManageManualUnlock(IDatastoreProxy proxy, IBODoor boDoor)
    {
      // Doors owned by a generic plugin skip every other check here and are treated as unlockable.
      if (IsEntityFromPlugin(boDoor))
      {
        return true;
      }

      // A federated door that is not running cannot be unlocked manually.
      if (boDoor.RunningState == RunningState.NotRunning &&
          boDoor.IsFederated)
      {
        return false;
      }

      IBOAccessControlUnit psia = proxy.EntityManager.GetEntity<IBOAccessControlUnit>(boDoor.MainUnit);

      if (psia != null &&
          psia.ExtensionType == PeripheralSupportExtensionType)
      {
        IBOAccessPoint outputAP = null;
        // Only the first child access point of output type is used; further outputs are ignored.
        foreach (Guid childId in boDoor.Children)
        {
          IBOAccessPoint ap = proxy.EntityManager.GetEntity<IBOAccessPoint>(childId);
          if (ap != null && ap.AccessPointType == AccessPointType.OutputPoint)
          {
            outputAP = ap;
            break;
          }
        }

        if (outputAP != null)
        {
          IBODevice device = proxy.EntityManager.GetEntity<IBODevice>(outputAP.Device);
          if (device != null)
          {
            IDeviceExtensionDescriptor descriptor = DeviceExtensionManager.Instance.GetDescriptor(PeripheralSupportExtensionType, psia.SpecificExtensionXml);
            if (descriptor != null)
            {
              // The output is rebuilt from the device's XML so the extension decides whether
              // manual unlock is allowed.
              IOutput output = descriptor.CreateEmptyOutput();
              output.XmlData = device.XmlData;
              return output.CanManageManualUnlock;
            }
          }
        }
      }

      // Any missing unit, output, device or descriptor falls through to allowing the unlock.
      return true;
    }

    private static bool IsEntityFromPlugin(IBOEntity boEntity)
    {
      // Throws on a null entity instead of returning false.
      Guard.NotNull(boEntity, nameof(boEntity));
      return boEntity.Synchronised && boEntity.Owners.MasterRoleType == ExternalSystemType.GenericPlugin;
    }
    #endregion
  }
}
