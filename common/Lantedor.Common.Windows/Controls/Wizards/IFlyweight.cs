using System;

namespace Lantedor.Windows.Controls.Wizards
{
    /// <summary>An item a wizard page lists and works on (a door being defined): its id and the text the list shows.</summary>
    public interface IFlyweight
    {
        Guid Identifier { get; }

        string Text { get; }
    }
}
