// Written from its callers in 039 (the cardholder pages, maps, contents and visitor creator): a cardholder's picture as
// an image. The WPF half of IBOCardholder, kept apart so that the cardholder interface names no WPF type (a class
// implementing an interface that names one cannot load where WPF is absent, as under Mono).
using System.Windows.Media;

namespace Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities
{
    /// <summary>A cardholder entity that shows its picture.</summary>
    public interface IBOCardholderPicture
    {
        /// <summary>The cardholder's picture (the file its Picture names); null when it has none.</summary>
        ImageSource GetPicture();
    }

    public static class CardholderPicture
    {
        /// <summary>The cardholder's picture; null when it has none or the entity keeps no picture.</summary>
        public static ImageSource GetPicture(this IBOCardholder cardholder)
        {
            return (cardholder as IBOCardholderPicture)?.GetPicture();
        }
    }
}
