namespace Lantedor
{
    /// <summary>
    /// The technology a task, report or home item belongs to (what the home page groups it under). The one type for
    /// the concept: the names it has from file to file are aliases of one member.
    /// </summary>
    public enum TechnologyType
    {
        Automatic = 0,
        Unset = Automatic,
        None = Automatic,
        Video,
        AccessControl,
        Access = AccessControl,
        Lpr,
        Intrusion,
        Synergis,
        Cloud,
        Both,
        WPF,
    }
}
