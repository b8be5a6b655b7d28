/*
 * Event data carrying a list of selected GUIDs for event handlers.
 */
using System;
using System.Collections.Generic;

namespace Lantedor.Platform.Maps.Controls
{
    public class GuidsEventArgs : EventArgs
    {
        public List<Guid> SelectedGuids { get; set; }
    }
}
