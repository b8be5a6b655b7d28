namespace Lantedor.Archiver.Database.Query
{
  using System;
  using System.Collections.Generic;
  using System.Linq;
  using System.Text;
  using Data;
  using Lantedor.Sentinel.Common.Config.Enumerations;
  using Lantedor.VideoSurveillance.Common.Enumerations;

  /// <summary>
  /// Defines a class containing all possible data to filter on the source table
  /// </summary>
  public sealed class SourceFilter
  {
    /// <summary>
    /// Gets the collection unique identifier (GUID). Cannot be null, can be empty.
    /// </summary>
    public List<Guid> CollectionsId { get; private set; }

    /// <summary>
    /// Gets the encoder unique identifier (GUID). Cannot be null, can be empty.
    /// </summary>
    public List<Guid> EncodersId { get; private set; }

    /// <summary>
    /// Gets the media type unique identifier (GUID). Cannot be null, can be empty.
    /// </summary>
    public List<Guid> MediaTypesId { get; private set; }

    /// <summary>
    /// Gets the origin unique identifier (GUID). Cannot be null, can be empty.
    /// </summary>
    public List<Guid> OriginsId { get; private set; }

    /// <summary>
    /// Gets the originType unique identifier (GUID). Cannot be null, can be empty.
    /// </summary>
    public List<OriginType> OriginTypes { get; private set; }

    /// <summary>
    /// Gets the Stream type unique identifier (GUID). Cannot be null, can be empty.
    /// </summary>
    public List<Guid> UsagesId { get; private set; }

    /// <summary>
    /// Initializes a new instance of the <see cref="SourceFilter"/> class.
    /// </summary>
    public SourceFilter() : this(new List<Guid>())
    {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="SourceFilter"/> class.
    /// <note type="important">For some valid cominaisons, you want to specify also the filter origin (Usage & OriginType)</note>
    /// </summary>
    /// <param name="collection">Collection to filter on</param>
    /// <param name="encoder">Encoder to filter on</param>
    /// <param name="usage">Usage to filter on</param>
    /// <param name="origin">Origin to filter on</param>
    /// <param name="mediaType">MediaType of the source to filter on</param>
    /// <param name="originType">Specifies how the data be originated to filter on</param>
    public SourceFilter(
      Guid collection,
      Guid encoder,
      Guid usage,
      Guid origin,
      Guid mediaType,
      OriginType originType = OriginType.Undefined)
    {
      // Guid.Empty means no filter on that dimension, so it gives an empty list, not a list
      // holding Guid.Empty.
      this.CollectionsId = collection == Guid.Empty ? new List<Guid>() : new List<Guid> { collection };
      this.EncodersId = encoder == Guid.Empty ? new List<Guid>() : new List<Guid> { encoder };
      this.UsagesId = usage == Guid.Empty ? new List<Guid>() : new List<Guid> { usage };
      this.OriginsId = origin == Guid.Empty ? new List<Guid>() : new List<Guid> { origin };
      this.MediaTypesId = mediaType == Guid.Empty ? new List<Guid>() : new List<Guid> { mediaType };
      // OriginType.Undefined likewise means no filter on origin type.
      this.OriginTypes = originType == OriginType.Undefined ? new List<OriginType>() : new List<OriginType> { originType };
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="SourceFilter"/> class.
    /// </summary>
    /// <param name="collections">List of collections to filter on</param>
    /// <param name="encoders">List of encoders to filter on</param>
    /// <param name="usages">List of usages to filter on</param>
    /// <param name="origins">List of origins to filter on</param>
    /// <param name="mediaTypes">List of media types to filter on</param>
    /// <param name="originTypes">List of origin types</param>
    public SourceFilter(
      List<Guid> collections = null,
      List<Guid> encoders = null,
      List<Guid> usages = null,
      List<Guid> origins = null,
      List<Guid> mediaTypes = null,
      List<OriginType> originTypes = null)
    {
      // The given lists are stored as they are, not copied, so later changes by the caller also
      // change this filter.
      this.CollectionsId = collections ?? new List<Guid>();
      this.EncodersId = encoders ?? new List<Guid>();
      this.UsagesId = usages ?? new List<Guid>();
      this.OriginsId = origins ?? new List<Guid>();
      this.MediaTypesId = mediaTypes ?? new List<Guid>();
      this.OriginTypes = originTypes ?? new List<OriginType>();
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="SourceFilter"/> class.
    /// </summary>
    /// <param name="copy">Source filter to copy data from.</param>
    public SourceFilter(SourceFilter copy)
    {
      // Each list is copied, so changes to the copy do not reach the original; a null list in the
      // source becomes empty.
      Guard.ArgumentNotNull(copy, "SourceFilter (copy)");

      this.CollectionsId = copy.CollectionsId != null ? new List<Guid>(copy.CollectionsId) : new List<Guid>();
      this.EncodersId = copy.EncodersId != null ? new List<Guid>(copy.EncodersId) : new List<Guid>();
      this.UsagesId = copy.UsagesId != null ? new List<Guid>(copy.UsagesId) : new List<Guid>();
      this.OriginsId = copy.OriginsId != null ? new List<Guid>(copy.OriginsId) : new List<Guid>();
      this.MediaTypesId = copy.MediaTypesId != null ? new List<Guid>(copy.MediaTypesId) : new List<Guid>();
      this.OriginTypes = copy.OriginTypes != null ? new List<OriginType>(copy.OriginTypes) : new List<OriginType>();
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="SourceFilter"/> class.
    /// </summary>
    /// <param name="uniqueSource">Unique source represented by a Id of each column</param>
    public SourceFilter(UniqueSource uniqueSource)
    {
      if (uniqueSource == null)
      {
        this.CollectionsId = new List<Guid>();
        this.EncodersId = new List<Guid>();
        this.UsagesId = new List<Guid>();
        this.OriginsId = new List<Guid>();
        this.MediaTypesId = new List<Guid>();
        this.OriginTypes = new List<OriginType>();
      }
      else
      {
        // Only the five GUID columns are pinned; origin type stays unfiltered, so
        // IsSingleSourceDefined holds for a unique source.
        this.CollectionsId = new List<Guid> { uniqueSource.Collection };
        this.EncodersId = new List<Guid> { uniqueSource.Encoder };
        this.UsagesId = new List<Guid> { uniqueSource.Usage };
        this.OriginsId = new List<Guid> { uniqueSource.Origin };
        this.MediaTypesId = new List<Guid> { uniqueSource.MediaType };
        this.OriginTypes = new List<OriginType>();
      }
    }

    /// <summary>
    /// Determines whether the specified <see cref="SourceFilter"/> is equal to this instance by reference or by content.
    /// </summary>
    /// <param name="obj">Object to compare to this instance.</param>
    /// <returns>True if the specified object is equal to this instance; otherwise, false.</returns>
    public override bool Equals(object obj)
    {
      // If parameter is null return false.
      if (obj == null)
      {
        return false;
      }

      // If parameter cannot be cast to SourceFilter return false.
      SourceFilter p = obj as SourceFilter;
      // A non-SourceFilter object casts to null, and the typed overload returns false for it.
      return this.Equals(p);
    }

    /// <summary>
    /// Determines whether the specified <see cref="SourceFilter"/> is equal to this instance by reference or by content.
    /// </summary>
    /// <param name="p">Object to compare to this instance.</param>
    /// <returns>True if the specified object is equal to this instance; otherwise, false.</returns>
    public bool Equals(SourceFilter p)
    {
      // If parameter is null return false:
      if (p == null)
      {
        return false;
      }

      // Return true if the fields match:
      return this.CollectionsId.SequenceEqual(p.CollectionsId) &&
             this.EncodersId.SequenceEqual(p.EncodersId) &&
             this.UsagesId.SequenceEqual(p.UsagesId) &&
             this.OriginsId.SequenceEqual(p.OriginsId) &&
             this.MediaTypesId.SequenceEqual(p.MediaTypesId) &&
             this.OriginTypes.SequenceEqual(p.OriginTypes);
    }

    /// <summary>
    /// Return the hashcode for this instance
    /// </summary>
    /// <returns>The hashcode</returns>
    public override int GetHashCode()
    {
      // XOR of the per-list hashes: two lists with the same content and hash cancel out, which
      // only causes collisions and never inequality for equal filters.
      return GetSequenceHashCode(this.CollectionsId) ^
             GetSequenceHashCode(this.EncodersId) ^
             GetSequenceHashCode(this.UsagesId) ^
             GetSequenceHashCode(this.OriginsId) ^
             GetSequenceHashCode(this.MediaTypesId) ^
             GetSequenceHashCode(this.OriginTypes);
    }

    /// <summary>
    /// Create a text representation of this instance for debug purpose
    /// </summary>
    /// <returns>Text content of this instance</returns>
    public override string ToString()
    {
      var sb = new StringBuilder();
      // The collection count is not written here and collection GUIDs are not listed below.
      sb.AppendLine("Encoders:{0}, Usages:{1}, Origins:{2}, MediaTypes:{3}, OriginTypes:{4}", this.EncodersId.Count, this.UsagesId.Count, this.OriginsId.Count, this.MediaTypesId.Count, this.OriginTypes.Count);

      if (this.EncodersId.Count > 0)
      {
        sb.AppendLine("Encoder Guids:");
        this.EncodersId.ForEach(x => sb.AppendLine(" - " + x));
      }

      if (this.UsagesId.Count > 0)
      {
        sb.AppendLine("Usage Guids:");
        // Usage and media type GUIDs are shown through StreamingType.FriendlyName rather than as
        // raw GUIDs.
        this.UsagesId.ForEach(x => sb.AppendLine(" - " + StreamingType.FriendlyName(x)));
      }

      if (this.OriginsId.Count > 0)
      {
        sb.AppendLine("Origin Guids:");
        this.OriginsId.ForEach(x => sb.AppendLine(" - " + x));
      }

      if (this.MediaTypesId.Count > 0)
      {
        sb.AppendLine("MediaType Guids:");
        this.MediaTypesId.ForEach(x => sb.AppendLine(" - " + StreamingType.FriendlyName(x)));
      }

      if (this.OriginTypes.Count > 0)
      {
        sb.AppendLine("OriginType ids:");
        this.OriginTypes.ForEach(x => sb.AppendLine(" - " + Enum.GetName(typeof(OriginType), x)));
      }

      return sb.ToString();
    }

    /// <summary>
    /// Gets the number of criteria defined
    /// </summary>
    /// <returns>The number of criteria</returns>
    public int GetNumberCriterias()
    {
      // Counts every id in every list, so two encoders and one usage give 3, not the number of
      // filtered dimensions.
      return 0 +
              (this.CollectionsId != null ? this.CollectionsId.Count : 0) +
              (this.EncodersId != null ? this.EncodersId.Count : 0) +
              (this.UsagesId != null ? this.UsagesId.Count : 0) +
              (this.OriginsId != null ? this.OriginsId.Count : 0) +
              (this.MediaTypesId != null ? this.MediaTypesId.Count : 0) +
              (this.OriginTypes != null ? this.OriginTypes.Count : 0);
    }

    /// <summary>
    /// Gets a value indicating whether this wrapper represent a single and unique source or not.
    /// </summary>
    public bool IsSingleSourceDefined
    {
      get
      {
        // Origin types are not considered, so a filter with no origin type still counts as a
        // single source.
        return this.CollectionsId.Count == 1 &&
               this.EncodersId.Count == 1 &&
               this.UsagesId.Count == 1 &&
               this.OriginsId.Count == 1 &&
               this.MediaTypesId.Count == 1;
      }
    }

    /// <summary>
    /// Computes a hashcode from the content of a list
    /// </summary>
    /// <typeparam name="T">Type of the items</typeparam>
    /// <param name="items">Items to hash</param>
    /// <returns>The hashcode</returns>
    private static int GetSequenceHashCode<T>(IEnumerable<T> items)
    {
      var hash = 17;
      foreach (var item in items)
      {
        // unchecked lets the multiply-add wrap on overflow instead of throwing in a checked build;
        // an empty list hashes to 17.
        hash = unchecked((hash * 31) + item.GetHashCode());
      }

      return hash;
    }
  }
}
