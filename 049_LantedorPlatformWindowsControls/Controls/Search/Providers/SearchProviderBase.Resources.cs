// The part of SearchProviderBase that the first commit does not hold, written from its other part:
// the templates its Add...Field methods and InsertField look up by key.
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Lantedor.Synergis.Windows.Data.Converters;

namespace Lantedor.Platform.Windows.Controls.Search.Providers
{
    public abstract partial class SearchProviderBase
    {
        /// <summary>
        /// Fills the provider's resources with the cell templates of its fields: "NameSearchField" (the entity name),
        /// "DateSearchField" (the creation time, in local time) and "CardholderPictureConverter" (the cardholder's
        /// picture). Runs once the workspace is known, which the picture converter needs.
        /// </summary>
        private void InitializeResources()
        {
            m_resourceDictionary.Clear();

            m_resourceDictionary.Add("NameSearchField", BuildTextTemplate(new Binding(FieldName)));
            m_resourceDictionary.Add("DateSearchField", BuildTextTemplate(new Binding(FieldCreationTime) { Converter = new UtcToLocalTimeConverter(), StringFormat = "g" }));

            var pictureConverter = new CardholderRowToImageConverter();
            pictureConverter.Initialize(Workspace);
            var image = new FrameworkElementFactory(typeof(Image));
            image.SetValue(FrameworkElement.MaxHeightProperty, 60.0);
            image.SetValue(FrameworkElement.MaxWidthProperty, 60.0);
            image.SetBinding(Image.SourceProperty, new Binding("CardholderPicture") { Converter = pictureConverter });
            m_resourceDictionary.Add("CardholderPictureConverter", new DataTemplate { VisualTree = image });
        }

        private static DataTemplate BuildTextTemplate(Binding binding)
        {
            var text = new FrameworkElementFactory(typeof(TextBlock));
            text.SetBinding(TextBlock.TextProperty, binding);
            return new DataTemplate { VisualTree = text };
        }
    }
}
