/*
 * Runs the body-camera unit driver through a HostSession, which sends text commands and waits for
 * the matching callback, while a test dock started on loopback makes the dock-side SOAP calls to
 * the services the driver hosts. Each test calls Connect first; the user name it passes fixes the
 * unit GUID. Most tests then link the dock's device id to that unit through setconfig, and only a
 * linked device holding a valid token gets Success from the dock calls. The using blocks dispose
 * the session and dock, so each test starts with a fresh driver and listener.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using Devices;
using UnitDriverBase;
using UnitDriverCommon;
using Xunit;

namespace Tests.Drivers
{
    /// <summary>
    /// Driver 031 (B-Cam body cameras): Connect makes the driver host its two SOAP services on the
    /// port BCamDriverConfiguration.xml fixes (8031) at the connect's archiver address, and the
    /// BCamDock stand-in calls them on 127.0.0.1 as a dock does. Each reply is awaited at most
    /// 20 s (HostSession); each dock call times out after 15 s.
    /// </summary>
    public class BCamDriverTests
    {
        private const string Driver = "BCamUnitDriver.dll";
        private const int Port = 8031;
        private const string User = "officer1";
        /// <summary>
        /// Derived from the user name in the same way Connect checks it, so tests that connect as
        /// User can address the unit without reading the OnConnect reply.
        /// </summary>
        private static readonly string UnitGuid = CommonGuidHelpers.GenerateGuidFromString(User, 140).ToString("B");

        private static BCamDock StartDock()
        {
            // With AutoDock off, the tests call GetToken, RegisterDevice, Dock or Upload
            // themselves and choose when each happens.
            var dock = new BCamDock { AutoDock = false };
            // The dock is given the same port the driver's services listen on, so its calls only
            // succeed once Connect has made the driver host them.
            dock.Start(IPAddress.Loopback, new[] { Port });
            return dock;
        }

        private static void Connect(HostSession session, string user = User)
        {
            // The unit field is "-" because no unit exists yet; the OnConnect reply carries the
            // GUID of the unit the connect created.
            session.Run($"connect - UserName={user} ArchiverIPv4=127.0.0.1 ModelName=BCam");
            string unitGuid;
            Assert.Equal(StatusCode.OK, session.Next<OnConnect>("OnConnect", out unitGuid).StatusCode);
            // Checking the GUID against the one derived from the user name means a different user
            // gives a different unit, which the linking test relies on.
            Assert.Equal(CommonGuidHelpers.GenerateGuidFromString(user, 140).ToString("B"), unitGuid);
        }

        private static OnSetConfigParams Link(HostSession session, string unitGuid, string deviceId)
        {
            // The unit GUID is passed both as the unit and as the entity, so the linked device id
            // is set on the unit itself.
            session.Run($"setconfig {unitGuid} {unitGuid} UnitSpecific_LinkedDeviceId={deviceId}");
            // The reply is returned unchecked because the linking test expects InvalidConfig for a
            // device that is already linked elsewhere.
            return session.Next<OnSetConfigParams>("OnSetConfig");
        }

        [Fact]
        public void Connect_hosts_the_dock_services_and_GetToken_checks_the_dock_password()
        {
            using (var session = new HostSession(Driver))
            using (var dock = StartDock())
            {
                Connect(session);

                // A token is 30 characters long, and each call returns a different one.
                Assert.Equal(30, dock.GetToken().Length);
                Assert.NotEqual(dock.GetToken(), dock.GetToken());

                // With a wrong dock password GetToken still answers, but with an empty string
                // instead of a token.
                dock.Password = "wrong";
                Assert.Equal(string.Empty, dock.GetToken());
            }
        }

        [Fact]
        public void Connect_without_a_user_name_fails()
        {
            using (var session = new HostSession(Driver))
            {
                // Without UserName the driver refuses the connect with UnknownError and a fixed
                // detail text.
                session.Run("connect - ArchiverIPv4=127.0.0.1 ModelName=BCam");
                var reply = session.Next<OnConnect>("OnConnect");
                Assert.Equal(StatusCode.UnknownError, reply.StatusCode);
                Assert.Equal("Bcam username is empty", reply.StatusDetails);
            }
        }

        [Fact]
        public void Capabilities_report_the_user_name_and_a_video_notifier()
        {
            using (var session = new HostSession(Driver))
            {
                Connect(session);
                session.Run($"caps {UnitGuid}");
                var caps = session.Next<OnGetCapabilitiesParams>("OnGetCapabilities");
                Assert.Equal(StatusCode.OK, caps.StatusCode);
                // Single also asserts that the capabilities hold exactly one user name parameter.
                Assert.Equal(User, caps.UnitCaps.Params.Single(p => p.ParamEnum == ParameterType.BCD_USERNAME).Value);
                // The predicate is always true, so this only asserts that the VideoNotifier list
                // is not empty.
                Assert.Contains(caps.UnitCaps.GetSubEntityCapsList(EntityType.VideoNotifier), e => true);
            }
        }

        [Fact]
        public void SetConfig_links_a_device_to_one_unit_only_and_only_a_linked_device_with_a_token_registers()
        {
            using (var session = new HostSession(Driver))
            using (var dock = StartDock())
            {
                Connect(session);
                // The token is valid here, so InvalidDeviceID comes from the device not being
                // linked yet.
                dock.Token = dock.GetToken();
                Assert.Equal("InvalidDeviceID", dock.RegisterDevice());

                Assert.Equal(StatusCode.OK, Link(session, UnitGuid, dock.DeviceId).StatusCode);
                // Once the device is linked, registration succeeds and the dock holds the device
                // fields sent back by the driver.
                Assert.Equal("Success", dock.RegisterDevice());
                Assert.Equal(dock.DeviceId, dock.Device["DeviceID"]);
                Assert.Equal(dock.Firmware, dock.Device["Firmware"]);
                Assert.Equal("10154", dock.Device["PrimaryKeyID"]);
                Assert.Equal("Resolution1280x720P60", dock.Device["RecordingMode"]);

                // A second connect under another user creates a second unit in the same session;
                // linking the same device to it gets InvalidConfig, so a device stays with one
                // unit.
                Connect(session, "officer2");
                var other = CommonGuidHelpers.GenerateGuidFromString("officer2", 140).ToString("B");
                Assert.Equal(StatusCode.InvalidConfig, Link(session, other, dock.DeviceId).StatusCode);

                // Even for a linked device, a token the driver never issued fails both
                // RegisterDevice and SyncLogFile.
                dock.Token = "not-a-token";
                Assert.Equal("InvalidToken", dock.RegisterDevice());
                Assert.Equal("InvalidToken", dock.SyncLogFile());
            }
        }

        [Fact]
        public void A_docking_uploads_each_recording_the_unit_reports_it_and_a_second_docking_skips_it()
        {
            using (var session = new HostSession(Driver))
            using (var dock = StartDock())
            {
                Connect(session);
                Assert.Equal(StatusCode.OK, Link(session, UnitGuid, dock.DeviceId).StatusCode);
                var recording = dock.Recordings.Single();
                // path stays null until the import event arrives, so finally deletes only a file
                // the driver actually wrote.
                string path = null;
                try
                {
                    // Dock returns true when the docking went through; TransferUrl is the upload
                    // address the driver gave the dock, on the loopback service port.
                    Assert.True(dock.Dock());
                    Assert.Equal($"http://127.0.0.1:{Port}/api/FileUploadService.svc", dock.TransferUrl);

                    string unitGuid;
                    // Each uploaded recording ends in a VideoImport event for the unit, carrying
                    // the saved file path and the user name as camera id.
                    var imported = session.Next<OnEvent>("OnEvent", out unitGuid);
                    Assert.Equal(UnitGuid, unitGuid);
                    Assert.Equal(EventType.VideoImport, imported.EventType);
                    path = imported.Params.Single(p => p.ParamEnum == ParameterType.VideoFilePath).Value;
                    Assert.Equal(User, imported.Params.Single(p => p.ParamEnum == ParameterType.CameraId).Value);
                    // The saved file keeps the recording's name, sits in a folder named after the
                    // user, and holds the recording's exact bytes.
                    Assert.Equal("BCAM-0001 - 2024-05-01-08-30-00.MP4", Path.GetFileName(path));
                    Assert.Equal(User, Path.GetFileName(Path.GetDirectoryName(path)));
                    Assert.Equal(recording.Data, File.ReadAllBytes(path));

                    // Registering the same recording again returns it as complete, with progress
                    // 100 and the full size already transferred, so a second docking has nothing
                    // to upload.
                    var again = dock.RegisterFile(recording);
                    XNs(again, "File", "Progress", "100");
                    XNs(again, "File", "TransferredFileSize", recording.Data.Length.ToString());
                }
                finally
                {
                    // The driver writes to a real folder, so the file is deleted even when an
                    // assertion above fails.
                    if (path != null) File.Delete(path);
                }
            }
        }

        [Fact]
        public void Upload_refuses_a_file_name_leading_out_of_the_unit_folder_and_an_unlinked_device()
        {
            using (var session = new HostSession(Driver))
            using (var dock = StartDock())
            {
                Connect(session);
                Assert.Equal(StatusCode.OK, Link(session, UnitGuid, dock.DeviceId).StatusCode);
                // GetTransferSettings answers Success only for a linked device that holds a valid
                // token.
                dock.Token = dock.GetToken();
                Assert.Equal("Success", dock.GetTransferSettings());
                var recording = dock.Recordings.Single();

                // A unique id starting with "../" would put the file outside the user's folder, so
                // Upload is refused.
                recording.UniqueId = "../escape.MP4";
                Assert.False(dock.Upload(recording));

                // Disconnecting the unit unlinks the device: a well-formed name is refused too,
                // and transfer settings then answer InvalidDeviceID.
                session.Run($"disconnect {UnitGuid}");
                session.Next<ResponseParams>("OnDisconnect");
                recording.UniqueId = "BCAM-0001 - late.MP4";
                Assert.False(dock.Upload(recording));
                Assert.Equal("InvalidDeviceID", dock.GetTransferSettings());
            }
        }

        private static void XNs(System.Xml.Linq.XElement response, string element, string child, string expected)
        {
            // Response elements are in the service namespace; a missing element makes the chained
            // Element call throw instead of failing the comparison.
            System.Xml.Linq.XNamespace tns = "http://tempuri.org/";
            Assert.Equal(expected, (string)response.Element(tns + element).Element(tns + child));
        }
    }
}
