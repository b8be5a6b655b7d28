// Written from its caller (047's sequence item): the PTZ command a sequence runs on a camera.
namespace Lantedor.Synergis.Common.Enumerations
{
    public enum PatternPresetCommand
    {
        None,
        /// <summary>Goes to the preset.</summary>
        Goto,
        /// <summary>Runs the pattern.</summary>
        RunPattern,
        // The names 054's sequence dialog and tile viewer give the commands (a copy of this enum under another
        // namespace held them before).
        GoPresetNumber,
        Pattern,
        Preset
    }
}
