// Stand-in for GMap.NET's tile image: the encoded bytes of one tile.
namespace GMap.NET
{
    using System;
    using System.IO;

    public abstract class PureImage : IDisposable
    {
        public MemoryStream Data { get; set; }

        public virtual void Dispose()
        {
            if (Data != null)
            {
                Data.Dispose();
                Data = null;
            }
        }
    }
}
