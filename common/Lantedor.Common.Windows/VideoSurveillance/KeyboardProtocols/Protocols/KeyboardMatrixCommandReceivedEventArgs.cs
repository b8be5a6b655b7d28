// Written from its callers in 054 (CctvExternalKeyboard raises it, CctvKeyboardService runs the command).
using System;
using Lantedor.Synergis.Common.Enumerations;

namespace Lantedor.VideoSurveillance.KeyboardProtocols.Protocols
{
    /// <summary>A matrix command keyed in, with its two arguments.</summary>
    public class KeyboardMatrixCommandReceivedEventArgs : EventArgs
    {
        public KeyboardMatrixCommandReceivedEventArgs(MatrixCommand matrixCommand, int arg1, int arg2)
        {
            MatrixCommand = matrixCommand;
            Arg1 = arg1;
            Arg2 = arg2;
        }

        public MatrixCommand MatrixCommand { get; }

        public int Arg1 { get; }

        public int Arg2 { get; }
    }
}
