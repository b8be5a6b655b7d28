namespace Lantedor
{
    /// <summary>A handler that takes and returns nothing.</summary>
    public delegate void VoidDelegate();
}
