/*
 * Declares the workspace commands for a PTZ camera: pan, tilt and zoom stops, zoom, focus, iris,
 * presets, patterns, auxiliaries, flip, home and lock. Each is a sealed class that only supplies
 * metadata to its base: the PTZ command group, an icon, a localized name, a command identifier and
 * the SelectedEntities scope. Commands that take a number derive from PtzScratchPadCommand and
 * declare an Int32 argument type, while the rest derive from WorkspaceCommand directly. The stop,
 * zoom, focus and iris commands also report IsLocalOnly as false and opt into keyboard shortcuts.
 * None of the classes declares fields, and each constructor only hands the workspace to its base,
 * apart from the go-to-preset command.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Lantedor.Epsilon.Common.Interfaces.Commands;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Epsilon.ModuleVideo.Resources;
using Lantedor.Epsilon.ModuleVideo.Windows.Palettes.Ptz;
using Lantedor.Epsilon.Workspace;
using Lantedor.Sdk.Entities.Base;
using Lantedor.Sdk.Entities.Fluent;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Common.Config.Enumerations;
using Lantedor.VideoSurveillance.Common.Core.Interfaces.Ptz;
using Lantedor.VideoSurveillance.Entities.Cameras;
using Lantedor.Workspace.Commands;

namespace Lantedor.Epsilon.ModuleVideo.Commands.Ptz
{
	/// <summary>
	/// Scratch-pad command identified by WorkspaceCommands.PtzSetAux. Every attributed class in
	/// this file carries this same FeatureAvailability GUID string, so they all point at one
	/// feature and change together if it is edited.
	/// </summary>
	[FeatureAvailability(new[] { "5fda8299-48d2-413b-98da-f93c07964ddb" })]
	internal sealed class PtzSetAuxCommand : PtzScratchPadCommand
	{
		public override Type ArgumentType
		{
			// Int32 tells the base and its callers that this command is invoked with an integer
			// argument; changing the type changes what value every caller must supply.
			get { return typeof(Int32); }
		}

		public override ICommandInfoGroup Group
		{
			get { return WorkspaceCommandGroups.Ptz; }
		}

		public override System.Windows.Media.ImageSource Icon
		{
			// The image is requested from ImageProvider on every read of Icon, because the getter
			// keeps no cached copy.
			get { return ImageProvider.GetImageSource(Sentinel.Common.Enumerations.Images.SmallImage.PtzAux); }
		}

		public override Guid Id
		{
			get { return WorkspaceCommands.PtzSetAux; }
		}

		public override String Name
		{
			// The name is looked up by token on each read rather than stored at construction, so
			// it reflects whatever language table TLanguage holds at that moment.
			get { return TLanguage.GetString(Tokens.TID3332); }
		}

		public override CommandScope Scope
		{
			// SelectedEntities is the scope of every command in this file, so all of them apply to
			// the same current selection.
			get { return CommandScope.SelectedEntities; }
		}

		// Only forwards the workspace to PtzScratchPadCommand; unlike the go-to-preset command, it
		// registers no key gesture here.
		public PtzSetAuxCommand(IWorkspace workspace) : base(workspace)
		{
		}
	}

	/// <summary>
	/// Scratch-pad command with an Int32 argument that reuses the PtzStop icon, which the pan, tilt
	/// and zoom stop commands also use, so only its name and identifier set it apart visually in
	/// lists.
	/// </summary>
	[FeatureAvailability(new[] { "5fda8299-48d2-413b-98da-f93c07964ddb" })]
	internal sealed class PtzStopRecordingPatternCommand : PtzScratchPadCommand
	{
		public override Type ArgumentType
		{
			get { return typeof(Int32); }
		}

		public override ICommandInfoGroup Group
		{
			get { return WorkspaceCommandGroups.Ptz; }
		}

		public override System.Windows.Media.ImageSource Icon
		{
			get { return ImageProvider.GetImageSource(Sentinel.Common.Enumerations.Images.SmallImage.PtzStop); }
		}

		public override Guid Id
		{
			get { return WorkspaceCommands.PtzStopRecordingPattern; }
		}

		public override String Name
		{
			get { return TLanguage.GetString(Tokens.TID6910); }
		}

		public override CommandScope Scope
		{
			get { return CommandScope.SelectedEntities; }
		}

		public PtzStopRecordingPatternCommand(IWorkspace workspace) : base(workspace)
		{
		}
	}

	/// <summary>
	/// Derives from WorkspaceCommand directly and declares no ArgumentType, so it is invoked
	/// without the integer that the scratch-pad commands take.
	/// </summary>
	[FeatureAvailability(new[] { "5fda8299-48d2-413b-98da-f93c07964ddb" })]
	public sealed class PtzPanStopCommand : WorkspaceCommand
	{
		public override ICommandInfoGroup Group
		{
			get { return WorkspaceCommandGroups.Ptz; }
		}

		public override System.Windows.Media.ImageSource Icon
		{
			get { return ImageProvider.GetImageSource(Sentinel.Common.Enumerations.Images.SmallImage.PtzStop); }
		}

		public override Guid Id
		{
			get { return WorkspaceCommands.PtzPanStop; }
		}

		// False here, as on every command that overrides IsInputGestureTypeSupported in this file.
		// The other commands that leave this unset take the base class value.
		public override Boolean IsLocalOnly
		{
			get { return false; }
		}

		public override String Name
		{
			get { return TLanguage.GetString(Tokens.TID5300); }
		}

		public override CommandScope Scope
		{
			get { return CommandScope.SelectedEntities; }
		}

		public PtzPanStopCommand(IWorkspace workspace) : base(workspace)
		{
		}

		// HasFlag returns true when every bit of KeyboardShortcut is set in gesture. A combined
		// gesture value that includes the shortcut flag therefore also passes, and any value
		// without it is refused.
		public override Boolean IsInputGestureTypeSupported(CommandGesturesType gesture)
		{
			return gesture.HasFlag(CommandGesturesType.KeyboardShortcut);
		}
	}

	/// <summary>
	/// Scratch-pad command shown with the Begin icon. It declares the same members as the other
	/// scratch-pad commands, only in a different order, which has no effect on behaviour.
	/// </summary>
	[FeatureAvailability(new[] { "5fda8299-48d2-413b-98da-f93c07964ddb" })]
	internal sealed class PtzRunPatternCommand : PtzScratchPadCommand
	{
		public override ICommandInfoGroup Group
		{
			get { return WorkspaceCommandGroups.Ptz; }
		}

		public override System.Windows.Media.ImageSource Icon
		{
			get { return ImageProvider.GetImageSource(Sentinel.Common.Enumerations.Images.SmallImage.Begin); }
		}

		public override Guid Id
		{
			get { return WorkspaceCommands.PtzRunPattern; }
		}

		public override String Name
		{
			get { return TLanguage.GetString(Tokens.TID3330); }
		}

		// Same Int32 argument type as the other scratch-pad commands here.
		public override Type ArgumentType
		{
			get { return typeof(Int32); }
		}

		public override CommandScope Scope
		{
			get { return CommandScope.SelectedEntities; }
		}

		public PtzRunPatternCommand(IWorkspace workspace) : base(workspace)
		{
		}
	}

	/// <summary>
	/// Scratch-pad command identified by WorkspaceCommands.PtzSetPreset, taking an Int32 argument.
	/// It does not override IsLocalOnly, unlike the go-to-preset command.
	/// </summary>
	[FeatureAvailability(new[] { "5fda8299-48d2-413b-98da-f93c07964ddb" })]
	internal sealed class PtzSetPresetCommand : PtzScratchPadCommand
	{
		public override Type ArgumentType
		{
			get { return typeof(Int32); }
		}

		public override ICommandInfoGroup Group
		{
			get { return WorkspaceCommandGroups.Ptz; }
		}

		public override System.Windows.Media.ImageSource Icon
		{
			// Uses the PtzSetPreset image, distinct from the PtzGoto image of the go-to-preset
			// command.
			get { return ImageProvider.GetImageSource(Sentinel.Common.Enumerations.Images.SmallImage.PtzSetPreset); }
		}

		public override Guid Id
		{
			get { return WorkspaceCommands.PtzSetPreset; }
		}

		public override String Name
		{
			get { return TLanguage.GetString(Tokens.TID3329); }
		}

		public override CommandScope Scope
		{
			get { return CommandScope.SelectedEntities; }
		}

		public PtzSetPresetCommand(IWorkspace workspace) : base(workspace)
		{
		}
	}

	/// <summary>
	/// Scratch-pad command with an Int32 argument, shown with the PatternOn icon. Its counterpart
	/// that stops recording uses the shared PtzStop icon instead.
	/// </summary>
	internal sealed class PtzStartRecordingPatternCommand : PtzScratchPadCommand
	{
		public override Type ArgumentType
		{
			get { return typeof(Int32); }
		}

		public override ICommandInfoGroup Group
		{
			get { return WorkspaceCommandGroups.Ptz; }
		}

		public override System.Windows.Media.ImageSource Icon
		{
			get { return ImageProvider.GetImageSource(Sentinel.Common.Enumerations.Images.SmallImage.PatternOn); }
		}

		public override Guid Id
		{
			get { return WorkspaceCommands.PtzStartRecordingPattern; }
		}

		public override String Name
		{
			get { return TLanguage.GetString(Tokens.TID3331); }
		}

		public override CommandScope Scope
		{
			get { return CommandScope.SelectedEntities; }
		}

		public PtzStartRecordingPatternCommand(IWorkspace workspace) : base(workspace)
		{
		}
	}

	/// <summary>
	/// Stop command for zoom with the same shape as the pan and tilt stop commands: PtzStop icon,
	/// IsLocalOnly false and keyboard shortcut support.
	/// </summary>
	[FeatureAvailability(new[] { "5fda8299-48d2-413b-98da-f93c07964ddb" })]
	public sealed class PtzStopZoomCommand : WorkspaceCommand
	{
		public override ICommandInfoGroup Group
		{
			get { return WorkspaceCommandGroups.Ptz; }
		}

		public override System.Windows.Media.ImageSource Icon
		{
			get { return ImageProvider.GetImageSource(Sentinel.Common.Enumerations.Images.SmallImage.PtzStop); }
		}

		public override Guid Id
		{
			get { return WorkspaceCommands.PtzStopZoom; }
		}

		public override Boolean IsLocalOnly
		{
			get { return false; }
		}

		public override String Name
		{
			get { return TLanguage.GetString(Tokens.TID5303); }
		}

		public override CommandScope Scope
		{
			get { return CommandScope.SelectedEntities; }
		}

		public PtzStopZoomCommand(IWorkspace workspace) : base(workspace)
		{
		}

		// Accepts a gesture type only when the KeyboardShortcut flag is present, as in the other
		// stop commands.
		public override Boolean IsInputGestureTypeSupported(CommandGesturesType gesture)
		{
			return gesture.HasFlag(CommandGesturesType.KeyboardShortcut);
		}
	}

	/// <summary>
	/// Stop command for tilt, built the same way as the pan and zoom stop commands and differing
	/// only in identifier and name token.
	/// </summary>
	[FeatureAvailability(new[] { "5fda8299-48d2-413b-98da-f93c07964ddb" })]
	public sealed class PtzTiltStopCommand : WorkspaceCommand
	{
		public override ICommandInfoGroup Group
		{
			get { return WorkspaceCommandGroups.Ptz; }
		}

		public override System.Windows.Media.ImageSource Icon
		{
			get { return ImageProvider.GetImageSource(Sentinel.Common.Enumerations.Images.SmallImage.PtzStop); }
		}

		public override Guid Id
		{
			get { return WorkspaceCommands.PtzTiltStop; }
		}

		public override Boolean IsLocalOnly
		{
			get { return false; }
		}

		public override String Name
		{
			get { return TLanguage.GetString(Tokens.TID5304); }
		}

		public override CommandScope Scope
		{
			get { return CommandScope.SelectedEntities; }
		}

		public PtzTiltStopCommand(IWorkspace workspace) : base(workspace)
		{
		}

		public override Boolean IsInputGestureTypeSupported(CommandGesturesType gesture)
		{
			return gesture.HasFlag(CommandGesturesType.KeyboardShortcut);
		}
	}

	/// <summary>
	/// Zoom in command. Its Priority of 1 places it first in the ordered sequence that runs from
	/// zoom (1, 2) through focus (3, 4) to iris (5, 6).
	/// </summary>
	[FeatureAvailability(new[] { "5fda8299-48d2-413b-98da-f93c07964ddb" })]
	public sealed class PtzZoomInCommand : WorkspaceCommand
	{
		public override ICommandInfoGroup Group
		{
			get { return WorkspaceCommandGroups.Ptz; }
		}

		public override System.Windows.Media.ImageSource Icon
		{
			get { return ImageProvider.GetImageSource(Sentinel.Common.Enumerations.Images.SmallImage.PtzZoomIn); }
		}

		// Supplies a vector shape alongside the bitmap Icon. Zoom in uses Forward1 and zoom out
		// uses Backward1, so the pair reads as opposite directions.
		public override System.Windows.Media.Geometry ShapeGeometry => Lantedor.Platform.Resources.ShapeProvider.GetGeometry(Sentinel.Common.Enumerations.Images.Shape.Forward1);

		public override Guid Id
		{
			get { return WorkspaceCommands.PtzZoomIn; }
		}

		public override Boolean IsLocalOnly
		{
			get { return false; }
		}

		public override String Name
		{
			get { return TLanguage.GetString(Tokens.TID3316); }
		}

		public override Int32 Priority
		{
			get { return 1; } // We want the Zoom In/Out to be the top two palette. Very specific part of the PtzPalette, by design.
		}

		public override CommandScope Scope
		{
			get { return CommandScope.SelectedEntities; }
		}

		public PtzZoomInCommand(IWorkspace workspace) : base(workspace)
		{
		}

		public override Boolean IsInputGestureTypeSupported(CommandGesturesType gesture)
		{
			return gesture.HasFlag(CommandGesturesType.KeyboardShortcut);
		}
	}

	/// <summary>
	/// Zoom out command, paired with zoom in. Its Priority of 2 keeps it directly after zoom in.
	/// </summary>
	[FeatureAvailability(new[] { "5fda8299-48d2-413b-98da-f93c07964ddb" })]
	public sealed class PtzZoomOutCommand : WorkspaceCommand
	{
		public override ICommandInfoGroup Group
		{
			get { return WorkspaceCommandGroups.Ptz; }
		}

		public override System.Windows.Media.ImageSource Icon
		{
			get { return ImageProvider.GetImageSource(Sentinel.Common.Enumerations.Images.SmallImage.PtzZoomOut); }
		}

		// Backward1 mirrors the Forward1 shape of the zoom in command.
		public override System.Windows.Media.Geometry ShapeGeometry => Lantedor.Platform.Resources.ShapeProvider.GetGeometry(Sentinel.Common.Enumerations.Images.Shape.Backward1);

		public override Guid Id
		{
			get { return WorkspaceCommands.PtzZoomOut; }
		}

		public override Boolean IsLocalOnly
		{
			get { return false; }
		}

		public override String Name
		{
			get { return TLanguage.GetString(Tokens.TID3317); }
		}

		public override Int32 Priority
		{
			get { return 2; } // We want the Zoom In/Out to be the top two palette. Very specific part of the PtzPalette, by design.
		}

		public override CommandScope Scope
		{
			get { return CommandScope.SelectedEntities; }
		}

		public PtzZoomOutCommand(IWorkspace workspace) : base(workspace)
		{
		}

		public override Boolean IsInputGestureTypeSupported(CommandGesturesType gesture)
		{
			return gesture.HasFlag(CommandGesturesType.KeyboardShortcut);
		}
	}

	/// <summary>
	/// Derives from WorkspaceCommand without overriding IsLocalOnly or IsInputGestureTypeSupported,
	/// so both values come from the base class.
	/// </summary>
	[FeatureAvailability(new[] { "5fda8299-48d2-413b-98da-f93c07964ddb" })]
	public sealed class PtzFlipCommand : WorkspaceCommand
	{
		public override ICommandInfoGroup Group
		{
			get { return WorkspaceCommandGroups.Ptz; }
		}

		public override System.Windows.Media.ImageSource Icon
		{
			get { return ImageProvider.GetImageSource(Sentinel.Common.Enumerations.Images.SmallImage.PtzFlip); }
		}

		public override Guid Id
		{
			get { return WorkspaceCommands.PtzFlip; }
		}

		public override String Name
		{
			get { return TLanguage.GetString(Tokens.TID3325); }
		}

		public override CommandScope Scope
		{
			get { return CommandScope.SelectedEntities; }
		}

		public PtzFlipCommand(IWorkspace workspace) : base(workspace)
		{
		}
	}

	/// <summary>
	/// Scratch-pad command with an Int32 argument. It is the only scratch-pad command in this file
	/// that reports IsLocalOnly as false, and the only class whose constructor adds a key gesture.
	/// </summary>
	[FeatureAvailability(new[] { "5fda8299-48d2-413b-98da-f93c07964ddb" })]
	internal sealed class PtzGoToPresetCommand : PtzScratchPadCommand
	{
		public override Type ArgumentType
		{
			get { return typeof(Int32); }
		}

		public override ICommandInfoGroup Group
		{
			get { return WorkspaceCommandGroups.Ptz; }
		}

		public override System.Windows.Media.ImageSource Icon
		{
			get { return ImageProvider.GetImageSource(Sentinel.Common.Enumerations.Images.SmallImage.PtzGoto); }
		}

		public override Guid Id
		{
			get { return WorkspaceCommands.PtzGoToPreset; }
		}

		public override Boolean IsLocalOnly
		{
			get { return false; }
		}

		public override String Name
		{
			get { return TLanguage.GetString(Tokens.TID3328); }
		}

		public override CommandScope Scope
		{
			get { return CommandScope.SelectedEntities; }
		}

		// Besides forwarding the workspace, the constructor attaches a default keyboard binding.
		public PtzGoToPresetCommand(IWorkspace workspace) : base(workspace)
		{
			// Registers Shift+Insert as a key binding at construction by adding it to
			// InputGestures directly. This class does not override IsInputGestureTypeSupported.
			InputGestures.Add(new System.Windows.Input.KeyGesture(System.Windows.Input.Key.Insert, System.Windows.Input.ModifierKeys.Shift));
		}
	}

	/// <summary>
	/// Home command, declared with only the common metadata: group, icon, identifier, name and
	/// scope.
	/// </summary>
	[FeatureAvailability(new[] { "5fda8299-48d2-413b-98da-f93c07964ddb" })]
	public sealed class PtzHomeCommand : WorkspaceCommand
	{
		public override ICommandInfoGroup Group
		{
			get { return WorkspaceCommandGroups.Ptz; }
		}

		public override System.Windows.Media.ImageSource Icon
		{
			get { return ImageProvider.GetImageSource(Sentinel.Common.Enumerations.Images.SmallImage.PtzHome); }
		}

		public override Guid Id
		{
			get { return WorkspaceCommands.PtzHome; }
		}

		public override String Name
		{
			get { return TLanguage.GetString(Tokens.TID3324); }
		}

		public override CommandScope Scope
		{
			get { return CommandScope.SelectedEntities; }
		}

		public PtzHomeCommand(IWorkspace workspace) : base(workspace)
		{
		}
	}

	/// <summary>
	/// The iris and focus commands take their bitmap icons from VideoSurveillance.Resources rather
	/// than the Sentinel image enumeration used elsewhere. Their shapes still come from the
	/// Sentinel Shape enumeration.
	/// </summary>
	[FeatureAvailability(new[] { "5fda8299-48d2-413b-98da-f93c07964ddb" })]
	public sealed class PtzIrisCloseCommand : WorkspaceCommand
	{
		public override ICommandInfoGroup Group
		{
			get { return WorkspaceCommandGroups.Ptz; }
		}

		public override System.Windows.Media.ImageSource Icon
		{
			get { return ImageProvider.GetImageSource(VideoSurveillance.Resources.Images.SmallImage.PtzIrisClose); }
		}

		public override System.Windows.Media.Geometry ShapeGeometry => Lantedor.Platform.Resources.ShapeProvider.GetGeometry(Sentinel.Common.Enumerations.Images.Shape.IrisClose);

		public override Guid Id
		{
			get { return WorkspaceCommands.PtzIrisClose; }
		}

		public override Boolean IsLocalOnly
		{
			get { return false; }
		}

		public override String Name
		{
			get { return TLanguage.GetString(Tokens.TID3323); }
		}

		// Six places iris close last in the ordered sequence: zoom in 1, zoom out 2, focus near 3,
		// focus far 4, iris open 5, iris close 6. A new ordered command needs a value that keeps
		// this sequence intact.
		public override Int32 Priority
		{
			get { return 6; }
		}

		public override CommandScope Scope
		{
			get { return CommandScope.SelectedEntities; }
		}

		public PtzIrisCloseCommand(IWorkspace workspace) : base(workspace)
		{
		}

		public override Boolean IsInputGestureTypeSupported(CommandGesturesType gesture)
		{
			return gesture.HasFlag(CommandGesturesType.KeyboardShortcut);
		}
	}

	/// <summary>
	/// Iris open command, paired with iris close. It uses the IrisOpen shape and takes Priority 5.
	/// </summary>
	[FeatureAvailability(new[] { "5fda8299-48d2-413b-98da-f93c07964ddb" })]
	public sealed class PtzIrisOpenCommand : WorkspaceCommand
	{
		public override ICommandInfoGroup Group
		{
			get { return WorkspaceCommandGroups.Ptz; }
		}

		public override System.Windows.Media.ImageSource Icon
		{
			get { return ImageProvider.GetImageSource(VideoSurveillance.Resources.Images.SmallImage.PtzIrisOpen); }
		}

		public override System.Windows.Media.Geometry ShapeGeometry => Lantedor.Platform.Resources.ShapeProvider.GetGeometry(Sentinel.Common.Enumerations.Images.Shape.IrisOpen);

		public override Guid Id
		{
			get { return WorkspaceCommands.PtzIrisOpen; }
		}

		public override Boolean IsLocalOnly
		{
			get { return false; }
		}

		public override String Name
		{
			get { return TLanguage.GetString(Tokens.TID3322); }
		}

		public override Int32 Priority
		{
			get { return 5; }
		}

		public override CommandScope Scope
		{
			get { return CommandScope.SelectedEntities; }
		}

		public PtzIrisOpenCommand(IWorkspace workspace) : base(workspace)
		{
		}

		public override Boolean IsInputGestureTypeSupported(CommandGesturesType gesture)
		{
			return gesture.HasFlag(CommandGesturesType.KeyboardShortcut);
		}
	}

	/// <summary>
	/// Focus far command. Its Priority of 4 sits after focus near (3) and before iris open (5).
	/// </summary>
	[FeatureAvailability(new[] { "5fda8299-48d2-413b-98da-f93c07964ddb" })]
	public sealed class PtzFocusFarCommand : WorkspaceCommand
	{
		public override ICommandInfoGroup Group
		{
			get { return WorkspaceCommandGroups.Ptz; }
		}

		public override System.Windows.Media.ImageSource Icon
		{
			get { return ImageProvider.GetImageSource(VideoSurveillance.Resources.Images.SmallImage.PtzFocusFar); }
		}

		public override System.Windows.Media.Geometry ShapeGeometry => Lantedor.Platform.Resources.ShapeProvider.GetGeometry(Sentinel.Common.Enumerations.Images.Shape.FocusFar);

		public override Guid Id
		{
			get { return WorkspaceCommands.PtzFocusFar; }
		}

		public override Boolean IsLocalOnly
		{
			get { return false; }
		}

		public override String Name
		{
			get { return TLanguage.GetString(Tokens.TID3321); }
		}

		public override Int32 Priority
		{
			get { return 4; }
		}

		public override CommandScope Scope
		{
			get { return CommandScope.SelectedEntities; }
		}

		public PtzFocusFarCommand(IWorkspace workspace) : base(workspace)
		{
		}

		public override Boolean IsInputGestureTypeSupported(CommandGesturesType gesture)
		{
			return gesture.HasFlag(CommandGesturesType.KeyboardShortcut);
		}
	}

	/// <summary>
	/// Focus near command. Its Priority of 3 places it right after the two zoom commands.
	/// </summary>
	[FeatureAvailability(new[] { "5fda8299-48d2-413b-98da-f93c07964ddb" })]
	public sealed class PtzFocusNearCommand : WorkspaceCommand
	{
		public override ICommandInfoGroup Group
		{
			get { return WorkspaceCommandGroups.Ptz; }
		}

		public override System.Windows.Media.ImageSource Icon
		{
			get { return ImageProvider.GetImageSource(VideoSurveillance.Resources.Images.SmallImage.PtzFocusNear); }
		}

		public override System.Windows.Media.Geometry ShapeGeometry => Lantedor.Platform.Resources.ShapeProvider.GetGeometry(Sentinel.Common.Enumerations.Images.Shape.FocusNear);

		public override Guid Id
		{
			get { return WorkspaceCommands.PtzFocusNear; }
		}

		public override Boolean IsLocalOnly
		{
			get { return false; }
		}

		public override String Name
		{
			get { return TLanguage.GetString(Tokens.TID3320); }
		}

		public override Int32 Priority
		{
			get { return 3; }
		}

		public override CommandScope Scope
		{
			get { return CommandScope.SelectedEntities; }
		}

		public PtzFocusNearCommand(IWorkspace workspace) : base(workspace)
		{
		}

		public override Boolean IsInputGestureTypeSupported(CommandGesturesType gesture)
		{
			return gesture.HasFlag(CommandGesturesType.KeyboardShortcut);
		}
	}

	/// <summary>
	/// Lock command shown with the Lock icon. It overrides neither IsLocalOnly nor gesture support,
	/// so those come from WorkspaceCommand.
	/// </summary>
	public sealed class PtzLockCommand : WorkspaceCommand
	{
		public override ICommandInfoGroup Group
		{
			get { return WorkspaceCommandGroups.Ptz; }
		}

		public override System.Windows.Media.ImageSource Icon
		{
			get { return ImageProvider.GetImageSource(Sentinel.Common.Enumerations.Images.SmallImage.Lock); }
		}

		public override Guid Id
		{
			get { return WorkspaceCommands.PtzLock; }
		}

		public override String Name
		{
			get { return TLanguage.GetString(Tokens.TID3326); }
		}

		public override CommandScope Scope
		{
			get { return CommandScope.SelectedEntities; }
		}

		public PtzLockCommand(IWorkspace workspace) : base(workspace)
		{
		}
	}

}
