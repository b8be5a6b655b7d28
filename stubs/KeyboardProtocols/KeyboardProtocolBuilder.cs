// Stand-in for the platform's CCTV keyboard protocol drivers: the builder that lists the keyboard protocols and
// builds one's keyboard for the keyboard bridge (054's CctvKeyboardService and CctvExternalKeyboard call it). The
// drivers of real keyboards are not in the checkout: the one protocol offered is the text line keyboard
// (TextLineKeyboardProtocol), whose keys come as text lines on a TCP port of 127.0.0.1.
using System;
using System.Collections.Generic;
using Lantedor.Synergis.Common.Interfaces.Joystick;
using Lantedor.VideoSurveillance.Interfaces.Cctv;

namespace Lantedor.VideoSurveillance.KeyboardProtocols.Protocols
{
    public static class KeyboardProtocolBuilder
    {
        /// <summary>The keyboard protocols the drivers offer: the text line keyboard.</summary>
        public static IEnumerable<IKeyboardProtocol> KeyboardProtocols
        {
            get { return new IKeyboardProtocol[] { new TextLineKeyboardProtocol() }; }
        }

        /// <summary>The keyboard of the protocol with that identifier, reporting to the bridge; null for a protocol not offered.</summary>
        public static ICctvKeyboard Build(Guid protocolId, ICctvKeyboardBridge bridge)
        {
            return protocolId == TextLineKeyboard.ProtocolId ? new TextLineKeyboard(bridge) : null;
        }

        /// <summary>Releases the keyboard built for that protocol: the text line keyboard holds nothing (the port is its protocol's).</summary>
        public static void Destroy(Guid protocolId)
        {
        }
    }
}
