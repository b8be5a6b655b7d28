namespace Lantedor.Synergis.Common.Interfaces.FileChache
{
    /// <summary>What a file of the Directory's file cache is for.</summary>
    public enum FileCacheCategories
    {
        Undefined = 0,
        ModuleConfiguration,

        /// <summary>A picture (a cardholder's).</summary>
        Photo,
    }
}
