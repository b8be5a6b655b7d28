using System;
using System.Linq;
using Lantedor.Sentinel.Common.XmlBusinessObjects.ExternalSystem;
using Lantedor.Synergis.Routables.Notifications.AccessExtensionNotification;
using Xunit;

namespace Tests.AccessManager
{
    /// <summary>
    /// The Access Manager role's XML, which its extension port-conflict check, its discovery and
    /// the enrolment dialog read: the supported extensions with their ports, and no configuration
    /// at all for a text that cannot be read.
    /// </summary>
    public class RoleXmlTests
    {
        [Fact]
        public void TheSupportedExtensionsAndTheirPortsComeBackFromTheRoleXmlAndAnUnreadableTextGivesNone()
        {
            var vertx = Guid.NewGuid();
            var other = Guid.NewGuid();
            var role = new XmlAccessManager();
            role.SupportedExtensions.Add(new SupportedExtensionInfo { ExtensionType = vertx, Ports = { 4050, 4070 } });
            role.SupportedExtensions.Add(new SupportedExtensionInfo { ExtensionType = other, Ports = { 3001 } });

            var read = XmlAccessManager.Deserialize(role.Serialize());

            Assert.Equal(new[] { vertx, other }, read.SupportedExtensions.Select(e => e.ExtensionType));
            Assert.Equal(new[] { 4050, 4070 }, read.GetExtension(vertx).Ports);
            Assert.Null(read.GetExtension(Guid.NewGuid()));
            // An extension's own configuration (what the role's page edits) reads back alone.
            Assert.Equal(new[] { 3001 }, SupportedExtensionInfo.Deserialize(read.GetExtension(other).Serialize()).Ports);

            Assert.Null(XmlAccessManager.Deserialize("<XmlAccessManager><SupportedExtensions>"));
            Assert.Null(XmlAccessManager.Deserialize(string.Empty));
            Assert.Null(SupportedExtensionInfo.Deserialize("not xml"));
        }
    }
}
