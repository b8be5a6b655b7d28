using UnitDriverCommon;
using Xunit;

namespace Tests.Drivers
{
    /// <summary>
    /// Driver 013 (Dahua/Intelbras, with 005's packetizer): every job goes through the vendor's
    /// native NetSDK (dhnetsdk/dhconfigsdk), which is not here. What runs from the driver host is
    /// the connect job up to the SDK: the host gets the driver's error status for the absent library.
    /// </summary>
    public class DahuaDriverTests
    {
        [Fact]
        public void Connect_without_the_native_NetSDK_fails_with_the_missing_library_named()
        {
            using (var session = new HostSession("DahuaUnitDriver.dll"))
            {
                session.Run("connect - IPv4=127.0.0.1 ControlPort=37777 UserName=admin Password=admin Manufacturer=Dahua ModelName=Dahua");
                var reply = session.Next<OnConnect>("OnConnect");
                Assert.Equal(StatusCode.UnknownError, reply.StatusCode);
                Assert.Contains("dhnetsdk", reply.StatusDetails);
            }
        }
    }
}
