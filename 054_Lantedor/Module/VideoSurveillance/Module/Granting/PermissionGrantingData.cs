// Written from its callers in 054 (the granting details dialog lists a granting operation's cameras and cancels all
// of them or the rows selected): the rows of one permission-granting operation. The operation that grants runs in
// the media sharing engine, which is not in the checkout; it listens to CancelRequested.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Lantedor.VideoSurveillance.Module.Granting
{
    public class PermissionGrantingData
    {
        /// <summary>One row per camera of the operation.</summary>
        public ObservableCollection<GrantingDetailsItem> Items { get; } = new ObservableCollection<GrantingDetailsItem>();

        /// <summary>Raised with the rows whose granting is to stop.</summary>
        public event EventHandler<EventArgs<IList<GrantingDetailsItem>>> CancelRequested;

        /// <summary>Stops the granting of every row.</summary>
        public void Cancel()
        {
            Cancel(new List<GrantingDetailsItem>(Items));
        }

        /// <summary>Stops the granting of the rows given.</summary>
        public void Cancel(IList<GrantingDetailsItem> items)
        {
            CancelRequested?.Invoke(this, new EventArgs<IList<GrantingDetailsItem>>(items));
        }
    }
}
