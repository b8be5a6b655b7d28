/*
 * Carries the VertX message calls of one extension over its communication client. Init attaches
 * the client, checks that the unit answers and then hands over to the extension. The client's
 * Disconnected event, Terminate and Dispose clear the connected flag that IsConnected reads. It
 * also offers a wait for a chain's board to come back (armed by PrepareWaitOnInterfaceReset,
 * released by OnInterfaceStatusUpdated, awaited by WaitOnInterfaceReset), plus interface discovery
 * and card-file pass-throughs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using Lantedor.AccessControl.Extensions.HID.VertX.Common.Builder;
using Lantedor.AccessControl.Extensions.HID.VertX.Common.Enumerations;
using Lantedor.AccessControl.Extensions.HID.VertX.DataModel.Api;
using Lantedor.AccessControl.Extensions.HID.VertX.DataModel.Device_Configuration;
using Lantedor.AccessControl.Extensions.HID.VertX.DataModel.Responses;
using Lantedor.AccessControl.Extensions.HID.VertX.Interfaces.FS;

namespace Lantedor.AccessControl.Extensions.HID.VertX.Secure.Api
{
    /// <summary>
    /// The VertX calls of one secure-mode extension, sent on its communication client: set up once
    /// the client is connected (Init), ended by Terminate or a lost connection.
    /// </summary>
    public class VertXApiWrapper : VertXApiBase
    {
        /// <summary>
        /// One reset event per chain, guarded by locking the dictionary itself.
        /// </summary>
        private readonly Dictionary<int, ManualResetEventSlim> m_interfaceResets = new Dictionary<int, ManualResetEventSlim>();
        private ICommunicationClient m_client;
        /// <summary>
        /// Volatile, so writes from Init, Terminate and the disconnect handler are seen by
        /// IsConnected on any thread.
        /// </summary>
        private volatile bool m_connected;

        public VertXApiWrapper(Extension extension)
        {
            Extension = extension;
        }

        /// <summary>A connection that could not be set up, with the enrolment error it gives.</summary>
        public event VoidDelegate<VertXApiWrapper, VertXManualEnrollmentErrors> ConnectionError;

        public Extension Extension { get; private set; }

        public override bool IsConnected => m_connected && !IsDisposed;

        public override string ShortMacAddress => Extension.ShortMac;

        /// <summary>Secure-mode units take the remote syslog setting from firmware 3.0 on.</summary>
        public static bool IsRemoteSyslogSupported(Version firmwareVersion)
        {
            // Example: 2.9 gives false, while 3.0 and 3.0.1 give true; a null version gives false.
            return firmwareVersion != null && firmwareVersion >= new Version(3, 0);
        }

        public static VertXResponse GetVertXResponse(string message)
        {
            return VertXResponse.Parse(message);
        }

        /// <summary>
        /// Starts the calls on a connected client: the unit is asked to send its events (message
        /// 0060), then the extension's initialization runs on it.
        /// </summary>
        public async Task Init(string macAddress, IPEndPoint endPoint, VoidDelegate<bool, int, string[]> progress, ICommunicationClient client, CancellationToken token)
        {
            token.ThrowIfCancellationRequested();
            // The handler is attached and the flag set before the first call, so IsConnected reads
            // true while the call is sent and a drop during it clears the flag.
            m_client = client;
            m_client.Disconnected += OnClientDisconnected;
            m_connected = true;
            progress(false, 2382, new[] { macAddress, endPoint.ToString() });
            var response = Call("0060");
            // A missing response type counts as a failed connection: the flag is cleared,
            // ConnectionError is raised and the extension's connection step does not run. The
            // client and its handler stay attached.
            if (response.ResponseType == null)
            {
                m_connected = false;
                ConnectionError?.Invoke(this, VertXManualEnrollmentErrors.Connection_Failure);
                return;
            }
            // The token is checked only at entry and is passed on here.
            await Extension.OnVertXConnected(token);
        }

        public void Terminate()
        {
            m_connected = false;
            // Calling Terminate twice does no harm, because removing a handler that is not
            // attached does nothing.
            if (m_client != null)
                m_client.Disconnected -= OnClientDisconnected;
        }

        public override string SendVertXCommand(string command)
        {
            // Before Init, the extension's own client is used. With neither client, an empty
            // string comes back instead of a failure. The connected flag is not checked.
            var client = m_client ?? Extension.CommunicationClient;
            if (client == null)
                return string.Empty;
            return client.SendVertXCommand(command);
        }

        public override bool QueryExistingInterfaces(GatewayInfo gatewayInfo, out DiscoverInterfaces discoverInterfaces, out VertXError error)
        {
            discoverInterfaces = new InterfaceDiscoverer(this).QueryExistingInterfaces(gatewayInfo.BoardType == BoardType.EdgeEvo);
            // A null discovery result is the only failure here, reported as UnitNotConnected.
            error = discoverInterfaces == null ? new VertXError(VertXManualEnrollmentErrors.UnitNotConnected, "Not connected") : null;
            return discoverInterfaces != null;
        }

        public override bool BuildInterfaces(GatewayInfo gatewayInfo, out DiscoverInterfaces discoverInterfaces, out VertXError error)
        {
            IEnumerable<InterfaceDiscoverer.DiscoverInterfacesOutcome> outcome;
            discoverInterfaces = new InterfaceDiscoverer(this).DiscoverInterfaces(gatewayInfo.BoardType == BoardType.EdgeEvo, out outcome);
            var failed = outcome.FirstOrDefault(o => o.Code == InterfaceDiscoverer.DiscoverInterfacesOutcomeCode.Fail || o.Code == InterfaceDiscoverer.DiscoverInterfacesOutcomeCode.Timedout);
            // Example: a discovery result with one outcome marked Timedout and message M gives an
            // ErrorRetrievingGatewayInformation error with M and returns false. A null result with
            // no such outcome uses the text Not connected.
            error = discoverInterfaces == null || failed != null
                ? new VertXError(VertXManualEnrollmentErrors.ErrorRetrievingGatewayInformation, failed?.Message ?? "Not connected")
                : null;
            return error == null;
        }

        public InputStatusResponse QueryInputStatus(int interfaceId)
        {
            // Narrows the id to byte to use the byte overload; ids above 255 do not fit.
            return QueryInputStatus((byte)interfaceId);
        }

        /// <summary>The analog value of a reader port (message 0017).</summary>
        public ReadA2DResponse QueryA2D(int interfaceId, ushort address)
        {
            // A response of any other type gives null.
            return Call("0017", interfaceId, address) as ReadA2DResponse;
        }

        /// <summary>How long a relay stays energised when pulsed (message 0091).</summary>
        public int SetLocalRelayTimer(int relayId, int periodInMs)
        {
            return Result(Call("0091", relayId, periodInMs));
        }

        public void OnInterfaceStatusUpdated(byte interfaceId, bool online)
        {
            ManualResetEventSlim reset;
            lock (m_interfaceResets)
                m_interfaceResets.TryGetValue(0, out reset);
            // Only an online update releases a waiter; an offline one leaves it armed.
            if (online)
                reset?.Set();
        }

        public void OnTaskRestarted(GatewayTask task)
        {
            Extension.Logger.TraceDebug($"Task {task} restarted on {ShortMacAddress}");
        }

        /// <summary>Arms the wait for a board of the chain to come back (call before the action that resets it).</summary>
        public void PrepareWaitOnInterfaceReset(int chain)
        {
            lock (m_interfaceResets)
                m_interfaceResets[chain] = new ManualResetEventSlim(false);
        }

        public bool WaitOnInterfaceReset(int chain, int timeoutMilliseconds)
        {
            ManualResetEventSlim reset;
            lock (m_interfaceResets)
                m_interfaceResets.TryGetValue(chain, out reset);
            // Returns false when the chain was never armed or the timeout passes first. Once
            // released, the event stays set, so later waits return true at once until the chain is
            // armed again.
            return reset != null && reset.Wait(timeoutMilliseconds);
        }

        public int BuildCards(IVertXCardBuilder cardBuilder, string folder, string inputFile, string identFile, string accessFile, string formatFile, string cardSetFile, string logFile, int logLevel)
        {
            return cardBuilder.BuildCards(folder, inputFile, identFile, accessFile, formatFile, cardSetFile, logFile, logLevel);
        }

        public Task<int> DumpCardFile(IVertXCardBuilder cardBuilder, string folder, string identFile, string accessFile, string formatFile, string cardSetFile, string outputFile, string logFile, int logLevel)
        {
            // Unlike BuildCards, runs the builder on the thread pool and gives its result through
            // the task.
            return Task.Run(() => cardBuilder.DumpCards(folder, identFile, accessFile, formatFile, cardSetFile, outputFile, logFile, logLevel));
        }

        public override void Dispose()
        {
            // Terminate runs first, so the flag is cleared and the handler detached before the
            // base is disposed.
            Terminate();
            base.Dispose();
        }

        private void OnClientDisconnected(object sender, EventArgs<string> e)
        {
            // Only clears the flag; ConnectionError is not raised and m_client stays set.
            m_connected = false;
        }
    }
}
