// Written from its callers in 054 (the sequential playback widget's tooltip): which parts of a time the time zone
// service writes out.
namespace Lantedor.Synergis.Common.Interfaces.Services
{
    public enum DateTimeType
    {
        DateAndTime,
    }
}
