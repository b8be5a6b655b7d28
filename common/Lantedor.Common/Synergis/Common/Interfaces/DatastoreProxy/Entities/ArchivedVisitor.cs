using System;
using System.Collections.Generic;

// Written from its callers (040's visitor activity report queries an archived visitor by the cardholder it was).
namespace Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities
{
    /// <summary>A visitor whose visit is over: kept as read when it was archived, with the cardholder it was.</summary>
    public class ArchivedVisitor : IVisitorInfo
    {
        public Guid CardholderId { get; set; }
        public string Name { get; set; }
        public Guid Guid { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public bool IsArchived { get { return true; } }
        public IDictionary<Guid, object> CustomFields { get; } = new Dictionary<Guid, object>();
        public string EmailAddress { get; set; }
        public DateTime ActivationDate { get; set; }
        public DateTime ExpirationDate { get; set; }
        public DateTime CheckinDate { get; set; }
        public DateTime CheckoutDate { get; set; }
        public Guid Picture { get; set; }
        public Guid Escort { get; set; }
        public bool MandatoryEscort { get; set; }

        /// <summary>The picture kept with the archived visitor (its own copy, as it was when archived); null when none.</summary>
        public byte[] ArchivedPicture { get; set; }

        /// <summary>The archived picture as an image (039's cardholder creator copies it to a visitor matched with this
        /// one); null when there is none.</summary>
        public System.Windows.Media.ImageSource GetPicture()
        {
            if (ArchivedPicture == null || ArchivedPicture.Length == 0)
                return null;
            var image = new System.Windows.Media.Imaging.BitmapImage();
            image.BeginInit();
            image.CacheOption = System.Windows.Media.Imaging.BitmapCacheOption.OnLoad;
            image.StreamSource = new System.IO.MemoryStream(ArchivedPicture);
            image.EndInit();
            image.Freeze();
            return image;
        }
        public string Description { get; set; }
    }
}
