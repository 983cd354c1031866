/*
 * Computes CRC-16 checksums with polynomial 0x1021, processing bits most significant first, and
 * converts between byte arrays, strings and little-endian integers. Every CRC overload ends up in
 * the single-byte update. Integer overloads first lay the value out with NumToByteArrayLSB, so
 * bytes enter the CRC lowest first. The class keeps no state: callers pass in the running CRC and
 * chain the returned value into the next call. Every method reads or writes caller-supplied arrays
 * in place and never resizes them, so callers must size them.
 */
using System;
using System.Text;
namespace SOAPUtil
{
    /// <summary>
    /// Abstract and holds only static members, so it is used without an instance.
    /// </summary>
    public abstract class ByteArrayUtil
    {
        #region public static ushort CRCUpdate(ushort usnCRCValue, byte value)
        /// <summary>
        /// Update given CRC16CCITT Value with number
        /// </summary>
        public static ushort CRCUpdate(ushort usnCRCValue, ushort value)
        {
            // The low byte is fed before the high byte, so 0x1234 updates the CRC with 0x34 and
            // then 0x12.
            usnCRCValue = ByteArrayUtil.CRCUpdate(usnCRCValue,
                                                   (byte)(value & 0xFF));
            return ByteArrayUtil.CRCUpdate(usnCRCValue,
                                                   (byte)(value >> 8));
        }
        /// <summary>
        /// Update given CRC16CCITT Value with array of bytes
        /// </summary>
        public static ushort CRCUpdate(ushort usnCRCValue, byte[] buffer)
        {
            // Bytes are fed in array order. An empty array returns the incoming CRC unchanged.
            for (int i = 0; i < buffer.Length; i++)
            {
                usnCRCValue = ByteArrayUtil.CRCUpdate(usnCRCValue, buffer[i]);
            }
            return (ushort)(usnCRCValue & 0xFFFF);
        }
        /// <summary>
        /// Update given CRC16CCITT Value with array of bytes
        /// </summary>
        public static ushort CRCUpdate(ushort usnCRCValue, byte[] buffer, int index, int count)
        {
            // The loop stops at the array's end or at index+count, whichever comes first, so an
            // overlong count is clipped instead of throwing. A negative index still throws.
            for (int i = index; i < buffer.Length && i < index + count; i++)
            {
                usnCRCValue = ByteArrayUtil.CRCUpdate(usnCRCValue, buffer[i]);
            }
            return (ushort)(usnCRCValue & 0xFFFF);
        }
        /// <summary>
        /// Update given CRC16CCITT Value with byte
        /// </summary>
        public static ushort CRCUpdate(ushort usnCRCValue, Char value)
        {
            // Convert.ToByte throws OverflowException for a char above 255, so only chars in the
            // single-byte range can be checksummed.
            return ByteArrayUtil.CRCUpdate(usnCRCValue, Convert.ToByte(value));
        }
        /// <summary>
        /// Update given CRC16CCITT Value with array of bytes
        /// </summary>
        public static ushort CRCUpdate(ushort usnCRCValue, Char[] buffer)
        {
            for (int i = 0; i < buffer.Length; i++)
            {
                usnCRCValue = ByteArrayUtil.CRCUpdate(usnCRCValue, buffer[i]);
            }
            return (ushort)(usnCRCValue & 0xFFFF);
        }
        /// <summary>
        /// Update given CRC16CCITT Value with array of bytes
        /// </summary>
        public static ushort CRCUpdate(ushort usnCRCValue, Char[] buffer, int index, int count)
        {
            // Clips the range the same way as the byte-array overload. Each char passes through
            // the char overload and its range check.
            for (int i = index; i < buffer.Length && i < index + count; i++)
            {
                usnCRCValue = ByteArrayUtil.CRCUpdate(usnCRCValue, buffer[i]);
            }
            return (ushort)(usnCRCValue & 0xFFFF);
        }
        /// <summary>
        /// Update given CRC16CCITT Value with byte
        /// </summary>
        public static ushort CRCUpdate(ushort usnCRCValue, byte value)
        {
            // Multiplying by 256 moves the byte into the high half, so it is XORed into the
            // register's top eight bits.
            ushort buffer = (ushort)(value * 256);
            usnCRCValue = (ushort)(usnCRCValue ^ buffer);
            // One shift per input bit. When the top bit is set before a shift, the polynomial is
            // XORed in. Example: CRC 0 with byte 0x01 gives register 0x0100, which reaches 0x8000
            // after seven shifts; the eighth shift yields 0x1021.
            for (int i = 0; i < 8; i++)
            {
                if ((usnCRCValue & 0x8000) == 0x8000)
                {
                    usnCRCValue = (ushort)(((usnCRCValue << 1) ^ 0x1021) & 0xffff);
                }
                else
                {
                    usnCRCValue = (ushort)((usnCRCValue << 1) & 0xffff);
                }
            }
            return (ushort)(usnCRCValue & 0xFFFF);
        }
        #endregion
        #region public static ushort CRCUpdate(ushort usnCRCValue, short value)
        public static ushort CRCUpdate(ushort usnCRCValue, short value)
        {
            // The short's two's-complement bits go through the ushort overload, so -1 gives the
            // same CRC as 0xFFFF.
            return ByteArrayUtil.CRCUpdate(usnCRCValue, (ushort)value);
        }
        public static ushort CRCUpdate(ushort usnCRCValue, int value)
        {
            Byte[] buffer = new Byte[4];
            // The int is serialized into four little-endian bytes, then hashed. A negative value
            // comes out in two's complement, so -1 hashes as FF FF FF FF.
            ByteArrayUtil.NumToByteArrayLSB(value, buffer, 0);
            return ByteArrayUtil.CRCUpdate(usnCRCValue, buffer);
        }
        public static ushort CRCUpdate(ushort usnCRCValue, long value)
        {
            Byte[] buffer = new Byte[8];
            ByteArrayUtil.NumToByteArrayLSB(value, buffer, 0);
            return ByteArrayUtil.CRCUpdate(usnCRCValue, buffer);
        }
        public static ushort CRCUpdate(ushort usnCRCValue, uint value)
        {
            Byte[] buffer = new Byte[4];
            // Same layout as the int overload, with no sign adjustment.
            ByteArrayUtil.NumToByteArrayLSB(value, buffer, 0);
            return ByteArrayUtil.CRCUpdate(usnCRCValue, buffer);
        }

        public static ushort CRCUpdate(ushort usnCRCValue, string value)
        {
            // Every char must be 255 or below, or the char overload throws.
            return ByteArrayUtil.CRCUpdate(usnCRCValue, value.ToCharArray());
        }
        #endregion

        #region public static string ByteArrayToString(byte[] aInput)
        public static string ByteArrayToString(byte[] aInput)
        {
            return ByteArrayUtil.ByteArrayToString(aInput, 0, 0);
        }
        public static string ByteArrayToString(byte[] aInput, int nStart)
        {
            return ByteArrayUtil.ByteArrayToString(aInput, nStart, 0);
        }
        public static string ByteArrayToString(byte[] aInput, int nStart, int nBytes)
        {
            // A count of zero means "from nStart to the end of the array", so an empty range
            // cannot be requested.
            if (nBytes == 0)
            {
                nBytes = aInput.Length - nStart;
            }
            int nEnd = nStart + nBytes - 1;
            StringBuilder sbText = new StringBuilder(nBytes);
            for (int i = nStart; i <= nEnd; i++)
            {
                // Reading stops at the first zero byte, as for a NUL-terminated string:
                // {0x41,0x42,0x00,0x43} yields "AB". A range past the array's end throws.
                if (aInput[i] == 0)
                {
                    break;
                }
                // Each byte becomes the char with the same code.
                sbText.Append(Convert.ToChar(aInput[i]));
            }
            return sbText.ToString();
        }
        #endregion

        #region public static void StringToByteArray(string sValue, byte[] abyOutput, int nOffset, bool bAddNull)
        public static void StringToByteArray(string sValue, byte[] abyOutput,
                                             int nOffset, bool bAddNull)
        {
            int i;
            for (i = 0; i < sValue.Length; i++)
            {
                // The cast keeps only the low 8 bits of each char. There is no bounds check, so
                // abyOutput needs nOffset+Length slots, plus one more for the null.
                abyOutput[i + nOffset] = (byte)sValue[i];
            }
            if (bAddNull)
            {
                abyOutput[i + nOffset] = 0;
            }
        }
        #endregion

        #region public static long ByteArrayToNumLSB(byte[] aInput, int nStart, int nBytes, bool bSigned)
        /// <summary>
        /// Convert data in a Little-Endian format byte array to a number
        /// </summary>
        public static long ByteArrayToNumLSB(byte[] aInput, int nStart, int nBytes, bool bSigned)
        {
            long nResult = 0;

            bool bNegative = false;
            // A count of zero also resets nStart, so the whole array is decoded.
            if (nBytes == 0)
            {
                nStart = 0;
                nBytes = aInput.Length;
            }
            int nEnd = nStart + nBytes - 1;
            if (bSigned)
            {
                // The sign is the top bit of the last, most significant byte. That bit is cleared
                // in the caller's array so the sum sees only the magnitude, and it is restored
                // afterwards. The array is therefore briefly modified during the call.
                bNegative = ((aInput[nEnd] & 0x80) == 0x80);
                aInput[nEnd] = (byte)(aInput[nEnd] & 0x7f);
            }

            int nCurrentByte = 0;
            for (int i = nStart; i <= nEnd; i++)
            {
                // Byte k of the range is weighted by 256^k, which gives little-endian order.
                nResult += (long)Math.Pow(256, nCurrentByte) * aInput[nStart + nCurrentByte];
                nCurrentByte++;
            }
            if (bNegative)
            {
                // Subtracting half the range restores the sign. Example: {0xFF,0xFF} signed sums
                // to 0xFF + 0x7F*256 = 32767, then 32767 - 32768 = -1.
                nResult -= (long)(Math.Pow(256, nCurrentByte) / 2);
                aInput[nEnd] = (byte)(aInput[nEnd] | 0x80);
            }
            return nResult;
        }

        /// <summary>
        /// Convert a 16 bit Signed int to a array of bytes
        /// </summary>
        public static void NumToByteArrayLSB(short Value, byte[] abyOutput, int nOffset)
        {
            ByteArrayUtil.pvtNumToByteArrayLSB(Value, 2, true, abyOutput, nOffset);
        }

        /// <summary>
        /// Convert a 32 bit Signed int to a array of bytes
        /// </summary>
        public static void NumToByteArrayLSB(int Value, byte[] abyOutput, int nOffset)
        {
            ByteArrayUtil.pvtNumToByteArrayLSB(Value, 4, true, abyOutput, nOffset);
        }

        /// <summary>
        /// Convert a 64 bit Signed int to a array of bytes
        /// </summary>
        public static void NumToByteArrayLSB(long Value, byte[] abyOutput, int nOffset)
        {
            ByteArrayUtil.pvtNumToByteArrayLSB(Value, 8, true, abyOutput, nOffset);
        }

        /// <summary>
        /// Convert a 16 bit UnSigned int to a array of bytes
        /// </summary>
        public static void NumToByteArrayLSB(ushort Value, byte[] abyOutput, int nOffset)
        {
            ByteArrayUtil.pvtNumToByteArrayLSB(Value, 2, false, abyOutput, nOffset);
        }

        /// <summary>
        /// Convert a 32 bit UnSigned int to a array of bytes
        /// </summary>
        public static void NumToByteArrayLSB(uint Value, byte[] abyOutput, int nOffset)
        {
            ByteArrayUtil.pvtNumToByteArrayLSB(Value, 4, false, abyOutput, nOffset);
        }
        /// <summary>
        /// Writes nNumBytes little-endian bytes starting at abyOutput[nOffset]. The caller must
        /// supply room for them.
        /// </summary>
        private static void pvtNumToByteArrayLSB(long Value, int nNumBytes, bool bSigned, byte[] abyOutput, int nOffset)
        {
            bool bNeg = false;
            if (bSigned && (Value < 0))
            {
                bNeg = true;
                // A negative value is shifted up by half the range so it is non-negative, and its
                // top bit is set afterwards, which reproduces two's complement. Example: a short
                // -2 becomes 32766 = 0x7FFE; the high byte 0x7F|0x80 = 0xFF, so the output is FE
                // FF.
                Value += (long)(Math.Pow(256, nNumBytes) / 2);
            }
            int i = nNumBytes - 1;
            abyOutput[nOffset + i] = (byte)((Value >> (8 * i)) & 0xFF);
            if (bSigned)
            {
                if (bNeg)
                {
                    abyOutput[nOffset + i] = (byte)(abyOutput[nOffset + i] | 0x80);
                }
            }

            // i is decremented before each write and so equals n1, writing each remaining byte at
            // its own power of 256 down to nOffset.
            for (int n1 = nNumBytes - 2; n1 >= 0; n1--)
            {
                i--;
                abyOutput[nOffset + n1] =
                    (byte)((Value >> (8 * i)) & 0xFF);
            }
        }
        #endregion
    }
}
