/*
 * Holds one camera choice as a Guid dependency property, plus an optional PTZ command for that
 * camera, and pairs it with the CameraConnectionCtl that displays it. The control puts itself into
 * Control when this object becomes its DataContext. UpdateExtraTag and Dispose then act through
 * that control.
 */
using Lantedor.Synergis.Common.XmlBusinessObjects;
using System;
using System.Text;
using System.Windows;
using Lantedor.Synergis.Common.XmlBusinessObjects.VideoSurveillance;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Epsilon.Common.Infrastructure;
using Lantedor.Sentinel.Resources;

namespace Lantedor.Epsilon.ModuleAccessControl.Configurations
{
	public class CameraConnection : DependencyObject, IDisposable
	{
		#region Dependency Properties		

		public static readonly DependencyProperty SelectionProperty =
			DependencyProperty.Register("Selection", typeof(Guid), typeof(CameraConnection),
			new PropertyMetadata(OnSelectionPropertyChanged));

		#endregion

		#region Constructors

		public CameraConnection(CameraPTZCommand cameraPtzCommand, IWorkspace workspace)
		{
			CameraPtzCommand = cameraPtzCommand;
			// CameraPtzCommand is set first, so the Selection change callback finds it non-null
			// and keeps the given command.
			Selection = cameraPtzCommand.Camera;

			Workspace = workspace;
		}

		public CameraConnection(IWorkspace workspace)
		{
			// With Guid.Empty the change callback creates no command, so CameraPtzCommand stays
			// null until a camera is chosen.
			Selection = Guid.Empty;
			Workspace = workspace;
		}

		#endregion

		#region Properties

		public CameraPTZCommand CameraPtzCommand { get; set; }

		public CameraConnectionCtl Control { get; set; }

		public Guid Selection
		{
			get { return (Guid)GetValue(SelectionProperty); }
			set { SetValue(SelectionProperty, value); }
		}

		public IWorkspace Workspace { get; set; }

		#endregion

		#region Event Handlers

		private static void OnSelectionPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var cameraCtl = d as CameraConnection;
			if (cameraCtl != null)
			{
				cameraCtl.OnSelectionChanged(e);
			}
		}

		private void OnSelectionChanged(DependencyPropertyChangedEventArgs e)
		{
			// A new value that is not a Guid is treated as empty.
			var newValue = e.NewValue is Guid ? (Guid)e.NewValue : Guid.Empty;

			// Only the first non-empty selection creates a command. For example, Empty→X creates
			// (X, -1), and a later X→Y keeps (X, -1).
			if (CameraPtzCommand == null && newValue != Guid.Empty)
			{
				CameraPtzCommand = new CameraPTZCommand(newValue, -1);
			}
		}

		#endregion

		public void UpdateExtraTag()
		{
			// Needs Control and CameraPtzCommand to be set. A preset of -1 clears the tag; a
			// preset of 3 appends the localized label and 3 in parentheses.
			Control.m_ceBrowser.ExtraTextTag = CameraPtzCommand.Preset == -1 ? string.Empty : "  (" + TLanguage.GetString(710) + " " + CameraPtzCommand.Preset + ")";
		}

		public void Dispose()
		{
			Dispose(true);
		}

		/// <summary>
		/// Control is set to null after disposal, so later calls do nothing.
		/// </summary>
		public void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (Control != null)
				{
					Control.Dispose(true);
					Control = null;
				}
			}
		}
	}
}
