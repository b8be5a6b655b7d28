// Written from 039's callers (the VertX output editor finds an output's minimum-time setting by its board and
// function code). The boards' own function codes are not in the checkout: each member's value is the output
// number its name gives, which is the output's index on its board (OutputDescriptor.FunctionCode).
namespace Lantedor.AccessControl.Extensions.HID.VertX.Common.Enumerations
{
    public static class FunctionCodes
    {
        public enum V100FunctionCode
        {
            FunctionCodeOutput0 = 0,
            FunctionCodeOutput1 = 1,
            FunctionCodeOutput16 = 16,
            FunctionCodeOutput17 = 17,
        }

        public enum V200FunctionCode
        {
            FunctionCodeOutput0 = 0,
            FunctionCodeOutput1 = 1,
        }

        public enum V300FunctionCode
        {
            FunctionCodeOutput0 = 0,
            FunctionCodeOutput1 = 1,
            FunctionCodeOutput2 = 2,
            FunctionCodeOutput3 = 3,
            FunctionCodeOutput4 = 4,
            FunctionCodeOutput5 = 5,
            FunctionCodeOutput6 = 6,
            FunctionCodeOutput7 = 7,
            FunctionCodeOutput8 = 8,
            FunctionCodeOutput9 = 9,
            FunctionCodeOutput10 = 10,
            FunctionCodeOutput11 = 11,
        }

        public enum V2000FunctionCode
        {
            FunctionCodeOutput0 = 0,
            FunctionCodeOutput1 = 1,
            FunctionCodeOutput16 = 16,
            FunctionCodeOutput17 = 17,
        }
    }
}
