using Lantedor.Windows.Data.Converters;
using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;

namespace Lantedor.Synergis.Windows.Data.FeatureManager
{
   /// <summary>
   /// Markup extension that binds an element's Visibility to the IsAvailable value of one feature,
   /// looked up by the GUID string in Item.
   /// </summary>
   [MarkupExtensionReturnType(typeof(Visibility))]
   public sealed class FeatureAvailabilityExtension : MarkupExtension
   {
      #region Properties

      /// <summary>
      /// Gets or sets a value indicating whether the resulting visibility is inverted.
      /// </summary>
      [ConstructorArgument("IsInverted")]
      public bool IsInverted
      {
         get;
         set;
      }

      /// <summary>
      /// Gets or sets the name of the item.
      /// </summary>      
      [ConstructorArgument("Item")]
      public string Item
      {
         get; set;
      }

      #endregion

      #region Constructors

      /// <summary>
      /// Initializes a new instance of the <see cref="FeatureAvailabilityExtension"/> class.
      /// </summary>
      public FeatureAvailabilityExtension()
         : this(string.Empty)
      {
      }

      /// <summary>
      /// Initializes a new instance of the <see cref="FeatureAvailabilityExtension"/> class.
      /// </summary>
      /// <param name="item">The item.</param>
      public FeatureAvailabilityExtension(string item)
         : this(item, false)
      {
         // Repeats the assignment already made by the chained constructor; the value is the same
         // either way.
         Item = item;
      }

      /// <summary>
      /// Initializes a new instance of the <see cref="FeatureAvailabilityExtension"/> class.
      /// </summary>
      /// <param name="item">The item.</param>
      /// <param name="isInverted">Inverts the result.</param>
      public FeatureAvailabilityExtension(string item, bool isInverted)
      {
         Item = item;
         IsInverted = isInverted;
      }

      #endregion

      #region Methods

      /// <summary>
      /// The binding source is the FeatureItem instance itself, so later changes to its IsAvailable
      /// reach the UI without re-evaluating this extension. GetFeature returns null for an unknown
      /// GUID, which leaves the binding with no source.
      /// </summary>
      public override object ProvideValue(IServiceProvider serviceProvider)
      {
         Binding binding = new Binding("IsAvailable")
         {
            Source = FeatureAvailabilityManager.Instance.GetFeature(Item),
            Converter = new BoolToVisibilityConverter
            {
               Inverted = IsInverted
            }
         };

         return binding.ProvideValue(serviceProvider);
      }

      #endregion
   }
}
