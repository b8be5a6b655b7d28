namespace Lantedor.AccessControl.Common.Enumerations
{
    /// <summary>The kind of reader wired to a Mercury interface (written from 039's SMC reader editor).</summary>
    public enum MercuryReaderType
    {
        StandardWiegand,
        StandardMagstripe,
        StandardF2F,
        StandardSupervisedF2F,
        SupervisedF2FWithoutInputs,
        StandardOSDP,
        StandardOSDP2,
        Custom,
    }
}
