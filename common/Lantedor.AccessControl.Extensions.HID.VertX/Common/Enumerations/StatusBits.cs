// Written from 039's callers (the VertX input and output editors): the status bits each VertX board model reports
// its inputs and faults by, which the editors take an input's id for. The boards' bit numbers are not known here:
// the members are the names the editors use, with the compiler's values, so an input id cast to them is not the
// boards' mapping (the editors' A2D addressing was followed through the code, not run against a board).
namespace Lantedor.AccessControl.Extensions.HID.VertX.Common.Enumerations
{
    public static class StatusBits
    {
        public enum V100StatusBit
        {
            IPDoor1Reader,
            IPDoor1Request,
            IPDoor2Reader,
            IPDoor2Request,
            Aux1Input,
            Aux2Input,
            TamperInput,
        }

        public enum V200StatusBit
        {
            Input7,
            Input8,
            Input9,
            Input10,
            Input11,
            Input12,
            Input13,
            Input14,
            Input15,
            Input16,
            Input17,
            Input18,
            Input19,
            Input20,
            Input21,
            Input22,
            Input23,
            Input24,
            Input25,
        }

        public enum V300StatusBit
        {
            IPDoor1LocalIn,
            IPDoor2LocalIn,
            Aux1Input,
            Aux2Input,
            TamperInput,
        }

        public enum V1000StatusBit
        {
            IPDoor1LocalIn,
            IPDoor2LocalIn,
            Aux1Input,
            Aux2Input,
            TamperInput,
        }

        public enum V2000StatusBit
        {
            IPDoor1Reader,
            IPDoor1Request,
            IPDoor2Reader,
            IPDoor2Request,
            Aux1Input,
            Aux2Input,
            TamperInput,
        }

        public enum EdgeStatusBit
        {
            IPDoor1LocalIn,
            Aux1Input,
            TamperInput,
            BoardTamper,
            LowVoltage,
        }

        public enum EdgeFunctionCodeBits
        {
            OutputFault,
            OutputCommunicationProblem,
        }
    }
}
