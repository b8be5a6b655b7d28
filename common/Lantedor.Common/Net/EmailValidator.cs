// Written from its callers in 039 (the cardholder group tab refuses a group e-mail address it does not take).
namespace Lantedor.Net
{
    public static class EmailValidator
    {
        /// <summary>True for one plain address (local part, '@', domain with a dot), with no display name around it.</summary>
        public static bool IsValid(string address)
        {
            if (string.IsNullOrWhiteSpace(address))
                return false;
            try
            {
                var parsed = new System.Net.Mail.MailAddress(address);
                return parsed.Address == address.Trim() && parsed.Host.Contains(".") && !parsed.Host.EndsWith(".");
            }
            catch (System.FormatException)
            {
                return false;
            }
        }
    }
}
