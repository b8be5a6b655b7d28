
namespace Lantedor.AccessControl.Infrastructure.Interfaces
{
    /// <summary>Puts units in lockdown and takes them out of it.</summary>
    public interface IUnitLockdown
    {
        /// <summary>Puts the units (ids separated by ';') in lockdown or out of it; the text tells what became of each.</summary>
        string Lockdown(bool activate, bool onlyIfDifferent, string units);
    }
}
