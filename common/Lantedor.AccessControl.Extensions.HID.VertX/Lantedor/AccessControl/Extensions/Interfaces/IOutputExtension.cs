namespace Lantedor.AccessControl.Extensions.Interfaces
{
    /// <summary>The extension that drives one output of a unit.</summary>
    public interface IOutputExtension
    {
    }
}
