/*
 * Bit flags for agent kinds, so one value can combine several kinds.
 */
using System;

namespace Lantedor.StreamManagement.Common
{
    [Flags]
    public enum AgentTypes
    {
        None = 0,
        RtspServer = 1 << 0,//1
        TcpServer = 1 << 1, //2
        StreamFilter = 1 << 2,//4
        Playback = 1 << 3,//8
        /// <summary>
        /// 255 sets the low eight bits: the four kinds above plus four undefined bits.
        /// </summary>
        All = 255 //[0..256[
    }
}
