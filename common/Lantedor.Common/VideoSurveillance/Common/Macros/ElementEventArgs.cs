// Written from its callers in 054 (the tailing editor tells its panel which shape the user deleted).
namespace Lantedor.VideoSurveillance.Common.Macros
{
    public class ElementEventArgs : System.EventArgs
    {
        public ElementEventArgs(object element)
        {
            Element = element;
        }

        public object Element { get; }
    }
}
