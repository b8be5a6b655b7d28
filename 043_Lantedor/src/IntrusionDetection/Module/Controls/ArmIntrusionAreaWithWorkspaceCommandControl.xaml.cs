using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Lantedor.Epsilon.Common.Interfaces.Commands;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Epsilon.ModuleIntrusionDetection;
using Lantedor.IntrusionDetection.Common;
using Lantedor.Platform.Windows.Controls;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;

namespace Lantedor.IntrusionDetection.Module.Controls
{
    /// <summary>
    /// This controls displays the available
    /// Arming options for the provided intrusion area.
    /// </summary>
    public partial class ArmIntrusionAreaWithWorkspaceCommandControl : UserControl, IDisposable
    {
        #region Fields

        private bool m_isDisposed;
        private IWorkspace m_workspace;

        #endregion

        #region Properties

        /// <summary>
        /// Gets whether this object has been disposed.
        /// </summary>
        public virtual bool IsDisposed { get => m_isDisposed; }

        #endregion

        #region Destructors

        /// <summary>
        /// Destructor.
        /// </summary>
        ~ArmIntrusionAreaWithWorkspaceCommandControl()
        {
            Dispose(false);
        }
        #endregion

        #region IDisposable

        /// <summary>
        /// Disposes of the object. Cleans up events and releases memory.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Cleans up the underlying resources. If disposing,of this object.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            // Makes repeated Dispose calls, or the finalizer after Dispose, do nothing.
            if (m_isDisposed) return;

            if (disposing)
            {
                // The button is released only on an explicit Dispose, never from the finalizer.
                m_btnArmCommand.Dispose();
            }

            // Now that disposal has occurred, we re-update the isDisposed flag.
            m_isDisposed = true;
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Constructor.
        /// </summary>
        public ArmIntrusionAreaWithWorkspaceCommandControl()
        {
            InitializeComponent();
        }

        #endregion

        #region Events

        /// <summary>
        /// The event raised when the ARM button is clicked.
        /// </summary>
        public event EventHandler ArmExecuted;

        #endregion

        #region Public Methods

        /// <summary>
        /// Initializes this control.
        /// </summary>
        /// <param name="boIntrusionArea">The <see cref="IBOIntrusionArea"/> to get the valid armings from.</param>
        /// <remarks>Here the arming area are fitlered by intrusion area.</remarks>
        public void Initialize(IWorkspace workspace, IBOIntrusionArea boIntrusionArea)
        {
            // The button is wired only when the workspace changes, so calling Initialize again
            // with the same workspace just switches the area and does not attach a second click
            // handler.
            if (m_workspace != workspace)
            {
                m_workspace = workspace;
                m_btnArmCommand.Initialize(m_workspace, WorkspaceCommands.IntrusionAreaArm);
                // Passing true makes this handler run even after the button has marked the
                // mouse-up as handled, as a clicked button normally does; without it the handler
                // may never fire.
                m_btnArmCommand.AddHandler(MouseLeftButtonUpEvent, new RoutedEventHandler(OnArmClicked), true);
            }
            ChangeArea(boIntrusionArea);
        }

        /// <summary>
        /// Change the area
        /// <param name="boIntrusionArea">The <see cref="IBOIntrusionArea"/> to get the valid armings from.</param>
        /// </summary>
        public void ChangeArea(IBOIntrusionArea boIntrusionArea)
        {
            // Needs Initialize to have set the workspace first, and the area must not be null.
            IList<ArmingData> filteredArmings = IntrusionValidation.FilterInvalidArmings(m_workspace, boIntrusionArea.EntityGuid,
                ArmingData.OrderedArmings.ToList());

            // Set valid armings
            m_armAreaControl.SetValidArmingDatas(filteredArmings, true);
        }

        #endregion

        #region Event Handlers

        /// <summary>
        /// Method triggered when the ARM button is clicked.
        /// </summary>
        private void OnArmClicked(object sender, RoutedEventArgs routedEventArgs)
        {
            // A mouse-up alone does not mean the command ran, so the host is told only while the
            // button is enabled.
            if (m_btnArmCommand.IsEnabled)
            {
                ArmExecuted?.Raise(this);
            }
        }
        #endregion
    }
}
