/*
 * Converts between primitive values and byte arrays in a chosen byte order, so that data read from
 * or written to a target can be read the same way on any host. Each multi-byte reader and writer
 * compares the host order reported by BitConverter with the requested encoding. Only when they
 * differ does it send the bytes through Swap, which returns a reversed copy. Single-byte values
 * skip the encoding entirely, because one byte has no order.
 */
using System;
using System.Text;
using NorleNo.Common.Transport;

namespace NorleNo.Common.Debugger
{
    /// <summary>
    /// Convert data from endianness to correct type.
    /// </summary>
    public static class CyDataConverter
    {
        /// <summary>
        /// The cast reinterprets the bit pattern as two's complement, so 0xFF yields -1 and 0x80
        /// yields -128; only the first element is read.
        /// </summary>
        public static sbyte GetSignedByte(byte[] data)
        {
            return (sbyte)data[0];
        }

        public static byte GetUnsignedByte(byte[] data)
        {
            return data[0];
        }

        public static short GetSignedShort(byte[] data, CyDataEncoding type)
        {
            // Any encoding other than LittleEndian is treated as big-endian here. Example: bytes
            // {0x01, 0x02} requested as big-endian on a little-endian host are swapped to {0x02,
            // 0x01}, and ToInt16 then returns 0x0102 = 258.
            if ((BitConverter.IsLittleEndian != (type == CyDataEncoding.LittleEndian)))
            {
                // Swap reverses the whole array before the read at offset 0, so data is expected
                // to hold exactly the value's width; the caller's array is left as it was because
                // a new one is returned.
                data = Swap(data);
            }

            return BitConverter.ToInt16(data, 0);
        }

        public static ushort GetUnsignedShort(byte[] data, CyDataEncoding type)
        {
            if ((BitConverter.IsLittleEndian != (type == CyDataEncoding.LittleEndian)))
            {
                data = Swap(data);
            }

            return BitConverter.ToUInt16(data, 0);
        }

        public static int GetSignedInteger(byte[] data, CyDataEncoding type)
        {
            if ((BitConverter.IsLittleEndian != (type == CyDataEncoding.LittleEndian)))
            {
                data = Swap(data);
            }

            return BitConverter.ToInt32(data, 0);
        }

        public static uint GetUnsignedInteger(byte[] data, CyDataEncoding type)
        {
            if ((BitConverter.IsLittleEndian != (type == CyDataEncoding.LittleEndian)))
            {
                data = Swap(data);
            }

            return BitConverter.ToUInt32(data, 0);
        }

        public static long GetSignedLong(byte[] data, CyDataEncoding type)
        {
            if ((BitConverter.IsLittleEndian != (type == CyDataEncoding.LittleEndian)))
            {
                data = Swap(data);
            }

            return BitConverter.ToInt64(data, 0);
        }

        public static ulong GetUnsignedLong(byte[] data, CyDataEncoding type)
        {
            if ((BitConverter.IsLittleEndian != (type == CyDataEncoding.LittleEndian)))
            {
                data = Swap(data);
            }

            return BitConverter.ToUInt64(data, 0);
        }

        /// <summary>
        /// Floating-point values are reordered as raw IEEE 754 bit patterns, just like integers, so
        /// a double needs its eight bytes in the requested order.
        /// </summary>
        public static double GetDouble(byte[] data, CyDataEncoding type)
        {
            if ((BitConverter.IsLittleEndian != (type == CyDataEncoding.LittleEndian)))
            {
                data = Swap(data);
            }

            return BitConverter.ToDouble(data, 0);
        }

        public static float GetFloat(byte[] data, CyDataEncoding type)
        {
            if ((BitConverter.IsLittleEndian != (type == CyDataEncoding.LittleEndian)))
            {
                data = Swap(data);
            }

            return BitConverter.ToSingle(data, 0);
        }

        public static byte[] GetBytes(sbyte v)
        {
            return new byte[] { (byte)v };
        }

        public static byte[] GetBytes(byte v)
        {
            return new byte[] { v };
        }

        public static byte[] GetBytes(short v, CyDataEncoding type)
        {
            // BitConverter always produces host order, so the bytes are reversed afterwards only
            // when the requested encoding differs; e.g. short 258 on a little-endian host gives
            // {0x02, 0x01}, which becomes {0x01, 0x02} for big-endian.
            byte[] bytes = BitConverter.GetBytes(v);
            if ((BitConverter.IsLittleEndian != (type == CyDataEncoding.LittleEndian)))
            {
                bytes = Swap(bytes);
            }

            return bytes;
        }

        public static byte[] GetBytes(ushort v, CyDataEncoding type)
        {
            byte[] bytes = BitConverter.GetBytes(v);
            if ((BitConverter.IsLittleEndian != (type == CyDataEncoding.LittleEndian)))
            {
                bytes = Swap(bytes);
            }

            return bytes;
        }

        public static byte[] GetBytes(int v, CyDataEncoding type)
        {
            byte[] bytes = BitConverter.GetBytes(v);
            if ((BitConverter.IsLittleEndian != (type == CyDataEncoding.LittleEndian)))
            {
                bytes = Swap(bytes);
            }

            return bytes;
        }

        public static byte[] GetBytes(uint v, CyDataEncoding type)
        {
            byte[] bytes = BitConverter.GetBytes(v);
            if ((BitConverter.IsLittleEndian != (type == CyDataEncoding.LittleEndian)))
            {
                bytes = Swap(bytes);
            }

            return bytes;
        }

        public static byte[] GetBytes(long v, CyDataEncoding type)
        {
            byte[] bytes = BitConverter.GetBytes(v);
            if ((BitConverter.IsLittleEndian != (type == CyDataEncoding.LittleEndian)))
            {
                bytes = Swap(bytes);
            }

            return bytes;
        }

        public static byte[] GetBytes(ulong v, CyDataEncoding type)
        {
            byte[] bytes = BitConverter.GetBytes(v);
            if ((BitConverter.IsLittleEndian != (type == CyDataEncoding.LittleEndian)))
            {
                bytes = Swap(bytes);
            }

            return bytes;
        }

        public static byte[] GetBytes(float v, CyDataEncoding type)
        {
            byte[] bytes = BitConverter.GetBytes(v);
            if ((BitConverter.IsLittleEndian != (type == CyDataEncoding.LittleEndian)))
            {
                bytes = Swap(bytes);
            }

            return bytes;
        }

        public static byte[] GetBytes(double v, CyDataEncoding type)
        {
            byte[] bytes = BitConverter.GetBytes(v);
            if ((BitConverter.IsLittleEndian != (type == CyDataEncoding.LittleEndian)))
            {
                bytes = Swap(bytes);
            }

            return bytes;
        }

        /// <summary>
        /// Builds a new array in which element i is taken from position length-1-i, e.g. {1,2,3,4}
        /// becomes {4,3,2,1}; an empty array gives an empty result and a null array throws.
        /// </summary>
        static byte[] Swap(byte[] data)
        {
            // For a one-dimensional array GetLength(0) equals Length.
            int length = data.GetLength(0);
            byte[] b = new byte[length];

            for (int i = 0; i < length; i++)
            {
                b[i] = data[length - i - 1];
            }

            return b;
        }
    }
}
