#if IntrusionDetection
using System;
using System.Diagnostics.CodeAnalysis;
using Lantedor.Platform.Interfaces.Tiles;

namespace Lantedor.IntrusionDetection.Module.Contents
{
  /// <summary>
  /// Content for a link representing the CustomEvent on IntrusionArea.
  /// </summary>
  [ExcludeFromCodeCoverage]
  public class IntrusionAreaContentCustomEvent : IntrusionAreaContentEvent, ICustomEventContent
  {
    #region properties
    /// <inheritdoc/>
    public int CustomEventId { get => Fields.GetValueOrDefault<int>("CustomEventID"); }
    #endregion properties

    #region methods
    internal IntrusionAreaContentCustomEvent(Guid intrusionAreaId)
      : base(intrusionAreaId)
    {
    }
    #endregion methods
  }
}
#endif
