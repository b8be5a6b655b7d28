// Stand-in for the keyboard a CCTV keyboard protocol driver builds: the text line keyboard's. It reads the data its
// line gave (handed on by 054's bridge) as text lines, a key a line, and reports each to the bridge as a keyboard
// reports its keys:
//   NAME [ARG1 [ARG2]]        a matrix command, by its MatrixCommand name (SelectMonitor 65, PlaybackSpeed 3200, KeyDown 5)
//   PTZ NAME [ARG1 [ARG2]]    a PTZ command, by its PtzCommandType name, for the keyboard's camera (PTZ StartMovingUp 40 0)
// A line it cannot read goes to the bridge as a bad matrix command.
using System;
using System.Text;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.Joystick;

namespace Lantedor.VideoSurveillance.KeyboardProtocols.Protocols
{
    /// <summary>The keyboard of the text line protocol: its numbers, and the keys read from its line.</summary>
    public sealed class TextLineKeyboard : ICctvKeyboard
    {
        /// <summary>The identifier of the text line protocol, whose keyboard this is.</summary>
        public static readonly Guid ProtocolId = new Guid("b5e847c5-c9ce-4047-8942-57f95ead16f7");

        private readonly ICctvKeyboardBridge m_bridge;
        private readonly StringBuilder m_line = new StringBuilder();

        public TextLineKeyboard(ICctvKeyboardBridge bridge)
        {
            m_bridge = bridge;
        }

        /// <summary>The keyboard's address on its line: the TCP line carries one keyboard.</summary>
        public int Address { private get; set; }

        public int ApplicationNumber { get; set; }

        /// <summary>The camera the PTZ keys move (the tile context's content).</summary>
        public int CameraNumber { get; set; }

        public bool KeyboardInPlaybackMode { get; set; }

        public int MonitorNumber { get; set; }

        public int NumberOfTiles { get; set; }

        public int TileNumber { get; set; }

        /// <summary>Reads the data as text: each line ended is a key reported to the bridge.</summary>
        public void OnReceiveFromKeyboard(byte[] data, uint dataSize)
        {
            for (int i = 0; i < dataSize; i++)
            {
                if (data[i] != '\n')
                {
                    m_line.Append((char)data[i]);
                    continue;
                }

                string line = m_line.ToString().Trim();
                m_line.Clear();
                if (line.Length > 0)
                    Report(line);
            }
        }

        private void Report(string line)
        {
            string[] words = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
            bool ptz = string.Equals(words[0], "PTZ", StringComparison.OrdinalIgnoreCase);
            int name = ptz ? 1 : 0;
            int arg1 = 0, arg2 = 0;
            bool read = words.Length > name && words.Length <= name + 3
                && (words.Length <= name + 1 || int.TryParse(words[name + 1], out arg1))
                && (words.Length <= name + 2 || int.TryParse(words[name + 2], out arg2));

            PtzCommandType ptzCommand;
            MatrixCommand matrixCommand;
            if (read && ptz && TryName(words[name], out ptzCommand))
            {
                m_bridge.OnPTZCommand(ptzCommand, arg1, arg2, CameraNumber);
            }
            else if (read && !ptz && TryName(words[name], out matrixCommand))
            {
                m_bridge.OnMatrixCommand(matrixCommand, arg1, arg2);
            }
            else
            {
                byte[] data = Encoding.ASCII.GetBytes(line);
                m_bridge.OnBadMatrixCommand(ref data, (uint)data.Length);
            }
        }

        /// <summary>The command of that name (a name, not a number).</summary>
        private static bool TryName<T>(string word, out T command) where T : struct
        {
            return Enum.TryParse(word, true, out command) && char.IsLetter(word[0]);
        }
    }
}
