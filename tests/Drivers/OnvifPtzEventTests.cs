using System;
using System.Linq;
using System.Net;
using System.Xml.Linq;
using Devices;
using Tests.Onvif;
using UnitDriverCommon;
using Xunit;

namespace Tests.Drivers
{
    /// <summary>
    /// Driver 019 (generic ONVIF): PTZ, lens, image settings and camera events, run from the
    /// example driver host against the OnvifDevice stand-in on 127.0.0.1 (imaging served, a motion
    /// topic listed). Each reply is awaited at most 20 s (HostSession).
    /// </summary>
    public class OnvifPtzEventTests
    {
        private const string Driver = "ONVIFUnitDriver.dll";
        // The GUID the driver makes from the stand-in's MAC (00:11:22:33:44:55).
        private const string Unit = "{00000000-0000-0000-0007-001122334455}";

        private static OnvifDevice StartDevice(int port)
        {
            var device = new OnvifDevice { Imaging = true, ServiceCapabilities = true };
            device.Topics.Add(MotionAlarmTopic());
            device.Start(IPAddress.Loopback, new[] { port });
            return device;
        }

        /// <summary>The VideoSource/MotionAlarm topic as a camera lists it in its event properties.</summary>
        internal static XElement MotionAlarmTopic()
        {
            var tt = OnvifDevice.Tt;
            return new XElement(XName.Get("VideoSource", "http://www.onvif.org/ver10/topics"),
                new XElement("MotionAlarm", new XElement(tt + "MessageDescription", new XAttribute("IsProperty", "true"),
                    new XElement(tt + "Source", new XElement(tt + "SimpleItemDescription", new XAttribute("Name", "Source"), new XAttribute("Type", "tt:ReferenceToken"))),
                    new XElement(tt + "Data", new XElement(tt + "SimpleItemDescription", new XAttribute("Name", "State"), new XAttribute("Type", "xs:boolean"))))));
        }

        /// <summary>Connects and reads the caps; returns the unit's caps.</summary>
        private static EntityCaps Connect(HostSession session, string unit, int port)
        {
            session.Run($"connect {unit} IPv4=127.0.0.1 ControlPort={port} UserName=admin Password=admin ArchiverIPv4=127.0.0.1");
            Assert.Equal(StatusCode.OK, session.Next<OnConnect>("OnConnect").StatusCode);
            session.Run($"caps {unit}");
            var caps = session.Next<OnGetCapabilitiesParams>("OnGetCapabilities", 60);
            Assert.Equal(StatusCode.OK, caps.StatusCode);
            return caps.UnitCaps;
        }

        private static OnCommand Command(HostSession session, string unit, Guid entity, string command)
        {
            session.Run($"command {unit} {entity:B} {command}");
            return session.Next<OnCommand>("OnSendCommand");
        }

        private static Guid Ptz(EntityCaps unit)
        {
            return unit.SubEntities.First(e => e.Type == EntityType.PtzMotor).Guid;
        }

        /// <summary>Waits until the stand-in's state satisfies the check (the driver answers before the camera call ends).</summary>
        private static void Eventually(Func<bool> check)
        {
            var deadline = DateTime.UtcNow.AddSeconds(10);
            while (!check() && DateTime.UtcNow < deadline)
                System.Threading.Thread.Sleep(100);
            Assert.True(check());
        }

        [Fact]
        public void Ptz_moves_continuously_stops_and_stores_and_recalls_a_preset()
        {
            var port = OnvifProxyTests.FreePort();
            using (var device = StartDevice(port))
            using (var session = new HostSession(Driver))
            {
                var ptz = Ptz(Connect(session, Unit, port));

                Assert.Equal(StatusCode.OK, Command(session, Unit, ptz, "StartPanTilt PTZ_PAN_SPEED=50 PTZ_TILT_SPEED=0").StatusCode);
                Eventually(() => device.Moving);
                Assert.Equal(StatusCode.OK, Command(session, Unit, ptz, "StopPanTilt").StatusCode);
                Eventually(() => !device.Moving);

                device.Position = new OnvifDevice.PtzPosition { Pan = 0.5f, Tilt = -0.25f };
                Assert.Equal(StatusCode.OK, Command(session, Unit, ptz, "OnUnitSetPresetPosition PTZ_PRESET_NUMBER=1").StatusCode);
                Eventually(() => device.Presets.Count == 1);
                device.Position = new OnvifDevice.PtzPosition();
                Assert.Equal(StatusCode.OK, Command(session, Unit, ptz, "OnUnitGotoPresetPosition PTZ_PRESET_NUMBER=1").StatusCode);
                Eventually(() => device.Position.Pan == 0.5f && device.Position.Tilt == -0.25f);
            }
        }

        [Fact]
        public void Lens_commands_switch_auto_focus_and_iris_through_the_imaging_service()
        {
            var port = OnvifProxyTests.FreePort();
            using (var device = StartDevice(port))
            using (var session = new HostSession(Driver))
            {
                var ptz = Ptz(Connect(session, Unit, port));

                Command(session, Unit, ptz, $"SpecificCommand Extern_PTZSpecificCommand_Code={(int)PTZSpecificCommandCode.Focus} PTZ_SPECIFIC_CMD_CODE={(int)PTZSpecificCommandCode.AutoFocusOff}");
                Eventually(() => device.FocusMode == "MANUAL");
                Command(session, Unit, ptz, $"SpecificCommand Extern_PTZSpecificCommand_Code={(int)PTZSpecificCommandCode.Iris} PTZ_SPECIFIC_CMD_CODE={(int)PTZSpecificCommandCode.AutoIrisOff}");
                Eventually(() => device.ExposureMode == "MANUAL");

                device.FocusMoving = true;
                Command(session, Unit, ptz, "StopFocus");
                Eventually(() => !device.FocusMoving);
            }
        }

        [Fact]
        public void Motion_pulled_from_the_camera_reaches_the_host_as_an_event()
        {
            var port = OnvifProxyTests.FreePort();
            using (var device = StartDevice(port))
            using (var session = new HostSession(Driver))
            {
                var encoder = Connect(session, Unit, port).SubEntities.First(e => e.Type == EntityType.VideoEncoder).Guid;
                Command(session, Unit, encoder, "OnUnitReady");

                device.RaiseEvent("tns1:VideoSource/MotionAlarm", "Source", "vsrc0", "State", "true");
                var motion = NextEvent(session, EventType.MotionDetected);
                Assert.Equal(encoder, motion.EntityGuid);
                Assert.Equal("on", motion.Params.GetPairOfType(ParameterType.EVENTMOTIONSTATE).Value);
            }
        }

        /// <summary>
        /// The driver's local notification service (port 8082 of ONVIFDriverConfiguration.xml) is
        /// one per process and serves the first driver that connects, so this job runs the example
        /// host in a process of its own, from a copy of the driver whose unit configuration asks
        /// for base notification (ONVIF_EventType).
        /// </summary>
        [Fact]
        public void Motion_pushed_to_the_driver_notification_service_reaches_the_host()
        {
            var port = OnvifProxyTests.FreePort();
            using (var device = StartDevice(port))
            {
                RunBaseNotificationHost(port, lines =>
                {
                    device.NotifyConsumers("tns1:VideoSource/MotionAlarm", "Source", "vsrc0", "State", "true");
                    LineAfter(lines, "<EventType>MotionDetected</EventType>", 0);
                });
            }
        }

        /// <summary>
        /// The camera restarts and has since made and ended one subscription of its own, so the
        /// driver's next renewal fails and it subscribes again under another address; a motion
        /// pushed from that subscription still reaches the host.
        /// </summary>
        [Fact]
        public void Motion_pushed_after_a_failed_renewal_resubscribes_reaches_the_host()
        {
            var port = OnvifProxyTests.FreePort();
            var device = StartDevice(port);
            try
            {
                RunBaseNotificationHost(port, lines =>
                {
                    device.NotifyConsumers("tns1:VideoSource/MotionAlarm", "Source", "vsrc0", "State", "true");
                    LineAfter(lines, "<EventType>MotionDetected</EventType>", 0);

                    device.Dispose();
                    device = StartDevice(port);
                    var pullPoint = Soap(device.BaseAddress + "onvif/event_service", new XElement(OnvifDevice.Tev + "CreatePullPointSubscription"));
                    Soap((string)pullPoint.Descendants(OnvifDevice.Wsa + "Address").First(), new XElement(OnvifDevice.Wsnt + "Unsubscribe"));

                    // The renewal runs within about 10 s; until the new subscription is made, there is no one to push to.
                    var deadline = DateTime.UtcNow.AddSeconds(40);
                    string line = null;
                    while (line == null && DateTime.UtcNow < deadline)
                    {
                        device.NotifyConsumers("tns1:VideoSource/MotionAlarm", "Source", "vsrc0", "State", "true");
                        var next = DateTime.UtcNow.AddSeconds(2);
                        string taken;
                        while (line == null && lines.TryTake(out taken, Math.Max(0, (int)(next - DateTime.UtcNow).TotalMilliseconds)))
                            if (taken.TrimStart().StartsWith("<EventType>MotionDetected</EventType>"))
                                line = taken;
                    }
                    Assert.NotNull(line);
                });
            }
            finally
            {
                device.Dispose();
            }
        }

        /// <summary>A SOAP 1.2 call of the stand-in, as a client of the camera makes it; returns the reply's envelope.</summary>
        private static XElement Soap(string address, XElement request)
        {
            using (var client = new System.Net.WebClient())
            {
                client.Headers[HttpRequestHeader.ContentType] = "application/soap+xml; charset=utf-8";
                return XElement.Parse(client.UploadString(address, new XElement(OnvifDevice.S + "Envelope", new XElement(OnvifDevice.S + "Body", request)).ToString()));
            }
        }

        /// <summary>
        /// Runs the example host (in a process of its own, see above) with base notification, connects it
        /// to the stand-in on port and reads the caps, then runs the steps with the host's output lines.
        /// </summary>
        private static void RunBaseNotificationHost(int port, Action<System.Collections.Concurrent.BlockingCollection<string>> steps)
        {
            using (var folder = new TempFolder())
            {
                var bin = AppDomain.CurrentDomain.BaseDirectory;
                foreach (var file in new[] { "DriverHost.exe", "DriverHost.exe.config", "ONVIFUnitDriver.dll", "ONVIFCommunicationLayer.dll", "OnvifCommon.dll",
                    "OnvifServices.dll", "ONVIFProfileG.dll", "UnitDriverBase.dll", "UnitDriverCommon.dll", "UnitDriversInterfaces.dll", "Cameras.Common.dll",
                    "Cameras.Common.Driver.dll", "Lantedor.Common.dll", "Microsoft.Ccr.Core.dll", "ONVIFDriverConfiguration.xml", "OnvifDiscoveryConfiguration.xml" })
                    System.IO.File.Copy(System.IO.Path.Combine(bin, file), System.IO.Path.Combine(folder.Path, file));
                var units = XDocument.Load(System.IO.Path.Combine(bin, "ONVIFUnitConfiguration.xml"));
                units.Descendants("UnitCapabilitiesConfiguration").First().Element("InternalCapabilities").AddBeforeSelf(
                    new XElement("InternalCapabilities", new XElement("ParamEnum", "ONVIF_EventType"), new XElement("Value", "BaseNotification")));
                units.Save(System.IO.Path.Combine(folder.Path, "ONVIFUnitConfiguration.xml"));

                var start = new System.Diagnostics.ProcessStartInfo("mono", "DriverHost.exe ONVIFUnitDriver.dll")
                {
                    WorkingDirectory = folder.Path, UseShellExecute = false, RedirectStandardInput = true, RedirectStandardOutput = true
                };
                using (var host = System.Diagnostics.Process.Start(start))
                {
                    var lines = new System.Collections.Concurrent.BlockingCollection<string>();
                    host.OutputDataReceived += (sender, e) => { if (e.Data != null) lines.Add(e.Data); };
                    host.BeginOutputReadLine();
                    try
                    {
                        host.StandardInput.WriteLine($"connect {Unit} IPv4=127.0.0.1 ControlPort={port} UserName=admin Password=admin ArchiverIPv4=127.0.0.1");
                        Assert.Contains("<StatusCode>Ok</StatusCode>", LineAfter(lines, "OnConnect:"));
                        host.StandardInput.WriteLine($"caps {Unit}");
                        Assert.Contains("<StatusCode>Ok</StatusCode>", LineAfter(lines, "OnGetCapabilities:"));

                        steps(lines);
                    }
                    finally
                    {
                        host.StandardInput.WriteLine("quit");
                        if (!host.WaitForExit(10000))
                            host.Kill();
                    }
                }
            }
        }

        /// <summary>The line that follows the next line starting with start (or that line itself, offset 0), within 60 s.</summary>
        private static string LineAfter(System.Collections.Concurrent.BlockingCollection<string> lines, string start, int offset = 1)
        {
            var deadline = DateTime.UtcNow.AddSeconds(60);
            string line;
            while (lines.TryTake(out line, Math.Max(0, (int)(deadline - DateTime.UtcNow).TotalMilliseconds)))
            {
                if (line.TrimStart().StartsWith(start))
                    return offset == 0 ? line : lines.Take();
            }
            throw new TimeoutException("No " + start);
        }

        private static OnEvent NextEvent(HostSession session, EventType type)
        {
            var deadline = DateTime.UtcNow.AddSeconds(30);
            while (DateTime.UtcNow < deadline)
            {
                var ev = session.Next<OnEvent>("OnEvent", 30);
                if (ev.EventType == type)
                    return ev;
            }
            throw new TimeoutException("No " + type + " event");
        }
    }
}
