/*
 * Reads the destination address and port of three video transmitters from a unit over the MxIp
 * channel and fills slots 0 to 2 of m_videoTransmitterInfos. SetupVideoTranmitters sends six get
 * requests through the shared BratetraDalvofenMxIpManager: a destination and a port for each of
 * groups 0x0A, 0x0B and 0x0C, always with the same pair of var codes, and with this unit as the
 * callback. The manager's receive loop routes each matched response to OnReceiveMxIpMessage. That
 * method picks the slot from the group and the field from the var code, and passes unknown groups
 * to the base class.
 */
using System;
using System.Collections.Generic;
using Microsoft.Ccr.Core;
using JalroTo.Messages;
using UnitDriverBase;
using UnitDriverCommon;

namespace JalroTo
{
    class BratetraDalvofenMpeg2UnitC23 : BratetraDalvofenMpeg2UnitBase
    {
        /// <summary>
        /// Each group maps to one slot: 0x0A to slot 0, 0x0B to slot 1 and 0x0C to slot 2.
        /// BratetraDalvofenMpeg2UnitC20 uses 0x0B for its only transmitter, so the same byte means
        /// a different slot on each model.
        /// </summary>
        public enum E_C23_BratetraNfkMsgGroup : byte
        {
            VideoTransmitter1  = 0x0A,
            VideoTransmitter2  = 0x0B,
            VideoTransmitter3  = 0x0C
        }

        /// <summary>
        /// There are three destination/port pairs, each five codes after the last. The pair that is
        /// queried is chosen by m_indexTransmitterDestination, not by the transmitter.
        /// </summary>
        public enum E_C23_BratetraNfkMsgVar : byte
        {

            VideoDestination1 = 0x02,
            VideoPort1 = 0x03,

            VideoDestination2 = 0x07,
            VideoPort2 = 0x08,

            VideoDestination3 = 0x0C,
            VideoPort3 = 0x0D
        }

        public BratetraDalvofenMpeg2UnitC23(ConnectParams connectParams, IUnitDriverCallbacks driver, DispatcherQueue dispatcherQueue, ref BratetraDalvofenMxIpManager mxIpManager)
            : base(connectParams, driver, dispatcherQueue, ref mxIpManager)
        {

        }

        protected override IEnumerator<ITask> SetupVideoTranmitters()
        {

            // Index 1 gives 0x02, index 2 gives 0x07, and any other value gives 0x0C. The same
            // code is sent for all three groups.
            byte videoDestination = m_indexTransmitterDestination == 1 ? (byte)E_C23_BratetraNfkMsgVar.VideoDestination1 :
                                     m_indexTransmitterDestination == 2 ? (byte)E_C23_BratetraNfkMsgVar.VideoDestination2 :
                                    (byte)E_C23_BratetraNfkMsgVar.VideoDestination3;

            // The port code follows the same index; for example, index 3 gives 0x0D.
            byte portDestination = m_indexTransmitterDestination == 1 ? (byte)E_C23_BratetraNfkMsgVar.VideoPort1 :
                                    m_indexTransmitterDestination == 2 ? (byte)E_C23_BratetraNfkMsgVar.VideoPort2 :
                                    (byte)E_C23_BratetraNfkMsgVar.VideoPort3;

            // The order is destination then port for group 0x0A, then for 0x0B, then for 0x0C.
            // Each call goes through the manager, which records the request and waits up to 10 s
            // for its reply.
            yield return new SafeIterativeTask(() => m_mxIpManager.SendMxIpGetMessage(m_connectParams,
                                                                                       (byte)E_C23_BratetraNfkMsgGroup.VideoTransmitter1,
                                                                                              (byte)videoDestination,
                                                                                              this));

            yield return new SafeIterativeTask(() => m_mxIpManager.SendMxIpGetMessage(m_connectParams,
                                                                                       (byte)E_C23_BratetraNfkMsgGroup.VideoTransmitter1,
                                                                                              (byte)portDestination,
                                                                                              this));

            yield return new SafeIterativeTask(() => m_mxIpManager.SendMxIpGetMessage(m_connectParams,
                                                                                       (byte)E_C23_BratetraNfkMsgGroup.VideoTransmitter2,
                                                                                              (byte)videoDestination,
                                                                                              this));

            yield return new SafeIterativeTask(() => m_mxIpManager.SendMxIpGetMessage(m_connectParams,
                                                                                                            (byte)E_C23_BratetraNfkMsgGroup.VideoTransmitter2,
                                                                                                                   (byte)portDestination,
                                                                                                                   this));
            yield return new SafeIterativeTask(() => m_mxIpManager.SendMxIpGetMessage(m_connectParams,
                                                                                                (byte)E_C23_BratetraNfkMsgGroup.VideoTransmitter3,
                                                                                                       (byte)videoDestination,
                                                                                                       this));

            yield return new SafeIterativeTask(() => m_mxIpManager.SendMxIpGetMessage(m_connectParams,
                                                                                                                   (byte)E_C23_BratetraNfkMsgGroup.VideoTransmitter3,
                                                                                                                          (byte)portDestination,
                                                                                                                          this));

        }

        public override IEnumerator<ITask> OnReceiveMxIpMessage(BratetraDalvofenMxIpResponseMsg msg)
        {
            // Any byte casts without error, so values other than 0x0A, 0x0B and 0x0C reach the
            // default branch.
            var msgGroup = (E_C23_BratetraNfkMsgGroup)msg.Group;

            switch (msgGroup)
            {
                case E_C23_BratetraNfkMsgGroup.VideoTransmitter1:

                    // The camera id equals the slot index. It is set on every response in this
                    // group, even one whose var code is not handled below.
                    m_videoTransmitterInfos[0].CameraId = 0;

                    E_C23_BratetraNfkMsgVar responseVar = (E_C23_BratetraNfkMsgVar)msg.Var;

                    switch (responseVar)
                    {
                        // All three destination codes land in the same field, so the result does
                        // not depend on which index was queried.
                        case E_C23_BratetraNfkMsgVar.VideoDestination1:
                        case E_C23_BratetraNfkMsgVar.VideoDestination2:
                        case E_C23_BratetraNfkMsgVar.VideoDestination3:
                            // IPAddress.Parse throws FormatException on text that is not an
                            // address, and VtAddr then keeps its old value.
                            m_videoTransmitterInfos[0].VtAddr = System.Net.IPAddress.Parse(msg.Data);
                            break;
                        case E_C23_BratetraNfkMsgVar.VideoPort1:
                        case E_C23_BratetraNfkMsgVar.VideoPort2:                          
                        case E_C23_BratetraNfkMsgVar.VideoPort3:
                           // Int32.Parse throws FormatException or OverflowException on bad text.
                           // Unknown var codes are ignored.
                           m_videoTransmitterInfos[0].VtPort = Int32.Parse(msg.Data);

                           break;
                    }

                    break;
                case E_C23_BratetraNfkMsgGroup.VideoTransmitter2:

                    // Slot 1 must exist in m_videoTransmitterInfos; an array with fewer entries
                    // throws IndexOutOfRangeException here.
                    m_videoTransmitterInfos[1].CameraId = 1;

                    switch ((E_C23_BratetraNfkMsgVar)msg.Var)
                    {
                        case E_C23_BratetraNfkMsgVar.VideoDestination1:
                        case E_C23_BratetraNfkMsgVar.VideoDestination2:
                        case E_C23_BratetraNfkMsgVar.VideoDestination3:
                            m_videoTransmitterInfos[1].VtAddr = System.Net.IPAddress.Parse(msg.Data);
                            break;
                        case E_C23_BratetraNfkMsgVar.VideoPort1:
                        case E_C23_BratetraNfkMsgVar.VideoPort2:
                        case E_C23_BratetraNfkMsgVar.VideoPort3:                             
                            m_videoTransmitterInfos[1].VtPort = Int32.Parse(msg.Data);
                            break;
                    }

                    break;

                case E_C23_BratetraNfkMsgGroup.VideoTransmitter3:

                    // Same handling as the other groups, writing slot 2 with camera id 2; this
                    // needs at least three entries in the array.
                    m_videoTransmitterInfos[2].CameraId = 2;

                    switch ((E_C23_BratetraNfkMsgVar)msg.Var)
                    {
                        case E_C23_BratetraNfkMsgVar.VideoDestination1:
                        case E_C23_BratetraNfkMsgVar.VideoDestination2:
                        case E_C23_BratetraNfkMsgVar.VideoDestination3:
                            m_videoTransmitterInfos[2].VtAddr = System.Net.IPAddress.Parse(msg.Data);
                            break;
                        case E_C23_BratetraNfkMsgVar.VideoPort1:
                        case E_C23_BratetraNfkMsgVar.VideoPort2:
                        case E_C23_BratetraNfkMsgVar.VideoPort3:
                            m_videoTransmitterInfos[2].VtPort = Int32.Parse(msg.Data);
                            break;
                    }
                    break;

                default:
                    // Responses from groups this model does not define are delegated to the base
                    // class's handler.
                    yield return new SafeIterativeTask(() => base.OnReceiveMxIpMessage(msg));

                    break;


            }

           

         
        }
    }
}
