/*
 * Reads one video transmitter's destination address and port from a unit over the MxIp channel and
 * stores them in the first transmitter slot. SetupVideoTranmitters sends two get requests in group
 * 0x0B through the shared BratetraDalvofenMxIpManager and passes this unit as the callback. The
 * manager's receive loop hands each matched response back to OnReceiveMxIpMessage, which parses
 * the text payload into VtAddr or VtPort. Responses in any other group go to the base class.
 */
using System;
using System.Collections.Generic;
using Microsoft.Ccr.Core;
using JalroTo.Messages;
using UnitDriverBase;
using UnitDriverCommon;

namespace JalroTo
{
    class BratetraDalvofenMpeg2UnitC20 : BratetraDalvofenMpeg2UnitBase
    {
        /// <summary>
        /// Only this group is handled here; a response with any other group byte falls through to
        /// the base handler.
        /// </summary>
        enum E_C20_BratetraNfkMsgGroup : byte
        {
            VideoTransmitter1  = 0x0B,
        }

        enum E_C20_BratetraNfkMsgVar : byte
        {

            VideoDestination1 = 0x02,
            VideoPort1 = 0x03,

            VideoDestination2 = 0x07,
            VideoPort2 = 0x08,

            VideoDestination3 = 0x0C,
            VideoPort3 = 0x0D
        }

        public BratetraDalvofenMpeg2UnitC20(ConnectParams connectParams, IUnitDriverCallbacks driver, DispatcherQueue dispatcherQueue, ref BratetraDalvofenMxIpManager mxIpManager)
            : base(connectParams, driver, dispatcherQueue, ref mxIpManager)
        {

        }

        protected override IEnumerator<ITask> SetupVideoTranmitters()
        {

            // Index 1 selects 0x02, index 2 selects 0x07, and any other value, such as 0 or 3,
            // selects 0x0C.
            byte videoDestination = m_indexTransmitterDestination == 1 ? (byte)E_C20_BratetraNfkMsgVar.VideoDestination1 :
                                    m_indexTransmitterDestination == 2 ? (byte)E_C20_BratetraNfkMsgVar.VideoDestination2 :
                                    (byte)E_C20_BratetraNfkMsgVar.VideoDestination3;

            // The port code follows the same index; for example, index 2 gives 0x08.
            byte portDestination = m_indexTransmitterDestination == 1 ? (byte)E_C20_BratetraNfkMsgVar.VideoPort1 :
                                   m_indexTransmitterDestination == 2 ? (byte)E_C20_BratetraNfkMsgVar.VideoPort2 :
                                  (byte)E_C20_BratetraNfkMsgVar.VideoPort3;

            // The destination is requested first and the port second, both in the same group.
            yield return new SafeIterativeTask(() => m_mxIpManager.SendMxIpGetMessage(m_connectParams,
                                                                                        (byte)E_C20_BratetraNfkMsgGroup.VideoTransmitter1,
                                                                                               (byte)videoDestination,
                                                                                               this));

            yield return new SafeIterativeTask(() => m_mxIpManager.SendMxIpGetMessage(m_connectParams,
                                                                                        (byte)E_C20_BratetraNfkMsgGroup.VideoTransmitter1,
                                                                                              (byte)portDestination,
                                                                                               this));

        }

        public override IEnumerator<ITask> OnReceiveMxIpMessage(BratetraDalvofenMxIpResponseMsg msg)
        {
            var msgGroup = (E_C20_BratetraNfkMsgGroup)msg.Group;


            if (msgGroup == E_C20_BratetraNfkMsgGroup.VideoTransmitter1)
            {
                // Every response in this group writes slot 0, whichever of the three destination
                // or port codes it carries.
                m_videoTransmitterInfos[0].CameraId = 0;

                E_C20_BratetraNfkMsgVar responseVar = (E_C20_BratetraNfkMsgVar)msg.Var;

                switch (responseVar)
                {
                    case E_C20_BratetraNfkMsgVar.VideoDestination1:
                    case E_C20_BratetraNfkMsgVar.VideoDestination2:
                    case E_C20_BratetraNfkMsgVar.VideoDestination3:
                        // IPAddress.Parse throws FormatException if the payload is not a valid
                        // address.
                        m_videoTransmitterInfos[0].VtAddr = System.Net.IPAddress.Parse(msg.Data);
                        break;
                    case E_C20_BratetraNfkMsgVar.VideoPort1:
                    case E_C20_BratetraNfkMsgVar.VideoPort2:
                    case E_C20_BratetraNfkMsgVar.VideoPort3:
                        // Int32.Parse throws FormatException on non-numeric text and
                        // OverflowException beyond the Int32 range. Var codes other than the six
                        // listed are ignored.
                        m_videoTransmitterInfos[0].VtPort = Int32.Parse(msg.Data);
                        break;
                }

            }
            else
            {
                // Groups outside this model's enum are handled by the base class's response
                // handler.
                yield return new SafeIterativeTask(() => base.OnReceiveMxIpMessage(msg));
            }

        }
    }
}
