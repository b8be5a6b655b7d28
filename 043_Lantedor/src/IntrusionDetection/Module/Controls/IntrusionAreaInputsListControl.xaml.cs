/*
 * Builds a list control from input Guids by wrapping each one in an EntityItem resolved through
 * the workspace proxy, and exposes the wrappers as the bindable Inputs collection.
 */
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Platform.Windows.Controls;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;

namespace Lantedor.IntrusionDetection.Module.Controls {
	public partial class IntrusionAreaInputsListControl {
		public static readonly DependencyProperty InputsProperty =
			DependencyProperty.Register("Inputs", typeof(ObservableCollection<EntityItem>), typeof(IntrusionAreaInputsListControl), new PropertyMetadata(null));

		public ObservableCollection<EntityItem> Inputs {
			get { return (ObservableCollection<EntityItem>)GetValue(InputsProperty); }
			set { SetValue(InputsProperty, value); }
		}

		private IWorkspace m_workspace;

		public IntrusionAreaInputsListControl(IWorkspace workspace, IList<Guid> inputs) {
			InitializeComponent();

			// A fresh collection is created before filling, so the order of the inputs argument is
			// kept and duplicate Guids appear twice.
			Inputs = new ObservableCollection<EntityItem>();
			m_workspace = workspace;

			foreach (var guid in inputs) {
				Inputs.Add(new EntityItem(m_workspace.Proxy, guid));
			}
			// The list box is given the same workspace only after all items exist.
			m_inputsListBox.Initialize(m_workspace);
		}
	}
}
