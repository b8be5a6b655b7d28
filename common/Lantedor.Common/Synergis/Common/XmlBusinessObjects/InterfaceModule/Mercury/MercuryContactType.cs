// Written from 039's callers (the Mercury input settings): how a Mercury input reads its contact. Only distinct
// values are needed; the numbers are not known.
namespace Lantedor.Synergis.Common.XmlBusinessObjects.InterfaceModule.Mercury
{
    public enum MercuryContactType
    {
        Normal = 0,
        Invert_NO,
    }
}
