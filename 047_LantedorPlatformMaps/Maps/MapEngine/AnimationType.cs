// Written from its caller (Camera): how an animation track animates its element.
namespace Lantedor.Platform.Maps.MapEngine
{
    public enum AnimationType
    {
        /// <summary>The track animates a dependency property of the element.</summary>
        Property,
        /// <summary>The track animates a property path through a storyboard.</summary>
        Storyboard
    }
}
