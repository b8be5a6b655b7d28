using System.Linq;

// Written from its callers (040's unit merge method): rates a password by its length and the kinds of characters it
// mixes (lower case, upper case, digits, others).
namespace Lantedor.Security.PasswordStrengthEstimation
{
    public static class PasswordStrengthEstimator
    {
        public static PasswordStrength GetPasswordStrength(string password)
        {
            if (string.IsNullOrEmpty(password) || password.Length < 6)
                return PasswordStrength.VeryWeak;
            int kinds = (password.Any(char.IsLower) ? 1 : 0) + (password.Any(char.IsUpper) ? 1 : 0)
                + (password.Any(char.IsDigit) ? 1 : 0) + (password.Any(c => !char.IsLetterOrDigit(c)) ? 1 : 0);
            int score = kinds + (password.Length >= 12 ? 1 : 0) - 1;
            return (PasswordStrength)System.Math.Max(0, System.Math.Min(score, (int)PasswordStrength.VeryStrong));
        }
    }
}
