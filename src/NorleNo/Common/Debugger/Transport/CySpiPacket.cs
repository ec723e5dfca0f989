/*
 * Holds a pair of byte buffers, DataIn and DataOut, which the constructor allocates with the same
 * Size.
 */
#region Using Directives

using System.IO.Ports;

#endregion

namespace NorleNo.Common.Debugger.Transport
{
    public class CySpiPacket
    {
        public const int SS_SELECT = 10;

        public CySpiPacket(int Size)
        {
            DataIn = new byte[Size];
            DataOut = new byte[Size];
        }


        public byte[] DataIn { get; set; }
        public byte[] DataOut { get; set; }
    }
}
