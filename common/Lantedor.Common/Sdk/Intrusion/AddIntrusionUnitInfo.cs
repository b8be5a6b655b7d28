// Written from its caller in 043 (a staged unit's name is the one its extension makes from the unit to enrol).
namespace Lantedor.Sdk.Intrusion
{
    /// <summary>An intrusion unit to enrol, as a panel extension reads it.</summary>
    public class AddIntrusionUnitInfo
    {
        public AddIntrusionUnitInfo(Lantedor.Synergis.Routables.Actions.Unit.AddIntrusionUnitInfo unitInfo)
        {
            Settings = unitInfo.Settings;
        }

        /// <summary>The extension's own settings of the unit (its XML).</summary>
        public string Settings { get; private set; }
    }
}
