/*
 * A map item for a custom event whose behaviour comes from its MOCustomEvent map object. An http
 * or https Icon URL becomes the image, and the Action text chooses what clicks do. A single click
 * with action TILE shows a tile built from ActionData or, failing that, from TileContent. A double
 * click with action URL opens ActionData when it is an absolute http or https address. Both action
 * names are compared case-insensitively.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using Lantedor.Platform.Maps.MapObjects;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.Services;
using Lantedor.Synergis.Windows.Data.FeatureManager;

namespace Lantedor.Platform.Maps.Items
{
    public sealed class CustomEvent : MapItem
    {
        /// <summary>
        /// Set once in the constructor; the template and click handlers read Icon, Action,
        /// ActionData and TileContent from it.
        /// </summary>
        private readonly MOCustomEvent m_customEventMapObject;
        private Image m_image;

        public override Guid Type
        {
            get
            {
                // A fixed type id, built anew on each read.
                return new Guid("{859BF9FB-7184-4453-935A-771AA17AFCE9}");
            }
        }

        static CustomEvent()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(CustomEvent), new FrameworkPropertyMetadata(typeof(CustomEvent)));
        }

        public CustomEvent(MOCustomEvent mapObject)
            : base(mapObject, true)
        {
            m_customEventMapObject = mapObject;
            // Keeps the item at least 20 by 20 even when no icon loads.
            MinHeight = 20;
            MinWidth = 20;
        }

        protected override Platform.Interfaces.Maps.IMapObject CreateMapObject()
        {
            return null;
        }

        private bool TryGetValidHttpUri(string text, out Uri uri)
        {
            uri = null;
            bool result = false;

            if (!string.IsNullOrEmpty(text))
            {
                Uri tempURI;
                if (Uri.TryCreate(text, UriKind.Absolute, out tempURI))
                {
                    if (tempURI.Scheme == Uri.UriSchemeHttp || tempURI.Scheme == Uri.UriSchemeHttps)
                    {
                        uri = tempURI;
                        result = true;
                    }
                }
            }
            return result;
        }

        public override void OnApplyTemplate()
        {
            // The template must contain an Image named PART_Image, because it is used below
            // without a null check.
            m_image = Template.FindName("PART_Image", this) as Image;
            base.OnApplyTemplate();

             m_image.MinHeight = 16;
             m_image.MinWidth = 16;

            Uri result;
            // An icon that is empty or not an http/https address leaves the template's image
            // source in place.
            if (TryGetValidHttpUri(m_customEventMapObject.Icon, out result))
            {
                m_image.Source = new BitmapImage(result);
            }
            if (!string.IsNullOrEmpty(m_customEventMapObject.Action))
            {
                // The hand cursor marks any non-empty action, even one other than TILE or URL.
                m_image.Cursor = Cursors.Hand;
            }
        }

        protected override bool HandleSingleClick()
        {
            // The base result is kept unless a tile is actually shown, in which case true is
            // returned.
            bool result = base.HandleSingleClick();

            // Upper-casing lets "tile", "Tile" and "TILE" all match.
            var action = m_customEventMapObject.Action?.ToUpperInvariant();
            if (!string.IsNullOrEmpty(action))
            {
                if (action == "TILE")
                {
                    var contentBuilder = Workspace.Services.Get<ITileContentBuilderService>();
                    if (contentBuilder != null)
                    {
                        var tileContentGroup = contentBuilder.Build(m_customEventMapObject.ActionData);
                        if (tileContentGroup == null)
                        {
                            tileContentGroup = contentBuilder.Build(m_customEventMapObject.TileContent);
                        }
                        if (tileContentGroup != null && MapHost != null)
                        {
                            MapHost.DisplayTile(this, tileContentGroup, false);
                            result = true;
                        }
                    }
                }
            }

            return result;
        }

        protected override bool HandleDoubleClick()
        {
            // The base result is discarded; only opening a URL returns true.
            base.HandleDoubleClick();
            bool result = false;
            var action = m_customEventMapObject.Action?.ToUpperInvariant();
            Uri uri;
            if (!string.IsNullOrEmpty(action) && action == "URL" && TryGetValidHttpUri(m_customEventMapObject.ActionData, out uri))
            {
                // Hands the absolute address to the system's default handler for http and https.
                System.Diagnostics.Process.Start(uri.AbsoluteUri);
                result = true;
            }

            return result;
        }
    }
}
