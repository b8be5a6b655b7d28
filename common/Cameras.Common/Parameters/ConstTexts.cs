namespace Cameras.Common.Parameters
{
    /// <summary>
    /// Texts the parameter converters register for parameters that have no device name (003's
    /// ParamsConverter maps its Unknown parameter to EmptyString).
    /// </summary>
    public static class ConstTexts
    {
        public const string EmptyString = "";
    }
}
