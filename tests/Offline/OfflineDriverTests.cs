/*
 * Drives the Offline unit driver through a HostSession by sending the text commands a script would
 * send and then reading the typed replies back in order with Next. Connect is shared by all three
 * classes: it sends a connect command, waits for OnConnect, fails the test unless the status is
 * OK, and returns the unit guid that later commands are addressed to. Each test owns a TempFolder
 * and a session in using blocks, so both are disposed even when an assertion fails. The import
 * tests send OnUnitReady before writing files into the watched folder, then wait for an OnEvent
 * using the larger wait argument 60.
 */
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using UnitDriverCommon;
using Xunit;

namespace Tests.Offline
{
    /// <summary>
    /// The Offline driver's jobs, run from the example driver host as a script would.
    /// </summary>
    public class OfflineDriverTests
    {
        /// <summary>
        /// The driver assembly that every HostSession in this file loads; the other two test
        /// classes reuse it through this constant.
        /// </summary>
        public const string Driver = "OfflineUnitDriver.dll";

        /// <summary>
        /// The model defaults to a quoted value so that "Network Share" travels as one argument
        /// despite its space. The path is inserted unquoted.
        /// </summary>
        public static string Connect(HostSession session, string unitName, string path, string model = "\"Network Share\"")
        {
            session.Run($"connect - ModelName={model} UnitName={unitName} Path={path}");
            string unitGuid;
            // Next takes the next reply named OnConnect, and this overload also hands out the guid
            // the driver assigned to the unit.
            var reply = session.Next<OnConnect>("OnConnect", out unitGuid);
            Assert.Equal(StatusCode.OK, reply.StatusCode);
            return unitGuid;
        }

        [Fact]
        public void Connect_accepts_a_writable_folder_under_a_guid_made_from_the_unit_name()
        {
            using (var folder = new TempFolder())
            using (var session = new HostSession(Driver))
            {
                var unitGuid = Connect(session, "camera-7", folder.Path);

                // The expected guid is derived here independently of the driver. MD5 is taken over
                // the UTF-16LE bytes of "camera-7", giving 16 bytes. Skip(10) keeps the last 6,
                // which format as 12 lowercase hex digits and fill the last group. The first four
                // groups are fixed, so two unit names differ only in that final group.
                var hash = MD5.Create().ComputeHash(System.Text.Encoding.Unicode.GetBytes("camera-7"));
                var expected = "{00000000-0000-0000-0086-" + string.Concat(hash.Skip(10).Select(b => b.ToString("x2"))) + "}";
                Assert.Equal(expected, unitGuid);
                // Connecting leaves nothing behind in the folder. Ping_checks_the_folder_again
                // relies on this, because it deletes the folder non-recursively.
                Assert.Empty(Directory.GetFiles(folder.Path));
            }
        }

        [Fact]
        public void Connect_refuses_a_missing_folder_and_a_model_other_than_a_share()
        {
            using (var folder = new TempFolder())
            using (var session = new HostSession(Driver))
            {
                // The path points to a subfolder that does not exist, so the connect is refused.
                session.Run($"connect - ModelName=\"Network Share\" UnitName=a Path={folder.Path}/missing");
                Assert.Equal(StatusCode.PathNotFoundOrAccessDenied, session.Next<OnConnect>("OnConnect").StatusCode);

                // The folder exists but the model is FTP. This is refused with the same status as
                // a missing folder, so the status alone cannot tell the two causes apart.
                session.Run($"connect - ModelName=FTP UnitName=b Path={folder.Path}");
                Assert.Equal(StatusCode.PathNotFoundOrAccessDenied, session.Next<OnConnect>("OnConnect").StatusCode);
            }
        }

        [Fact]
        public void Ping_checks_the_folder_again()
        {
            using (var folder = new TempFolder())
            using (var session = new HostSession(Driver))
            {
                var unitGuid = Connect(session, "pinged", folder.Path);
                // The unit guid is given twice as the command's addresses. A ping reply arrives
                // under the name OnSendCommand, not OnUnitPing.
                session.Run($"command {unitGuid} {unitGuid} OnUnitPing");
                Assert.Equal(StatusCode.OK, session.Next<OnCommand>("OnSendCommand").StatusCode);

                // Directory.Delete without the recursive flag only succeeds on an empty folder,
                // which this one is because connect wrote nothing.
                Directory.Delete(folder.Path);
                session.Run($"command {unitGuid} {unitGuid} OnUnitPing");
                // The same ping now fails, which shows the driver checks the path on every ping
                // rather than only once at connect.
                Assert.Equal(StatusCode.PathNotFoundOrAccessDenied, session.Next<OnCommand>("OnSendCommand").StatusCode);
            }
        }
    }

    public class OfflineVideoImportTests
    {
        [Fact]
        public void A_finished_video_file_is_reported_with_its_path_and_camera()
        {
            using (var folder = new TempFolder())
            using (var session = new HostSession(OfflineDriverTests.Driver))
            {
                var unitGuid = OfflineDriverTests.Connect(session, "lobby", folder.Path);
                // The unit is made ready before any file appears. The second address is "-" here,
                // whereas the ping used the guid.
                session.Run($"command {unitGuid} - OnUnitReady");
                // The non-video file is written first. If it produced an event, the first OnEvent
                // would name notes.txt and the path assertion below would fail.
                File.WriteAllBytes(Path.Combine(folder.Path, "notes.txt"), new byte[100]);
                File.WriteAllBytes(Path.Combine(folder.Path, "clip.mp4"), new byte[1000]);

                var import = session.Next<OnEvent>("OnEvent", 60);
                Assert.Equal(EventType.VideoImport, import.EventType);
                // The event reports the full path of the file, and the unit name "lobby" as the
                // camera id.
                Assert.Equal(Path.Combine(folder.Path, "clip.mp4"), import.Params[ParameterType.VideoFilePath].Value);
                Assert.Equal("lobby", import.Params[ParameterType.CameraId].Value);
                // Parameter values are compared as strings, so the completed transfer flag arrives
                // as "true".
                Assert.Equal("true", import.Params[ParameterType.VideoTransferComplete].Value);
            }
        }
    }

    public class OfflineSetConfigTests
    {
        [Fact]
        public void SetConfig_moves_the_watch_to_the_new_folder_and_sets_the_date_flag()
        {
            using (var folder = new TempFolder())
            using (var other = new TempFolder())
            using (var session = new HostSession(OfflineDriverTests.Driver))
            {
                var unitGuid = OfflineDriverTests.Connect(session, "dock", folder.Path);
                // Run sends both commands in order: the watch starts on the first folder, and
                // setconfig then moves it to the second folder and sets the date flag.
                session.Run($"command {unitGuid} - OnUnitReady",
                            $"setconfig {unitGuid} - FileTargetPath={other.Path} AssumeVideoDateAsLocal=true");
                Assert.Equal(StatusCode.OK, session.Next<OnSetConfigParams>("OnSetConfig").StatusCode);

                // The file is only written after the OK reply, and only in the new folder, so an
                // event can only come from the moved watch.
                File.WriteAllBytes(Path.Combine(other.Path, "late.avi"), new byte[1000]);
                var import = session.Next<OnEvent>("OnEvent", 60);
                Assert.Equal(Path.Combine(other.Path, "late.avi"), import.Params[ParameterType.VideoFilePath].Value);
                // The flag set through setconfig is carried on every later import event.
                Assert.Equal("true", import.Params[ParameterType.AssumeVideoDateAsLocal].Value);
            }
        }

        [Fact]
        public void A_setting_the_unit_cannot_read_comes_back_as_an_error_in_the_reply()
        {
            using (var folder = new TempFolder())
            using (var session = new HostSession(OfflineDriverTests.Driver))
            {
                var unitGuid = OfflineDriverTests.Connect(session, "bad", folder.Path);
                // "perhaps" is not a boolean value, so reading the setting fails.
                session.Run($"setconfig {unitGuid} - AssumeVideoDateAsLocal=perhaps");
                var reply = session.Next<OnSetConfigParams>("OnSetConfig");
                Assert.Equal(StatusCode.UnknownError, reply.StatusCode);
                // The failure comes back inside the reply rather than ending the session. It
                // appears as UnknownError, with the exception type named in StatusDetails.
                Assert.Contains("FormatException", reply.StatusDetails);
            }
        }
    }
}
