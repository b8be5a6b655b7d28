/*
 * Connects a unit to a Stretch capture board by matching the unit's Guid to a board found on the
 * machine. Connect first runs FindBoardNumber, which scans the boards under a driver-wide lock and
 * fills two shared maps from Guid to serial number and board index, and from Guid to a per-board
 * lock. Connect then takes that board's lock and initializes the board. It opens the board, reads
 * its capabilities and sets up its channels before handing a StretchSDKClient to
 * ProcessConnectResponse. Any failure releases the board and sets an error on the response.
 * StretchUnitDriverInfo describes the driver to COM callers.
 */
#region Using Directives

using System;
using System.Collections.Concurrent;
using System.Diagnostics.CodeAnalysis;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Reflection;
using Microsoft.Ccr.Core;
using UnitDriverBase;
using UnitDriverCommon;
using UnitDriversInterfaces;
using StretchSDKWrapper;

#endregion

namespace StretchUnitDriver
{
    public partial class StretchUnitDriver : AbstractUnitDriver
    {
        #region Member Variables

        public const string UnitDriverName = "Stretch";
        /// <summary>
        /// Board Guid to a pair of serial number and board index, filled by FindBoardNumber and
        /// read back to turn a unit Guid into a device index.
        /// </summary>
        private ConcurrentDictionary<Guid, KeyValuePair<string, int>> m_onlineBoards;
        /// <summary>
        /// One lock per discovered board Guid, so that connects to the same board run one at a
        /// time. Entries are only added, never replaced.
        /// </summary>
        private ConcurrentDictionary<Guid, ILockPort> m_onlineBoardLocks;
        /// <summary>
        /// Driver-wide lock held while boards are enumerated, so that two scans never touch the
        /// boards or the maps at once.
        /// </summary>
        private ILockPort m_driverLock;

        #endregion Member Variables

        #region Delegates

        /// <summary>
        /// Callback that hands the board index found by FindBoardNumber back to the caller, or -1
        /// when none matches.
        /// </summary>
        private delegate void FindBoardIdReturn(int deviceId);

        #endregion Delegates

        #region Constructors

        public StretchUnitDriver()
        {
            // The unit configuration is read from an XML file next to the driver's own assembly.
            LoadUnitsConfiguration(System.IO.Path.Combine(GetSpecificDriverAssemblyPath(), "StretchUnitConfiguration.xml"));
            m_onlineBoards = new ConcurrentDictionary<Guid, KeyValuePair<string, int>>();
            m_onlineBoardLocks = new ConcurrentDictionary<Guid, ILockPort>();

            m_driverLock = CcrLock.BuildLockPort();
        }

        #endregion Constructors

        #region Properties

        public override string DriverName
        {
            get { return UnitDriverName; }
        }

        public override bool DriverCreatesCaps
        {
            get { return false; }
        }

        #endregion Properties

        #region Methods

        protected override string GetSpecificDriverAssemblyPath()
        {
            return GetCallingAssemblyPath();
        }

        /// <summary>
        /// This value is passed with each board serial number to StretchHelpers.GenerateGuidFromID,
        /// so it helps decide the Guid every board gets.
        /// </summary>
        protected override uint GetDriverGuidDisambiguator()
        {
            return 121u;
        }

        /// <summary>
        /// The optional argument must be the StretchSDKClient that Connect opened; a different type
        /// throws on the cast.
        /// </summary>
        protected override AbstractUnit CreateUnit(ConnectParams connectParams, object optionnal)
        {
            return new StretchUnit(connectParams, m_comAdapter, (StretchSDKClient)optionnal, m_dispatcherQueue);
        }

        public override IEnumerator<ITask> Connect(Guid unitGuid, ConnectParams connectParams, ResponseMsg responseMsg)
        {
            int deviceId = -1;
            // The iterator finishes before Connect goes on, so deviceId holds the board index, or
            // -1 if no board's Guid matched unitGuid.
            yield return new SafeIterativeTask(() => FindBoardNumber(unitGuid, connectParams.RestartArchiverOnConnectionError, deviceIdLambda => deviceId = deviceIdLambda));

            DebugTrace.Info(UnitDriverName, unitGuid, "DeviceGuid: ", unitGuid.ToString(), "DeviceId: ", deviceId.ToString());

            ILockPort boardLock;
            // A lock exists only for boards that some scan found, so a missing entry means the
            // Guid does not match any known board.
            if (!m_onlineBoardLocks.TryGetValue(unitGuid, out boardLock))
            {
                responseMsg.SetErrorEntityNotFound(unitGuid);
                yield break;
            }

            using (CcrLock ccrLock = new CcrLock(boardLock))
            {
                yield return ccrLock.Lock();

                // This check is made while the board lock is held, so a second connect to the same
                // Guid reports UnitAlreadyConnected instead of opening the board twice.
                if (m_unitMap.ContainsKey(unitGuid))
                {
                    responseMsg.SetErrorInfo(StatusCode.UnitAlreadyConnected, string.Format("Unit with guid {0} is already in the Unit Map. DeviceId: {1}", unitGuid, deviceId));
                    yield break;
                }

                if (deviceId >= 0)
                {
                    StretchSDKClient stretchSDK = new StretchSDKClient(deviceId);
                    bool success = false;

                    // Each SDK step reports through a callback that sets success, and success is
                    // reset before each later step so that one stale true does not carry over.
                    yield return new SafeIterativeTask(() => AsyncAction.Execute(new ResponseMsg(), () => stretchSDK.InitializeBoard(connectParams.RestartArchiverOnConnectionError, init => success = init)));

                    if (success)
                    {
                        success = false;
                        yield return new SafeIterativeTask(() => AsyncAction.Execute(new ResponseMsg(), () => stretchSDK.OpenBoard(fOpen => success = fOpen)));

                        if (success)
                        {
                            success = false;
                            int numberOfVideoInput = 0;
                            int numberOfAudioInput = 0;
                            int numberOfInputPin = 0;
                            bool serialPortSupported = false;

                            // The capabilities are read with no yield, and the counts captured
                            // here size the channel setup below.
                            stretchSDK.GetCapabilities((returnNumberOfVideoInput, returnNumberOfAudioInput, returnNumberOfInputPin, returnNumberOfOutputPin, returnSerialPortSupported) =>
                            {
                                numberOfVideoInput = returnNumberOfVideoInput;
                                numberOfAudioInput = returnNumberOfAudioInput;
                                numberOfInputPin = returnNumberOfInputPin;
                                serialPortSupported = returnSerialPortSupported;
                            });

                            // Video, audio and input-pin counts come from the board; the
                            // output-pin count and serial-port flag are not passed on.
                            yield return new SafeIterativeTask(() => AsyncAction.Execute(new ResponseMsg(), () => success = stretchSDK.InitAllChannels(numberOfVideoInput, 2, numberOfAudioInput, numberOfInputPin)));

                            if (success)
                            {
                                // ProcessConnectResponse is given the SDK client, which ends up as
                                // the optional argument to CreateUnit.
                                yield return new SafeIterativeTask(() => ProcessConnectResponse(unitGuid, connectParams, responseMsg, unitGuid, "All", stretchSDK));

                                // success is still true on this path, so the board is released
                                // here rather than by the check below.
                                if (!responseMsg.IsOk())
                                {
                                    DebugTrace.Info(UnitDriverName, unitGuid, responseMsg.ResponseParams.StatusDetails);
                                    yield return new SafeIterativeTask(() => ReleaseBoard(stretchSDK));
                                }
                            }
                        }
                    }

                    // Reached when init, open or channel setup failed; the board is released and a
                    // generic error is set.
                    if (!success)
                    {
                        yield return new SafeIterativeTask(() => ReleaseBoard(stretchSDK));
                        responseMsg.SetErrorInfo(StatusCode.UnknownError, "Unexpected error!");
                    }
                }
                else
                {
                    responseMsg.SetErrorEntityNotFound(unitGuid);
                }
            }
        }

        /// <summary>
        /// Scans all boards only when unitGuid is not yet in m_onlineBoards, so the boards are
        /// enumerated once per unknown Guid. Guids that are already known are answered from the
        /// map.
        /// </summary>
        private IEnumerator<ITask> FindBoardNumber(Guid unitGuid, bool restartArchiverOnError, FindBoardIdReturn findBoardIdReturnDelegate)
        {
            using (CcrLock driverLock = new CcrLock(m_driverLock))
            {
                yield return driverLock.Lock();

                if (!m_onlineBoards.ContainsKey(unitGuid))
                {
                    int numberOfDevices = 0;
                    yield return new SafeIterativeTask(() => AsyncAction.Execute(new ResponseMsg(), () => StretchSDKClient.GetNumberOfBoards(nbOfBoards => numberOfDevices = nbOfBoards)));

                    // Each board is opened by index only long enough to read its serial number,
                    // then released whether or not that worked.
                    for (int boardNumber = 0; boardNumber < numberOfDevices; boardNumber++)
                    {
                        StretchSDKClient stretchBoard = new StretchSDKClient(boardNumber);
                        bool initialized = false;

                        yield return new SafeIterativeTask(() => AsyncAction.Execute(new ResponseMsg(), () => stretchBoard.InitializeBoard(restartArchiverOnError, init => initialized = init)));

                        if (initialized)
                        {
                            string productId = string.Empty;
                            yield return new SafeIterativeTask(() => AsyncAction.Execute(new ResponseMsg(), () => stretchBoard.GetBoardSerialNumber(strSerialNumber => productId = strSerialNumber)));

                            // A board with an empty serial number is logged and skipped, so it
                            // never gets a Guid or a lock.
                            if (productId != string.Empty)
                            {
                                // The same serial number always gives the same Guid, so a unit
                                // keeps its Guid even if board indexes change between scans.
                                Guid boardGuid = StretchHelpers.GenerateGuidFromID(productId, GetDriverGuidDisambiguator());
                                m_onlineBoards[boardGuid] = new KeyValuePair<string, int>(productId, boardNumber);
                                // An existing lock is kept, so a connect already waiting on it
                                // still guards the same board after a rescan.
                                if (!m_onlineBoardLocks.ContainsKey(boardGuid))
                                {
                                    m_onlineBoardLocks[boardGuid] = CcrLock.BuildLockPort();
                                }
                            }
                            else
                            {
                                DebugTrace.Error(UnitDriverName, unitGuid, "Serial number is empty for guid: ", unitGuid.ToString(), " boardNumber: ", boardNumber.ToString());
                            }
                        }

                        yield return new SafeIterativeTask(() => ReleaseBoard(stretchBoard));
                    }
                }
            }

            // The result is reported after the driver lock is released; if the scan still found no
            // match, the callback gets -1.
            if (findBoardIdReturnDelegate != null)
            {
                findBoardIdReturnDelegate(m_onlineBoards.ContainsKey(unitGuid) ? m_onlineBoards[unitGuid].Value : -1);
            }
        }

        #endregion Methods
    }

    /// <summary>
    /// COM-visible descriptor that callers can create to learn the driver's name, version, path and
    /// the Guids of its COM adapter classes.
    /// </summary>
    [ComVisible(true)]
    [Guid("65bab25e-5b59-4eb3-b0b2-09ced97b16b9")]
    [ClassInterface(ClassInterfaceType.None)]
    [ComDefaultInterface(typeof(IUnitDriverInfo))]
    [Obfuscation(ApplyToMembers = true, Exclude = true, StripAfterObfuscation = true)]
    public class StretchUnitDriverInfo : AbstractUnitDriverInfo
    {
        public StretchUnitDriverInfo()
        {
            // Fixed identifier of this driver, separate from the adapter Guids returned below.
            m_driverIdGuid = new Guid("{71BE116A-0863-4099-8837-BE9B6D994EF8}");
        }

        public override void GetDriverInfo(out string driverName, out string version, out string path)
        {
            InternalGetDriverInfo(out driverName, out version, out path);
        }

        public override void GetDriverGuid(out string driverGuid)
        {
            // The Guid is formatted with the "B" specifier, which writes it in braces.
            driverGuid = typeof(StretchUnitDriverComAdapter).GUID.ToString("B");
        }

        public override void GetDriverDiscoveryGuid(out string driverGuid)
        {
            driverGuid = typeof(StretchUnitDriverDiscoveryComAdapter).GUID.ToString("B");
        }
    }
}
