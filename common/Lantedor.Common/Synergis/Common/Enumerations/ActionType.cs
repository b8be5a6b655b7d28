namespace Lantedor.Synergis.Common.Enumerations
{
    /// <summary>Kinds of actions the platform routes to entities; Unknown marks no action chosen.</summary>
    public enum ActionType
    {
        Unknown = 0,
        DisplayEntityInSecurityDesk,
        PlaybackInSecurityDesk,
        SetReaderMode,
        SetThreatLevel,
        /// <summary>Tells the other workstations which tile of a monitoring page is selected and what it shows.</summary>
        UpdateCurrentTileContext,
    }
}
