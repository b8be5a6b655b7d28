namespace Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities
{
    /// <summary>An output behavior entity: what an output does when an action triggers it.</summary>
    public interface IBOOutputBehavior : IBOEntity
    {
        string XmlData { get; }
    }
}
