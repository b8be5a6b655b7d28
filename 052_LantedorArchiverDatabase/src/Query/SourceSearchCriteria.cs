namespace Lantedor.Archiver.Database.Query
{
  using System;
  using System.Collections.Generic;
  using System.Data;
  using System.Data.SqlClient;
  using System.Diagnostics;
  using System.Linq;
  using System.Text;
  using Data;
  using Lantedor.VideoSurveillance.Common.Enumerations;
  using Management;

  /// <summary>
  /// Defines a SQL Search criteria for searching Source table.
  /// </summary>
  public sealed class SourceSearchCriteria : QueryCriteria
  {
    /// <summary>
    /// Gets or sets the filter for this request. This allow to do filters on more field of
    /// </summary>
    public SourceFilter Filter { get; set; }

    /// <summary>
    /// Gets or sets if the query must restrict the result to <see cref="Source"/> with event
    /// </summary>
    public SourceEmptiness SourceEmptinessState { get; set; }

    /// <summary>
    /// Initializes a new instance of the SourceSearchCriteria class .
    /// </summary>
    /// <param name="sourceColl">The collection id</param>
    public SourceSearchCriteria(Guid sourceColl)
    {
      // An empty collection GUID is rejected here rather than silently producing a filter that
      // matches every collection.
      Guard.NotEmptyGuid(sourceColl, "The Collection Guid must be valid");
      this.Filter = new SourceFilter(collections: new System.Collections.Generic.List<Guid> { sourceColl });
    }

    /// <summary>
    /// Initializes a new instance of the SourceSearchCriteria class .
    /// </summary>
    /// <param name="filter">The filter containing all unique id of the source</param>
    public SourceSearchCriteria(SourceFilter filter = null)
    {
      // A null filter becomes an empty one, so every list is non-null and an empty criteria
      // selects all sources.
      this.Filter = filter ?? new SourceFilter();
    }

    /// <summary>
    /// Initializes a new instance of the SourceSearchCriteria class .
    /// </summary>
    /// <param name="uniqueSource">Source Filter</param>
    public SourceSearchCriteria(UniqueSource uniqueSource)
    {
      // A null unique source yields an empty filter, since the SourceFilter constructor handles
      // null.
      this.Filter = new SourceFilter(uniqueSource);
    }

    /// <summary>
    /// Checks if the source is a valid construct of the source
    /// </summary>
    /// <param name="src">Source to validate for.</param>
    /// <returns>True if the source respect the construct of the source, false otherwise.</returns>
    public bool IsValid(UniqueSource src)
    {
      // Each dimension is checked only when its list is non-empty, so an empty list means no
      // restriction; the first mismatch short-circuits the rest.
      var isValid = true;
      if (isValid && this.Filter.CollectionsId.Count > 0)
      {
        isValid = this.Filter.CollectionsId.Contains(src.Collection);
      }

      if (isValid && this.Filter.EncodersId.Count > 0)
      {
        isValid = this.Filter.EncodersId.Contains(src.Encoder);
      }

      if (isValid && this.Filter.UsagesId.Count > 0)
      {
        isValid = this.Filter.UsagesId.Contains(src.Usage);
      }

      if (isValid && this.Filter.OriginsId.Count > 0)
      {
        isValid = this.Filter.OriginsId.Contains(src.Origin);
      }

      if (isValid && this.Filter.MediaTypesId.Count > 0)
      {
        isValid = this.Filter.MediaTypesId.Contains(src.MediaType);
      }

      if (isValid && this.Filter.OriginTypes.Count > 0)
      {
        // OriginType is cast from the source value, so a value with no named enum member still
        // compares by its number.
        isValid = this.Filter.OriginTypes.Contains((OriginType)src.OriginType);
      }

      return isValid;
    }

    /// <summary>
    /// Create a SelectCommand based on the Archiver Database Schema that look to query Source
    /// </summary>
    /// <param name="connection">SqlConnection to use</param>
    /// <param name="sourceIdsToQuery">source ids to query</param>
    /// <returns>IndexCommand based on the All data, member of the class and the query request</returns>
    public override SqlCommand ToSelectCommand(SqlConnection connection, System.Collections.Generic.ICollection<int> sourceIdsToQuery)
    {
      Guard.NotNull(this.Filter, "SourceFilter");

      var output = new StringBuilder();
      output.Append("SELECT ");
      // Zero or a negative maximum means no TOP clause, so all matching rows are returned.
      if (this.MaximumResultsCount > 0)
      {
        output.Append("TOP " + this.MaximumResultsCount + " ");
      }

      // For All, no join is needed; otherwise every source is left-joined to the distinct source
      // numbers that have events or video files, and E.SourceNo is null for sources with neither.
      if (this.SourceEmptinessState == SourceEmptiness.All)
      {
        output.AppendFormat("* FROM [{0}]", "Source");
      }
      else
      {
        output.AppendFormat("{0}.*,E.{1} ", "Source", "SourceNo");
        output.AppendFormat(
            "FROM [{0}] LEFT JOIN (SELECT {1} FROM {2} UNION SELECT {3} FROM {4}) E ",
            "Source",
            "SourceNo",
            "View_Event",
            "SourceNo",
            "View_VideoFile");
        output.AppendFormat("ON {0}.{1}=E.{2}", "Source", "No", "SourceNo");
      }

      // Every condition below ends with " AND ", so the trailing separator is trimmed after all
      // conditions are appended.
      output.Append(" WHERE ");

      // store this index. meaning that no parameters have been add. so we need to remove the where
      int indexSrcNoNotAdded = output.Length;

      // An empty id collection adds no IN clause rather than an empty "IN ()", which would be
      // invalid SQL.
      if (sourceIdsToQuery.Count > 0)
      {
        output.AppendFormat("[{0}].[{1}] IN ({2}) AND ", "Source", "No", sourceIdsToQuery.StringJoin(","));
      }

      if (this.Filter.CollectionsId.Count > 0)
      {
        // GUIDs are formatted with "D" and joined with "',N'", so two ids give IN (N'a',N'b') as
        // Unicode literals.
        output.AppendFormat("[{0}].[{1}] IN (N'{2}') AND ", "Source", "Collection", string.Join("',N'", this.Filter.CollectionsId.Select(x => x.ToString("D"))));
      }

      if (this.Filter.EncodersId.Count > 0)
      {
        output.AppendFormat("[{0}].[{1}] IN (N'{2}') AND ", "Source", "Encoder", string.Join("',N'", this.Filter.EncodersId.Select(x => x.ToString("D"))));
      }

      if (this.Filter.UsagesId.Count > 0)
      {
        output.AppendFormat("[{0}].[{1}] IN (N'{2}') AND ", "Source", "Usage", string.Join("',N'", this.Filter.UsagesId.Select(x => x.ToString("D"))));
      }

      if (this.Filter.OriginsId.Count > 0)
      {
        output.AppendFormat("[{0}].[{1}] IN (N'{2}') AND ", "Source", "Origin", string.Join("',N'", this.Filter.OriginsId.Select(x => x.ToString("D"))));
      }

      if (this.Filter.MediaTypesId.Count > 0)
      {
        output.AppendFormat("[{0}].[{1}] IN (N'{2}') AND ", "Source", "MediaType", string.Join("',N'", this.Filter.MediaTypesId.Select(x => x.ToString("D"))));
      }

      if (this.Filter.OriginTypes.Count > 0)
      {
        // Origin types are compared as their integer values, so they are written unquoted.
        output.AppendFormat("[{0}].[{1}] IN ({2}) AND ", "Source", "OriginType", string.Join(",", this.Filter.OriginTypes.Cast<int>()));
      }

      // Unused sources are those the left join left without a match, so OnlyUnusedSources tests IS
      // NULL and OnlyUsedSources adds NOT.
      if (this.SourceEmptinessState == SourceEmptiness.OnlyUsedSources ||
        this.SourceEmptinessState == SourceEmptiness.OnlyUnusedSources)
      {
        output.AppendFormat("E.[{0}] IS ", "SourceNo");
        if (this.SourceEmptinessState == SourceEmptiness.OnlyUsedSources)
        {
          output.Append("NOT ");
        }

        output.Append("NULL AND ");
      }

      // remove the remaining " AND or " WHERE " if there is no filtering parameters
      if (output.Length == indexSrcNoNotAdded)
      {
        // Nothing was appended after WHERE, so the keyword and its surrounding spaces are cut to
        // leave a valid unfiltered select.
        output.Length -= " WHERE ".Length;
      }
      else
      {
        // At least one condition was appended, so only the final " AND " is cut.
        output.Length -= " AND ".Length;
      }

      var command = new SqlCommand
      {
        CommandType = CommandType.Text,
        CommandText = output.ToString(),
        Connection = connection
      };

      return command;
    }
  }
}
