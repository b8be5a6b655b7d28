/*
 * Finds which interface boards are reachable behind a VertX controller, using two separate routes
 * that both produce a DiscoverInterfaces result. The first route asks the controller to scan its
 * RS-485 chains; the raw replies are parsed, merged into one result, and each chain gets a success
 * or failure outcome. The second route polls the input status of each interface module already
 * linked to the unit in the datastore, and keeps those that report Online. Both routes return null
 * at once if the wrapper is offline or disposed, and both can block for a configured delay on Edge
 * Evo units while boards come up.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;

using Lantedor.AccessControl.Extensions.HID.VertX.DataModel.Device_Configuration;
using Lantedor.AccessControl.Extensions.HID.VertX.DataModel.Responses;
using Lantedor.AccessControl.Extensions.HID.VertX.Secure.Interop;
using Lantedor.Diagnostics.Logging;
using Lantedor.Sentinel.DeviceExtension;
using Lantedor.Synergis.Common.Interfaces;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;

namespace Lantedor.AccessControl.Extensions.HID.VertX.Secure.Api
{
    /// <summary>
    /// Relies on the shared VertXApiWrapper for its connection state, logger, MAC address and the
    /// interface-reset wait helpers, so calls are only meaningful while that wrapper is connected.
    /// </summary>
    internal class InterfaceDiscoverer
    {
        #region Variables

        /// <summary>
        /// Owning wrapper, set once in the constructor; every property and call here goes through
        /// it.
        /// </summary>
        private readonly VertXApiWrapper Home;

        #endregion

        #region Properties

        private ILogger Logger => Home.Extension.Logger;

        private string ShortMac => Home.Extension.ShortMac;

        #endregion

        #region Constructor

        internal InterfaceDiscoverer(VertXApiWrapper home)
        {
            Home = home;
        }

        #endregion

        #region NonNative SDK functionality

        /// <summary>
        /// Returns null with a single failed outcome when offline, instead of throwing. Otherwise
        /// it runs one chain scan. On Edge Evo units that return no boards, it keeps rescanning in
        /// 5-second waits, with at most DiscoveryDelay/5000 rescans. With a 12 s delay, 12000/5000
        /// = 2 extra scans. With a delay under 5 s the count is 0, but the loop still rescans once
        /// before it breaks.
        /// </summary>
        internal DiscoverInterfaces DiscoverInterfaces(bool isEdgeEvoContext, out IEnumerable<DiscoverInterfacesOutcome> outcome)
        {
            if (!Home.IsConnected || Home.IsDisposed)
            {
                // Do not want to throw out of here since if not connected this is happening just to check whether any interfaces have been
                // added or removed
                outcome = new List<DiscoverInterfacesOutcome> { new DiscoverInterfacesOutcome
                                                                    {
                                                                        Chain = 0,
                                                                        Code = DiscoverInterfacesOutcomeCode.Fail,
                                                                        Message = "Not connected or disposed"
                                                                    }
                };
                return null;
            }

            // Item1 is the merged board list and Item2 holds the per-chain outcomes; both come
            // from the private overload below.
            Tuple<DiscoverInterfaces, IEnumerable<DiscoverInterfacesOutcome>> discoveryResult = DiscoverInterfaces(isEdgeEvoContext);

            TimeSpan discoveryDelay = VertXConfiguration.Config.DiscoveryDelay;

            // Send the initial delay for DiscoverInterfaces.
            if (isEdgeEvoContext && !discoveryResult.Item1.InterfaceBoards.Any() && discoveryDelay > TimeSpan.Zero)
            {
                const int pingMessageTimeout = 5000;
                int retryCount = (int)discoveryDelay.TotalMilliseconds / pingMessageTimeout;
                while (!discoveryResult.Item1.InterfaceBoards.Any())
                {
                    Logger.TraceDebug($"{nameof(DiscoverInterfaces)} [{ShortMac}]: Edge Evo EH-400 unit detected. Sleeping for {discoveryDelay} before getting the interface information...");
                    // The wait is armed before the blocking wait on interface 0, so a reset signal
                    // that arrives in between is not missed; the wait returns after at most
                    // pingMessageTimeout ms.
                    Home.PrepareWaitOnInterfaceReset(0);
                    Home.WaitOnInterfaceReset(0, pingMessageTimeout);
                    discoveryResult = DiscoverInterfaces(true);
                    retryCount--;
                    // Checked after the decrement, so the loop always performs at least one
                    // rescan, even when retryCount starts at zero.
                    if (retryCount <= 0)
                    {
                        break;
                    }
                }
            }

            // Only the outcomes of the last scan are reported; those of earlier empty scans are
            // discarded.
            outcome = discoveryResult.Item2;
            return discoveryResult.Item1;
        }

        /// <summary>
        /// Scans chain 0 only for Edge Evo, or chains 0 and 1 otherwise, and builds one outcome per
        /// scanned chain. A chain whose raw reply is empty, "0" or "-1502" is skipped and its
        /// outcome stays Unknown. Boards from successfully parsed replies are merged into one
        /// result.
        /// </summary>
        private Tuple<DiscoverInterfaces, IEnumerable<DiscoverInterfacesOutcome>> DiscoverInterfaces(bool isEdgeEvoContext)
        {
            DateTime start = DateTime.UtcNow;

            // When our EH-500 connected to an expansion boards, we make the request of its expansion boards.

            int nbOfRS485Chain = 1;

            if (isEdgeEvoContext)
            {
                nbOfRS485Chain = 0;
            }

            // Outcomes are pre-created for every chain so the Single lookups below always find
            // exactly one entry per chain number.
            var outcomes = new List<DiscoverInterfacesOutcome>(nbOfRS485Chain + 1);
            for (byte i = 0; i < (nbOfRS485Chain + 1); i++)
            {
                outcomes.Add(new DiscoverInterfacesOutcome { Chain = i });
            }

            // Starts empty, so a scan where every chain is skipped still returns a non-null object
            // with no boards.
            var discoveryResult = new DiscoverInterfaces(string.Empty);

            for (byte chain = 0; chain <= nbOfRS485Chain; chain++)
            {
                Logger.TraceDebug($"{nameof(DiscoverInterfaces)} [Mac: {ShortMac}]: Chain: {chain}");

                // Sends a blocking request per chain; a reply of any other response type aborts
                // the whole scan with an exception rather than marking just that chain failed.
                VertXResponse aResponse = VertXApiWrapper.GetVertXResponse(VertXApi.DiscoverInterfaces(Home.Extension, chain));

                DiscoverInterfacesResponse oResponseRs485Chain = aResponse as DiscoverInterfacesResponse;

                if (oResponseRs485Chain == null)
                {
                    throw new Exception($"Expected a {nameof(DiscoverInterfaces)} Response but got {aResponse.GetType().Name}");
                }

                // An invalid response is only logged; its raw message is still classified below
                // and may still mark the chain as a success.
                if (!oResponseRs485Chain.IsValid)
                {
                    Logger.TraceInformation("Error: Failed to DiscoverInterfaces for chain: {0} with error {1}", chain, oResponseRs485Chain.Error);
                }

                // Save the discovery result.
                Logger.TraceDebug($"{nameof(DiscoverInterfaces)} [Mac: {ShortMac}]: oResponseRs485Chain: {$"Valid: {oResponseRs485Chain.IsValid}, Code: {oResponseRs485Chain.Code}, Type: {oResponseRs485Chain.ResponseType}, RawMessage: \"{oResponseRs485Chain.RawMessage}\""}");

                // Do not append if is empty (really empty in "$0" case, kind of empty in "-1502" case)
                if (!string.IsNullOrEmpty(oResponseRs485Chain.RawMessage) && !oResponseRs485Chain.RawMessage.Equals("0") && !oResponseRs485Chain.RawMessage.Equals("-1502"))
                {
                    var disc = oResponseRs485Chain.DiscoverInterfaces;
                    // The parser's InputTerminatorNotFound code is the case treated as a usable
                    // reply here; only this branch merges boards into the result and marks the
                    // chain Success.
                    if (disc.Outcome.Code == InterfaceBoardParsingOutcomeCode.InputTerminatorNotFound)
                    {
                        Logger.TraceDebug($"{nameof(DiscoverInterfaces)} [Mac: {ShortMac}]: Appending \"{oResponseRs485Chain}\"");
                        var thisChain = outcomes.Single(i => i.Chain == chain);
                        thisChain.Code = DiscoverInterfacesOutcomeCode.Success;
                        thisChain.Message = string.Empty;
                        discoveryResult.Merge(disc);
                    }
                    else if (disc.Outcome.Code == (InterfaceBoardParsingOutcomeCode)3072)
                    {
                        // This parsing code marks the chain failed, and the raw input is quoted in
                        // the message; no boards from this reply are kept.
                        Logger.TraceDebug($"{nameof(DiscoverInterfaces)} [Mac: {ShortMac}]: Found garbage \"{oResponseRs485Chain}\"");
                        var thisChain = outcomes.Single(i => i.Chain == chain);
                        thisChain.Code = DiscoverInterfacesOutcomeCode.Fail;
                        thisChain.Message = $"Input \"{oResponseRs485Chain.RawMessage}\" was garbage";
                    }
                    else
                    {
                        if (string.IsNullOrEmpty(oResponseRs485Chain.RawMessage))
                        {
                            Logger.TraceDebug($"{nameof(DiscoverInterfaces)} [Mac: {ShortMac}]: No interfaces detected. _Could_ be a problem (acting like it is...)");
                        }

                        // Any other parsing outcome fails the chain and passes on the parser's own
                        // message.
                        var thisChain = outcomes.Single(i => i.Chain == chain);
                        thisChain.Code = DiscoverInterfacesOutcomeCode.Fail;
                        thisChain.Message = disc.Outcome.Message;
                    }
                }
            }

            IEnumerable<DiscoverInterfacesOutcome> unpackedOutcome = outcomes;
            TimeSpan d = DateTime.UtcNow - start;
            // Example: 850 ms is logged as "850 ms", while 2,400 ms is logged in seconds as "2 s".
            string duration = d.TotalMilliseconds < 1000d ? string.Format("{0:#,#} ms", d.TotalMilliseconds) : string.Format("{0:#,#} s", d.TotalSeconds);
            Logger.TraceDebug($"{nameof(DiscoverInterfaces)} [Mac: {ShortMac}]: Done in {duration}: Timedout={unpackedOutcome.Any(i => i.Code == DiscoverInterfacesOutcomeCode.Timedout)}]. Returning {discoveryResult.InterfaceBoards.Count()} found interfaces");

            return new Tuple<DiscoverInterfaces, IEnumerable<DiscoverInterfacesOutcome>>(discoveryResult, unpackedOutcome);
        }

        /// <summary>
        /// Unknown is the default, so a chain skipped for an empty, "0" or "-1502" reply reports
        /// Unknown rather than Success or Fail.
        /// </summary>
        internal enum DiscoverInterfacesOutcomeCode
        {
            Unknown = 0,
            Success = 1,
            Fail,
            Timedout
        }

        /// <summary>
        /// Status of one RS-485 chain scan; Chain matches the chain number passed to the
        /// controller.
        /// </summary>
        internal class DiscoverInterfacesOutcome
        {
            internal byte Chain;
            internal DiscoverInterfacesOutcomeCode Code;
            internal string Message;
        }

        /// <summary>
        /// Does not scan chains. For each interface module linked to the unit, whose UniqueId has
        /// the form "&lt;BoardType&gt;_&lt;number&gt;", it queries input status and keeps the
        /// Online ones. Passes repeat up to MaximumInterfaceDiscoveryAttempts times until at least
        /// one board is found. A configured value of 1 is raised to 2 for Edge Evo.
        /// </summary>
        public DiscoverInterfaces QueryExistingInterfaces(bool isEdgeEvoContext)
        {
            if (!Home.IsConnected || Home.IsDisposed)
            {
                Logger.TraceDebug($"{nameof(QueryExistingInterfaces)} called on an offline or disposed extension.");
                return null;
            }

            Stopwatch stopwatch = Stopwatch.StartNew();
            DiscoverInterfaces result = new DiscoverInterfaces(string.Empty);
            TimeSpan discoveryDelay = VertXConfiguration.Config.DiscoveryDelay;
            int i = VertXConfiguration.Config.MaximumInterfaceDiscoveryAttempts;
            if (i == 1 & isEdgeEvoContext)
            {
                //change from one to two attempts for Edge Evo
                i = 2;
            }

            for (int retryCounter = 0; retryCounter < i; retryCounter++)
            {
                foreach (Guid associatedInterfaceModuleGuid in Home.Extension.ProxyUnit.InterfaceModules)
                {
                    IBOInterfaceModule iboInterfaceModule = Home.Extension.Proxy.EntityManager.GetEntity<IBOInterfaceModule>(associatedInterfaceModuleGuid);
                    // Modules with an empty UniqueId, or whose part after the first underscore is
                    // not an integer, are skipped silently.
                    if (string.IsNullOrEmpty(iboInterfaceModule.UniqueId) || !int.TryParse(iboInterfaceModule.UniqueId.Split('_')[1], out int interfaceID)) continue;
                    Logger.TraceDebug($"Querying status for interface {iboInterfaceModule.UniqueId}");
                    DataModel.Responses.InputStatusResponse response = Home.QueryInputStatus(interfaceID);

                    if (response == null)
                    {
                        Logger.TraceInformation("Error: GetInputStatus for board {0} returned null. Should be {1}", iboInterfaceModule.UniqueId, typeof(DataModel.Responses.InputStatusResponse));
                        continue;
                    }

                    if (!response.IsValid)
                    {
                        Logger.TraceInformation("Error: Failed to GetInputStatus for board: {0} with error: {1}", iboInterfaceModule.UniqueId, response.Error);
                        continue;
                    }

                    Logger.TraceDebug("Interface {0} is {1}", interfaceID, response.DeviceState.ToString());
                    // Only Online boards are added; offline or other states are logged above and
                    // left out of the result.
                    if (response.DeviceState == DataModel.Responses.EDeviceState.Online)
                    {
                        // The board type is parsed by name from the part of UniqueId before the
                        // underscore.
                        result.AddInterface(new InterfaceBoard
                        {
                            BoardFound = true,
                            InterfaceID = (byte)interfaceID,
                            BoardType = (Common.Enumerations.BoardType)Enum.Parse(typeof(Common.Enumerations.BoardType), iboInterfaceModule.UniqueId.Split('_')[0])
                        });
                    }
                }

                // Boards accumulate across passes, but this exit means a later pass only runs when
                // every earlier pass found none.
                if (result.InterfaceBoards.Any())
                {
                    break;
                };

                // The pause also runs after the final pass. Edge Evo waits up to the full
                // DiscoveryDelay, while others sleep 1 s. With 3 attempts and no boards, a
                // non-Edge unit spends at least 3 s here.
                if (isEdgeEvoContext && discoveryDelay > TimeSpan.Zero)
                {
                    Logger.TraceDebug($"{nameof(DiscoverInterfaces)} [{Home.ShortMacAddress}]: Edge Evo EH-400 unit detected with no interface boards. Sleeping for {discoveryDelay} before getting pinging interfaces again. (Attempt #{retryCounter}).");
                    Home.PrepareWaitOnInterfaceReset(0);
                    Home.WaitOnInterfaceReset(0, Convert.ToInt32(discoveryDelay.TotalMilliseconds));
                }
                else
                {
                    Thread.Sleep(TimeSpan.FromSeconds(1));
                }
            }
            stopwatch.Stop();
            Logger.TraceDebug($"QueryExistingInterfaces took {stopwatch.ElapsedMilliseconds} ms.");
            // Never null on this path; an empty board list means no linked module reported Online
            // in any pass.
            return result;
        }
    }
    #endregion
}
