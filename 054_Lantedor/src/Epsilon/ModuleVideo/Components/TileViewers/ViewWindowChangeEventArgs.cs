/*
 * Event data holding one view window rectangle; the internal setter lets only this assembly change
 * it after construction.
 */
using System;
using System.Windows;

namespace Lantedor.Epsilon.ModuleVideo.Components.TileViewers
{
  public class ViewWindowChangeEventArgs : EventArgs
  {
    public Rect ViewWindow
    {
      get;
      internal set;
    }

    public ViewWindowChangeEventArgs(Rect viewWindow)
    {
      ViewWindow = viewWindow;
    }
  }
}
