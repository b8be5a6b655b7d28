namespace Lantedor.AccessControl.Extensions.Interfaces
{
    /// <summary>The extension that drives one reader of a unit.</summary>
    public interface IReaderExtension
    {
    }
}
