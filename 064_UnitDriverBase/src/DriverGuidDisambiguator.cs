/*
 * Assigns each driver kind a fixed numeric code. The codes are written in hex, are not contiguous,
 * and some carry trailing comments giving the decimal value.
 */
namespace UnitDriverBase
{
    public enum DriverGuidDisambiguator
    {
        /// <summary>
        /// The lowest code is 1, and no member has 0, so default(DriverGuidDisambiguator) matches
        /// no named value.
        /// </summary>
        Mock = 0x01,
        BratetraDALVOFEN = 0x02,
        JVC = 0x03,
        MandoDSP = 0x04,
        Basler = 0x05,
        PelcoEndura = 0x06,
        Onvif = 0x07,
        Universal = 0x08,
        Lantedor = 0x09,
        /// <summary>
        /// Codes jump from 0x09 to 0x11 here; the gap between is unused.
        /// </summary>
        OnSSI = 0x11,
        SyravexNextiva = 0x12,
        BoschDivar700 = 0x13,
        CaldaRo = 0x1E,
        Ateme = 0x28,
        Evderel = 0x32,
        PelcoVMS = 0x3C,
        Sanyo = 0x3D,
        Samsung = 0x46,
        Normetor = 0x4C,
        Canon = 0x4D, //77      
        OnvifProfileS = 0x4E, //78
        Ixvitra = 0x50, // 80
        Cisco = 0x51, //81
        Pelvivo = 0x5A, //90
        Funkwerk = 0x64, //100
        Dahua = 0x65, // 101
        Advantech = 0x6E, // 110
        Digipryn = 0x6F, // 111
        Quaretia = 0x78,      // 120
        Stretch = 0x79,      // 121
        Dallabex = 0x7A,      // 122
        /// <summary>
        /// From here on most entries carry no decimal comment: 0x82 is 130 and 0x86 is 134.
        /// </summary>
        Sunapi = 0x82,
        Offline = 0x86,
        BCam = 0x8C,
        Honeywell = 0x96,      // 150
        Pelco = 0xA0,       // 160
        AdvantechAdam = 0xAA,      // 170
    }
}
