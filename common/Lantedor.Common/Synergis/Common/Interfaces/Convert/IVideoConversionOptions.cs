// Written from its callers in 054.
namespace Lantedor.Synergis.Common.Interfaces.Convert
{
    public interface IVideoConversionOptions : System.ICloneable
    {
    }
}
