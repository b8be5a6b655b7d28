#if IntrusionDetection
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Epsilon.ModuleIntrusionDetection.Contents;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Common.Interfaces.Fields;
using Lantedor.Synergis.Common.Interfaces.Services;
using Lantedor.Synergis.Common.Interfaces.Tiles;
using Lantedor.Synergis.Routables.Events;
using Lantedor.Workspace;
using IWorkspace = Lantedor.Epsilon.Common.Interfaces.Workspace.IWorkspace;

namespace Lantedor.IntrusionDetection.Module.Contents
{
  /// <summary>
  /// Content for a link representing the <see cref="IntrusionAreaContent"/> but with event data.
  /// </summary>
  [ExcludeFromCodeCoverage]
  public class IntrusionAreaContentEvent : IntrusionAreaContent, IEventContent
  {
    #region properties

    /// <inheritdoc/>
    public Guid Source { get; private set; }

    /// <inheritdoc/>
    public IEntityContentGroup SourceContent { get; set; }

    /// <inheritdoc/>
    public event EventHandler SourceContentChanged;

    /// <summary>
    /// Fires the SourceContentChanged event
    /// </summary>
    protected virtual void OnSourceContentChanged()
    {
      SourceContentChanged?.Invoke(this, EventArgs.Empty);
    }

    /// <inheritdoc/>
    public string EntityName { get; private set; }

    /// <inheritdoc/>
    public FieldsCollection Fields { get; private set; }

    /// <inheritdoc/>
    public object Key => EntityGuid;

    /// <inheritdoc/>
    public DateTime Time { get; private set; }

    /// <inheritdoc/>
    public EventType Type { get; private set; }

    /// <inheritdoc/>
    public int SubType { get; private set; }

    #endregion properties

    #region methods

    /// <inheritdoc/>
    protected IntrusionAreaContentEvent() { }

    internal IntrusionAreaContentEvent(Guid intrusionAreadId)
    {
      IntrusionArea = intrusionAreadId;
    }

    /// <summary>
    /// Builds an intrusion area content event link with the given parameters.
    /// </summary>
    /// <param name="workspace">Workspace to register the content in.</param>
    /// <param name="data">Event data from the server.</param>
    /// <returns>Intrusion area event content.</returns>
    public static IntrusionAreaContentEvent Build(IWorkspace workspace,
                                                  FieldsCollection data)
    {
      if (workspace == null)
      {
        throw new ArgumentNullException(nameof(workspace));
      }

      IntrusionAreaContentEvent entity = null;

      var timestamp = data.GetValueOrDefault<DateTime>("EventTimestamp");
      var type = data.GetValueOrDefault<EventType>("EventType");
      var eventSubType = data.GetValueOrDefault<int>("EventSubType");
      var topSenderGuid = data.GetValueOrDefault<Guid>("IntrusionAreaGuid");
      if (topSenderGuid == Guid.Empty)
      {
        topSenderGuid = data.GetValueOrDefault<Guid>("SourceEntityGuid");
      }

      var intrusionArea = workspace.Proxy.EntityManager.GetEntity<IBOIntrusionArea>(topSenderGuid);
      if (intrusionArea != null)
      {
        if(type == EventType.CustomEvent)
        {
          entity = new IntrusionAreaContentCustomEvent(topSenderGuid);
        }
        else
        {
          entity = new IntrusionAreaContentEvent(topSenderGuid);
        }
        entity.Initialize(workspace);

        entity.Time = timestamp == DateTime.MinValue ? DateTime.Now : timestamp;
        entity.Source = topSenderGuid;
        entity.Type = type;
        entity.EntityName = intrusionArea.Name;
        entity.Fields = data;
        entity.SubType = eventSubType;

        var sourceContentService = workspace.Services.Get<ITileContentBuilderService>();
        if (sourceContentService != null)
        {
          foreach (var cameraGuid in intrusionArea.Cameras)
          {
            IList<ITileContent> subContents = sourceContentService.BuildSubContents(cameraGuid, data);
            if (subContents != null)
            {
              foreach (var subContent in subContents)
              {
                entity.Merge(subContent);
              }
            }
          }
        }
      }

      return entity;
    }

    /// <inheritdoc/>
    public bool ShouldUpdateOnInvalidate(EventUpdateData eventUpdateData)
    {
      return true;
    }

    #endregion methods
  }
}
#endif
