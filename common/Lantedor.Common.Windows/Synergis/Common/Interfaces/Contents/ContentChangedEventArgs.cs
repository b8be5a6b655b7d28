// Written from its callers in 048 (ContentSelectorCombo).
using System;

namespace Lantedor.Synergis.Common.Interfaces.Contents
{
    /// <summary>Raised when the chosen content changed; IsUserAction tells a user's choice from a programmatic one.</summary>
    public class ContentChangedEventArgs : EventArgs
    {
        public ContentChangedEventArgs(bool isUserAction)
        {
            IsUserAction = isUserAction;
        }

        public bool IsUserAction { get; private set; }
    }
}
