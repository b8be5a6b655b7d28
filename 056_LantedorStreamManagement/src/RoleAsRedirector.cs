namespace Lantedor.StreamManagement
{
  using Lantedor.Sentinel.Common;
  using Lantedor.Sentinel.Common.Config.Define;
  using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
  using Lantedor.Synergis.Common.XmlBusinessObjects.VideoSurveillance;

  /// <summary>
  /// Class to provide help method to check if a role act as a redirector.
  /// </summary>
  public class RoleAsRedirector
  {
    /// <summary>
    /// Determines whether [is agent server act as redirector] [the specified bo role].
    /// </summary>
    /// <param name="boRole">The bo role.</param>
    /// <returns>
    ///   <c>true</c> if [is agent server act as redirector] [the specified bo role]; otherwise, <c>false</c>.
    /// </returns>
    public static bool IsAgentServerActAsRedirector(IBORole boRole)
    {
      // An Archiver role always relays video, whatever its configuration.
      if (boRole.RoleType == RoleGuids.Archiver)
      {
        return true;
      }

      // A federation role relays only when its own XML enables redirection mode. This needs
      // SpecificXml to deserialize, and any failure comes from XmlOmnicast.
      if (boRole.RoleType == RoleGuids.OmnicastFederation)
      {
        var xmlOmnicast = XmlOmnicast.Deserialize(boRole.SpecificXml);
        return xmlOmnicast.VideoRedirectionMode;
      }

      return false;
    }

    /// <summary>
    /// Determines whether [is role act as redirector] [the specified bo role].
    /// </summary>
    /// <param name="boRole">The bo role.</param>
    /// <returns>
    ///   <c>true</c> if [is role act as redirector] [the specified bo role]; otherwise, <c>false</c>.
    /// </returns>
    public static bool IsRoleActAsRedirector(IBORole boRole)
    {
      // A role counts as a redirector if either the agent rule or the role server rule matches.
      return IsAgentServerActAsRedirector(boRole) || IsRoleServerActAsRedirector(boRole);
    }

    /// <summary>
    /// Determines whether [is role server act as redirector] [the specified bo role].
    /// </summary>
    /// <param name="boRole">The bo role.</param>
    /// <returns>
    ///   <c>true</c> if [is role server act as redirector] [the specified bo role]; otherwise, <c>false</c>.
    /// </returns>
    public static bool IsRoleServerActAsRedirector(IBORole boRole)
    {
      // An AuxiliaryArchiver role always relays video. Every other role type is reported as not
      // relaying.
      if (boRole.RoleType == RoleGuids.AuxiliaryArchiver)
      {
        return true;
      }

      return false;
    }
  }
}
