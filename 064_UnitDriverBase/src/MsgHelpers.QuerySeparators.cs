namespace UnitDriverBase
{
    /// <summary>
    /// Separators of the CGI query strings the HTTP drivers build (name=value pairs joined by '&amp;').
    /// </summary>
    public partial class MsgHelpers
    {
        public const string assign_sep = "=";
        public const string pair_sep = "&";
    }
}
