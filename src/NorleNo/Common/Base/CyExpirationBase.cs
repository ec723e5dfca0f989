using System.Collections;

namespace NorleNo.Common.Base
{
    public abstract class CyExpirationBase
    {
        protected const string NeverExpiresCode = "PCISBASW";

        /// <summary>
        /// does an exusive or on 2 byte arrays
        /// </summary>
        /// <param name="leftByteArr"> first array</param>
        /// <param name="rightByteArr"> second array</param>
        /// <returns></returns>
        internal static byte[] ExclusiveOrBytes(byte[] leftByteArr, byte[] rightByteArr)
        {
            //exclusive or the bytes
            var leftBitArr = new BitArray(leftByteArr);
            var rightBitArr = new BitArray(rightByteArr);

            var xoredBit = leftBitArr.Xor(rightBitArr);
            var xoredByte = new byte[leftByteArr.Length];
            xoredBit.CopyTo(xoredByte, 0);

            return xoredByte;
        }
    }
}
