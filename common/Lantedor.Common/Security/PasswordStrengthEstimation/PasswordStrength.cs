// Written from its callers (040's unit merge method shows the strength of each unit's password).
namespace Lantedor.Security.PasswordStrengthEstimation
{
    public enum PasswordStrength
    {
        VeryWeak,
        Weak,
        Medium,
        Strong,
        VeryStrong,
    }
}
