// Written from its callers in 054.

namespace Lantedor.Synergis.Common.Enumerations
{
    public enum VideoSignalRate
    {
        NTSC_M,
        None,
        Ntsc,
        PAL_BDGHI,
        Pal,
        Vga,
    }
}
