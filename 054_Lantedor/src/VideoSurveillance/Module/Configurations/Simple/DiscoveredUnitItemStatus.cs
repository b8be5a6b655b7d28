using Lantedor.Synergis.Common.Enumerations;

namespace Lantedor.VideoSurveillance.Module.Configurations.Simple
{
   /// <summary>
   /// List of status for the discovered units
   /// </summary>
   public enum DiscoveredUnitItemStatus
   {
       /// <summary>
       /// New unknown unit (not in the directory nor the flyout)
       /// </summary>
       [EnumerationAttribute(ResourceId = 4337)]
       New = 5,
       /// <summary>
       /// Unit in the flyout not in the directory
       /// </summary>
       [EnumerationAttribute(ResourceId = 7317)]
       Adding = 1,
       /// <summary>
       /// Unit added
       /// </summary>
       [EnumerationAttribute(ResourceId = 110)]
       Added = 0,
       /// <summary>
       /// Unit with an existing access point in the Directory
       /// </summary>
       [EnumerationAttribute(ResourceId = 7319)]
       AlreadyAdded = 2,
       /// <summary>
       /// Unit already selected, new unit without any access point in the directory
       /// </summary>
       [EnumerationAttribute(ResourceId = 15)]
       Manual = 6,
       /// <summary>
       /// The directory couldn't connect to the video unit with the flyout credential.
       /// </summary>
       [EnumerationAttribute(ResourceId = 7322)]
       InvalidCredentials = 4,
       /// <summary>
       /// The client application cannot connect to the directory.
       /// </summary>
       [EnumerationAttribute(ResourceId = 1307)]
       Error = 3,
       /// <summary>
       /// The unit is offline
       /// </summary>
       [EnumerationAttribute(ResourceId = 4543)]
       Offline = 7,
       /// <summary>
       /// No license to add the unit in the directory.
       /// </summary>
       [EnumerationAttribute(ResourceId = 2525)]
       LicenseError = 8,
   }
}
