// Written from its callers in 054 (the tailing editor hands the text pasted to its panel).
namespace Lantedor.VideoSurveillance.Common.Macros
{
    public class StringEventArgs : System.EventArgs
    {
        public StringEventArgs(string value)
        {
            String = value;
        }

        public string String { get; }
    }
}
