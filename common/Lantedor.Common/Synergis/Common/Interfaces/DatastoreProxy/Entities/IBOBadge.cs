namespace Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities
{
    /// <summary>A badge design entity: the layout printed on a cardholder's card.</summary>
    public interface IBOBadge : IBOEntity
    {
        /// <summary>The design's elements, as the badge designer saves them (XAML of its surface's children); empty for a blank badge.</summary>
        string Design { get; set; }
    }
}
