using System;
using Lantedor.Synergis.Common.Enumerations;

namespace Lantedor.AccessControl.Module.Pages.Neat.EntityConfigBrowser
{
  /// <summary>
  /// Defines a request for the EntityConfigManager
  /// </summary>
  public struct EntityConfigRequest
  {
    /// <summary>
    /// GUID of the entity to retrieve the configuration page for
    /// </summary>
    public Guid Entity;
    /// <summary>
    /// The type of the entity to load
    /// </summary>
    public EntityType Type;

    /// <summary>
    /// The requester (the config item that triggered this request)
    /// </summary>
    public EntityConfigItem Requester;

    /// <summary>
    /// The valid flags to be observed when fetching the entity
    /// This is only relevant for CRUD vs non-CRUD entity kinds
    /// (i.e. AccessRules must FETCH | LOAD | LOCKFETCH | CHECKOUT)
    /// (i.e. DeviceStatus must FETCH | LOAD)
    /// If omitted, no CRUD config items will be able to obtain proper CRUD flags and will fail
    /// </summary>
    public ValidFlags Flags;
  }
}
