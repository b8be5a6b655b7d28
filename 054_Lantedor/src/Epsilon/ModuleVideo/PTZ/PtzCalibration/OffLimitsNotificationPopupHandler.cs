/*
 * Shows a popup beside an image in place of that image's tooltip, filled from the image's
 * PropertyMatch data context. One OffLimitsCoordinatePopup is created in the constructor and
 * reused. OpenWarningToolTip reconfigures and opens it, and CloseWarningToolTip hides it. After
 * Dispose the popup reference is null, so both methods do nothing.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Lantedor.Sentinel.Resources;
using Lantedor.Windows.Controls;

namespace Lantedor.Epsilon.ModuleVideo.PTZ.PtzCalibration
{
  internal class OffLimitsNotificationPopupHandler : IDisposable
  {
    /// <summary>
    /// Null only after Dispose; every member checks for null before touching it.
    /// </summary>
    private OffLimitsCoordinatePopup WarningBalloon { get; set; }

    internal OffLimitsNotificationPopupHandler(UIElement parentElement)
    {
      WarningBalloon = new OffLimitsCoordinatePopup { DirectParentElement = parentElement };
    }

    [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = "To speed the inspection, verify sender is an Image only.")]
    internal void OpenWarningToolTip(object sender, ToolTipEventArgs e)
    {
      var image = sender as Image;
      if (image != null)
      {
        var match = image.DataContext as PropertyMatch;
        if (match == null)
          return;

        // The default tooltip is suppressed only when the sender is an Image bound to a
        // PropertyMatch; any other sender is left to normal tooltip handling.
        e.Handled = true;
        if (WarningBalloon != null)
        {
          // IsOpen is turned off before the target, placement and values change, then back on, so
          // the popup is opened afresh at the current mouse point even if it was already showing.
          WarningBalloon.IsOpen = false;
          WarningBalloon.DirectParentElement = image;
          WarningBalloon.Placement = PlacementMode.MousePoint;
          WarningBalloon.ObservedValue = match.CapturedValue;
          // BoundValue is read through reflection at this moment, so the popup gets a double
          // copied now and not a live link.
          WarningBalloon.BoundValue = match.BoundValue;
          WarningBalloon.PropertyMatch = match;
          WarningBalloon.IsOpen = true;
        }
      }
    }

    internal void CloseWarningToolTip()
    {
      if (WarningBalloon != null)
        WarningBalloon.IsOpen = false;
    }

    #region IDisposable Members

    public void Dispose()
    {
      if (WarningBalloon != null)
      {
        WarningBalloon.Dispose();
        WarningBalloon = null;
      }
    }

    #endregion IDisposable Members
  }
}
