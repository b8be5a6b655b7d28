// Stand-in for GMap.NET's tile provider base: identity, projection, zoom range, the credentials and
// licence key its tile requests carry, and fetching one tile over HTTP.
namespace GMap.NET.MapProviders
{
    using System;
    using System.IO;
    using System.Net;
    using GMap.NET.WindowsPresentation;

    public abstract class GMapProvider
    {
        protected GMapProvider() : this(true)
        {
        }

        /// <param name="register">Whether the provider joins <see cref="GMapProviders.List"/>.</param>
        protected GMapProvider(bool register)
        {
            MinZoom = 1;
            if (register)
            {
                GMapProviders.Register(this);
            }
        }

        public abstract Guid Id { get; }
        public abstract string Name { get; }
        public abstract GMapProvider[] Overlays { get; }
        public abstract PureProjection Projection { get; }

        public int MinZoom { get; set; }
        public int? MaxZoom { get; set; }

        /// <summary>Credentials sent with each tile request.</summary>
        public ICredentials Credentials { get; private set; }

        /// <summary>Licence key that providers needing one put in their tile requests.</summary>
        public string LicenseKey { get; private set; }

        /// <summary>Timeout of one tile request, in milliseconds.</summary>
        public int TimeoutMs { get; set; } = 5000;

        public void SetCredentials(ICredentials credentials)
        {
            Credentials = credentials;
        }

        public void SetLicenseKey(string licenseKey)
        {
            LicenseKey = licenseKey;
        }

        public abstract PureImage GetTileImage(GPoint pos, int zoom);

        /// <summary>
        /// Gets one tile. An HTTP error status or a failed connection throws WebException; an empty
        /// answer gives null.
        /// </summary>
        protected PureImage GetTileImageUsingHttp(string url)
        {
            var request = (HttpWebRequest)WebRequest.Create(url);
            request.Timeout = TimeoutMs;
            request.ReadWriteTimeout = TimeoutMs * 6;
            if (Credentials != null)
            {
                request.Credentials = Credentials;
            }

            using (var response = (HttpWebResponse)request.GetResponse())
            using (var stream = response.GetResponseStream())
            using (var data = new MemoryStream())
            {
                stream.CopyTo(data);
                return data.Length == 0 ? null : GMapImageProxy.Instance.FromArray(data.ToArray());
            }
        }

        public override string ToString()
        {
            return Name;
        }
    }
}
