#if IntrusionDetection
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Xml.Linq;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.IntrusionDetection.Ddk.Controls;
using Lantedor.IntrusionDetection.Interfaces;
using Lantedor.IntrusionDetection.UnitExtensions;
using Lantedor.Platform.Common.Core;
using Lantedor.Platform.Windows.Controls.Dialogs;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Common.Interfaces.Unit;
using Lantedor.Workspace;
using System.Windows;
using Lantedor.Synergis.Common.Interfaces.Services;
using IWorkspace = Lantedor.Epsilon.Common.Interfaces.Workspace.IWorkspace;
namespace Lantedor.IntrusionDetection.Module.Dialogs
{
  /// <summary>
  /// Interaction logic for IntrusionInputDeviceDlg.xaml
  /// </summary>
  [ExcludeFromCodeCoverage]
  public partial class IntrusionInputDeviceDlg : DeviceWorkspaceWindow
  {
    #region DP
    /// <summary>
    /// CustomControlProperty dependency property
    /// </summary>
    public static readonly DependencyProperty CustomControlProperty =
    DependencyProperty.Register("CustomControl", typeof(IXMultiSettingsControl), typeof(IntrusionInputDeviceDlg), new PropertyMetadata(null));
    #endregion

    #region Properties
    /// <summary>
    /// Gets the settings Control.
    /// </summary>
    public IXMultiSettingsControl CustomControl
    {
      get
      {
        return (IXMultiSettingsControl)GetValue(CustomControlProperty);
      }
      set
      {
        SetValue(CustomControlProperty, value);
      }
    }

    /// <summary>
    /// Gets the current intrusion Unit
    /// </summary>
    public IBOIntrusionUnit Unit { get; internal set; }

    #endregion

    #region Public Methods
    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="workspace">the workspace</param>
    /// <param name="unit">the current intrusion Unit</param>
    public IntrusionInputDeviceDlg(IWorkspace workspace, IBOIntrusionUnit unit)
      : base(workspace)
    {
      Unit = unit;
      InitializeComponent();

      Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Input, new Action(() =>
      {
        txtName.Focus();
        txtName.SelectAll();
      }));
    }
    #endregion

    #region Private methods
    private bool m_disposed;

    /// <summary>
    /// Dispose
    /// </summary>
    /// <param name="disposing">Disposing</param>
    protected override void Dispose(bool disposing)
    {
      if (m_disposed)
        return;

      if (disposing)
      {
        // This is in order to dispose pdk control.
        try
        {
          Action dispose = () =>
          {
            CustomControl = null;
          };
          Dispatcher.Invoke(dispose);
        }
        catch (Exception)
        {
          // We do not really care why it failed
        }
      }
      base.Dispose(disposing);
      m_disposed = true;
    }

    private void OnModified(object sender, EventArgs e)
    {
      HasChanges = true;
    }

    /// <summary>
    /// Get Save data
    /// </summary>
    public override void SaveData()
    {
      base.SaveData();

      if (CustomControl != null)
      {
        foreach (var extensionSettings in CustomControl.Settings.Zip(GetDevices(), Tuple.Create))
        {
          extensionSettings.Item2.SetExtensionXml(extensionSettings.Item1);
        }
      }
    }

    /// <summary>
    /// Refresh the Data source used
    /// </summary>
    protected override void RefreshData()
    {
      if (CustomControl != null)
      {
        CustomControl.Modified -= OnModified;
      }
      base.RefreshData();

      var service = Workspace.Services.Get<IUnitExtensionService>();
      var intrusionUnitExtension = (service?.GetExtension(Unit.ExtensionId) as IIntrusionUnitExtension);
      CustomControl = intrusionUnitExtension?.GetInputControl(Unit.Manufacturer, Unit.Model);

      if (CustomControl != null)
      {
        // legacy pdk
        if (intrusionUnitExtension != null && intrusionUnitExtension.IsLegacyExtension)
        {
          LegacyRefresh();
        }
        else
        {
          CustomControl.Settings = GetDevices().Select(d => d.GetExtensionXml()).ToList();
        }

        CustomControl.Modified += OnModified;
      }
    }

    private IBODevice[] GetDevices()
    {
      if (Device != null)
      {
        return new[] { Device };
      }
      return Devices;
    }


    private void LegacyRefresh()
    {
      InputControl legacyControl = (CustomControl as DdkInputCtlAdapter)?.DdkControl;
      if (legacyControl != null)
      {
        legacyControl.RefreshData();
        var intrusionAreas = Unit.IntrusionAreas
          .Select(intrusionAreaGuid =>
          {
            var intrusionArea = Workspace.Proxy.EntityManager.GetEntity<IBOIntrusionArea>(intrusionAreaGuid);
            if (intrusionArea != null)
            {
              var img = EntityImage.GetSmallImage(Workspace.Proxy, intrusionArea.EntityGuid, true);
              return new Ddk.Controls.IntrusionArea(intrusionArea.EntityGuid,
                                 intrusionArea.PhysicalName,
                                 intrusionArea.Name,
                                 intrusionArea.Description,
                                 img);
            }
            return null;
          })
          .Where(a => a != null);

        legacyControl.IntrusionAreas = new List<Ddk.Controls.IntrusionArea>(intrusionAreas).AsReadOnly();

        legacyControl.UnitSettings = XElement.Parse(Unit.SpecificExtensionXml);
        legacyControl.SetSettings(GetDevices().Select(device => device.GetExtensionXml()));
      }
    }


    #endregion

  }
}
#endif
