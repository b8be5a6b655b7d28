namespace DorneRa.WebServices.AsyncRequests
{
    using System;

    internal class SharedConstants
    {
        /// <summary>
        /// Compared case-sensitively with the LightType string the camera reports.
        /// </summary>
        public const string strLightTypeIR = "IR";

        public SharedConstants()
        {
        }

        /// <summary>
        ///  Indicates which type of light is supported by the device
        ///  </summary>
        /// <remarks>Do not change the order of constant values since it will require an immediate protocol version upgrade</remarks>
        [Flags]
        public enum ELightType
        {
            E_AXIS_LIGHT_TYPE_NONE = 0,
            E_AXIS_LIGHT_TYPE_IR = (1 << 0),
        };
    }
}
