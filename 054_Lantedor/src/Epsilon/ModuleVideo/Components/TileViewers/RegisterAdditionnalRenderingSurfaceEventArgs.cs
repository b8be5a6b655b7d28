/*
 * Event data carrying a zoom window view and a panoramic window view, both given to the
 * constructor; the internal setters let only this assembly replace them afterwards.
 */
using System;

using Lantedor.Epsilon.ModuleVideo.DigitalZoom;
using Lantedor.Windows.Controls;

namespace Lantedor.Epsilon.ModuleVideo.Components.TileViewers
{
  public class RegisterAdditionnalRenderingSurfaceEventArgs : EventArgs
  {
    public PanoramicWindowView PanoramicWnd
    {
      get;
      internal set;
    }

    public ZoomWindowView ZoomWnd
    {
      get;
      internal set;
    }

    /// <summary>
    /// Takes the zoom view first, then the panoramic view, the reverse of the property order.
    /// </summary>
    public RegisterAdditionnalRenderingSurfaceEventArgs(ZoomWindowView zoomWnd, PanoramicWindowView panoramicWnd)
    {
      ZoomWnd = zoomWnd;
      PanoramicWnd = panoramicWnd;
    }
  }
}
