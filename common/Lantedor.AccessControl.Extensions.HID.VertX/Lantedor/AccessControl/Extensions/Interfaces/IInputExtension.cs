namespace Lantedor.AccessControl.Extensions.Interfaces
{
    /// <summary>The extension that drives one input of a unit.</summary>
    public interface IInputExtension
    {
    }
}
