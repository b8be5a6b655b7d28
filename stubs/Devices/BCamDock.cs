// Stands in for a B-Cam docking station (driver 031_BCamUnitDriver): not the vendor's dock, only a
// client on 127.0.0.1 that calls the two SOAP services the driver hosts, the way a dock does when a
// body camera is docked.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Xml.Linq;

namespace Devices
{
    /// <summary>
    /// Devices BCamDock PORT: the driver's web service is http://127.0.0.1:PORT/api/bcamwebservice.asmx.
    /// Dock() runs one docking: GetToken (with Password), RegisterDevice, GetTransferSettings, then for
    /// each recording RegisterFile and, unless the driver reports it already transferred
    /// (Progress 100), Upload to the transfer URL the driver gave, then SyncLogFile. Once started
    /// (unless AutoDock is false) it docks every 10 s until one docking succeeds. Its state: the device ID,
    /// the recordings on the camera, the token and the last device record and transfer URL.
    /// </summary>
    public sealed class BCamDock : IDevice
    {
        private const string Tempuri = "http://tempuri.org/";
        private static readonly XNamespace Tns = Tempuri;
        private static readonly XNamespace Soap = "http://schemas.xmlsoap.org/soap/envelope/";
        private Timer m_timer;
        private int m_docked;

        public BCamDock()
        {
            DeviceId = "BCAM-0001";
            Password = "<DOCK_PASSWORD>";
            Firmware = "1.0.3";
            Recordings = new List<Recording>
            {
                new Recording(new DateTime(2024, 5, 1, 8, 30, 0), ".MP4", Enumerable.Range(0, 3 * 1024 * 1024 / 2).Select(i => (byte)i).ToArray()),
            };
        }

        public string DeviceId { get; set; }
        public string Password { get; set; }
        public string Firmware { get; set; }
        public List<Recording> Recordings { get; private set; }
        public string Token { get; set; }
        public string TransferUrl { get; private set; }
        public Uri WebServiceUri { get; private set; }

        /// <summary>The device record of the last successful RegisterDevice, element name to text.</summary>
        public Dictionary<string, string> Device { get; private set; } = new Dictionary<string, string>();

        public void Start(IPAddress address, int[] ports)
        {
            WebServiceUri = new Uri($"http://{address}:{ports[0]}/api/bcamwebservice.asmx");
            if (AutoDock)
            {
                DockUntilDone();
            }
        }

        /// <summary>Whether Start begins docking every 10 s (true; a test that docks itself sets false).</summary>
        public bool AutoDock { get; set; } = true;

        /// <summary>Docks every 10 s until one docking succeeds (the command-line use).</summary>
        public void DockUntilDone()
        {
            m_timer = new Timer(_ =>
            {
                if (Interlocked.CompareExchange(ref m_docked, 1, 0) != 0) return;
                var done = false;
                try { done = Dock(); } catch (Exception exc) { Console.WriteLine("BCamDock: " + exc.Message); }
                Console.WriteLine("BCamDock: docking " + (done ? "done" : "not done, retrying"));
                if (!done) Interlocked.Exchange(ref m_docked, 0); else m_timer.Change(Timeout.Infinite, Timeout.Infinite);
            }, null, 0, 10000);
        }

        public bool Dock()
        {
            Token = GetToken();
            if (string.IsNullOrEmpty(Token) || RegisterDevice() != "Success" || GetTransferSettings() != "Success")
            {
                return false;
            }
            foreach (var recording in Recordings)
            {
                var file = RegisterFile(recording);
                if ((string)file.Element(Tns + "RegisterFileResult") != "Success")
                {
                    return false;
                }
                recording.UniqueId = (string)file.Element(Tns + "File").Element(Tns + "UniqueID");
                if ((string)file.Element(Tns + "File").Element(Tns + "Progress") != "100" && !Upload(recording))
                {
                    return false;
                }
            }
            return SyncLogFile() == "Success";
        }

        public string GetToken()
        {
            return (string)Call("GetToken", new XElement(Tns + "Password", Password)).Element(Tns + "GetTokenResult");
        }

        public string RegisterDevice()
        {
            var response = Call("RegisterDevice", new XElement(Tns + "Token", Token), new XElement(Tns + "DeviceID", DeviceId),
                new XElement(Tns + "Firmware", Firmware), new XElement(Tns + "DeviceType", "BCam"));
            var device = response.Element(Tns + "ReturnDevice");
            if (device != null)
            {
                Device = device.Elements().ToDictionary(e => e.Name.LocalName, e => e.Value);
            }
            return (string)response.Element(Tns + "RegisterDeviceResult");
        }

        public string GetTransferSettings()
        {
            var response = Call("GetTransferSettings", new XElement(Tns + "Token", Token), new XElement(Tns + "DeviceID", DeviceId));
            var settings = response.Element(Tns + "ReturnTransferSettings");
            if (settings != null)
            {
                TransferUrl = (string)settings.Element(Tns + "URL");
            }
            return (string)response.Element(Tns + "GetTransferSettingsResult");
        }

        /// <summary>The RegisterFileResponse element (RegisterFileResult and File).</summary>
        public XElement RegisterFile(Recording recording)
        {
            return Call("RegisterFile", new XElement(Tns + "Token", Token), new XElement(Tns + "DeviceID", DeviceId),
                new XElement(Tns + "File",
                    new XElement(Tns + "CreationDate", recording.CreationDate.ToString("yyyy-MM-ddTHH:mm:ss", CultureInfo.InvariantCulture)),
                    new XElement(Tns + "FileExtension", recording.Extension)));
        }

        /// <summary>Sends the recording, under the unique ID RegisterFile gave, to the transfer URL.</summary>
        public bool Upload(Recording recording)
        {
            var response = Post(new Uri(TransferUrl), Tempuri + "IFileUploadService/Upload", new XElement(Tns + "UploadRequest",
                new XElement(Tns + "Token", Token), new XElement(Tns + "DeviceID", DeviceId),
                new XElement(Tns + "FileUniqueID", recording.UniqueId), new XElement(Tns + "Stream", Convert.ToBase64String(recording.Data))));
            return (string)response.Element(Tns + "UploadSucceeded") == "true";
        }

        public string SyncLogFile()
        {
            return (string)Call("SyncLogFile", new XElement(Tns + "Token", Token), new XElement(Tns + "DeviceID", DeviceId)).Element(Tns + "SyncLogFileResult");
        }

        /// <summary>Any operation of the web service: its response element.</summary>
        public XElement Call(string operation, params XElement[] parts)
        {
            return Post(WebServiceUri, Tempuri + operation, new XElement(Tns + operation, parts));
        }

        private static XElement Post(Uri uri, string action, XElement body)
        {
            var envelope = new XElement(Soap + "Envelope", new XElement(Soap + "Body", body));
            var bytes = Encoding.UTF8.GetBytes(envelope.ToString(SaveOptions.DisableFormatting));
            var request = (HttpWebRequest)WebRequest.Create(uri);
            request.Method = "POST";
            request.ContentType = "text/xml; charset=utf-8";
            request.Headers["SOAPAction"] = "\"" + action + "\"";
            request.Timeout = 15000;
            using (var stream = request.GetRequestStream())
            {
                stream.Write(bytes, 0, bytes.Length);
            }
            using (var response = (HttpWebResponse)request.GetResponse())
            using (var reader = new StreamReader(response.GetResponseStream()))
            {
                return XDocument.Parse(reader.ReadToEnd()).Root.Element(Soap + "Body").Elements().First();
            }
        }

        public void Dispose()
        {
            m_timer?.Dispose();
        }

        /// <summary>A recording on the docked camera.</summary>
        public sealed class Recording
        {
            public Recording(DateTime creationDate, string extension, byte[] data)
            {
                CreationDate = creationDate;
                Extension = extension;
                Data = data;
            }

            public DateTime CreationDate { get; private set; }
            public string Extension { get; private set; }
            public byte[] Data { get; private set; }
            public string UniqueId { get; set; }
        }
    }
}
