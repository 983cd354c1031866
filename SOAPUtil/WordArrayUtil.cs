using System;

namespace SOAPUtil
{
    /// <summary>
    /// class for manipulating word arrays
    /// </summary>
    public abstract class WordArrayUtil
    {
        /// <summary>
        /// calculate the CRC value
        /// </summary>
        /// <param name="aInput">input array</param>
        /// <param name="nStart">first index</param>
        /// <param name="nEnd">end index (exclusive)</param>
        /// <returns></returns>
        public static UInt16 CalcCheckSum(UInt16[] aInput, Int32 nStart, Int32 nEnd)
        {
            // CRC-16 with polynomial 0x1021 and start value 0xFFFF. An empty range (nStart >=
            // nEnd) returns 0xFFFF unchanged.
            UInt16 crc = 0xFFFF;

            for (Int32 temp = nStart; temp < nEnd; temp++)
            {
                // Only the low byte of each word reaches the CRC. The shift by 8 followed by the
                // cast to UInt16 drops the high byte, so 0x1234 and 0x0034 give the same result.
                UInt16 grc = (UInt16)(aInput[temp] << 8);
                crc = (UInt16)(crc ^ grc);

                for (int bit = 0; bit < 8; bit++)
                {
                    if ((crc & 0x8000) == 0x8000)
                        crc = (UInt16)(((crc << 1) ^ 0x1021) & 0xFFFF);
                    else
                        crc = (UInt16)((crc << 1) & 0xFFFF);
                }
           }

            return (UInt16)(crc & 0xFFFF);
        }

        /// <summary>
        /// Same per-word step as CalcCheckSum, but it continues from a caller-supplied value over
        /// the whole array. CRCUpdate(0xFFFF, a) equals CalcCheckSum(a, 0, a.Length), and feeding
        /// an array in consecutive pieces gives the same result as feeding it at once.
        /// </summary>
        public static UInt16 CRCUpdate(UInt16 usnCRCValue, UInt16[] aInput)
        {

            for (int i = 0; i < aInput.Length; i++)
            {
                UInt16 grc = (UInt16)(aInput[i] << 8);
                usnCRCValue = (UInt16)(usnCRCValue ^ grc);

                for (int bit = 0; bit < 8; bit++)
                {
                    if ((usnCRCValue & 0x8000) == 0x8000)
                        usnCRCValue = (UInt16)(((usnCRCValue << 1) ^ 0x1021) & 0xFFFF);
                    else
                        usnCRCValue = (UInt16)((usnCRCValue << 1) & 0xFFFF);
                }
            }

            return (UInt16)(usnCRCValue & 0xFFFF);

        }

        /// <summary>
        /// converts a word array to a string
        /// </summary>
        /// <param name="aInput">array to be converted</param>
        /// <returns>converted string</returns>
        public static string WordArrayToString(UInt16[] aInput)
        {
            return WordArrayToString(aInput, 0, 0);
        }
        /// <summary>
        /// converts a word array to a string
        /// </summary>
        /// <param name="aInput">array to be converted</param>
        /// <param name="nStart">first character to start the conversion</param>
        /// <returns>converted string</returns>
        public static string WordArrayToString(UInt16[] aInput, Int32 nStart)
        {
            return WordArrayToString(aInput, nStart, 0);
        }
        /// <summary>
        /// converts a word array to a string
        /// </summary>
        /// <param name="aInput">array to be converted</param>
        /// <param name="nStart">first character to start the conversion</param>
        /// <param name="nWords">number of words in the array</param>
        /// <returns></returns>
        public static string WordArrayToString(UInt16[] aInput, Int32 nStart, Int32 nWords)
        {
            string sReturn = string.Empty;
            // nWords of 0 means everything from nStart to the end, so a zero-length conversion
            // cannot be requested. A range past the end of the array throws
            // IndexOutOfRangeException.
            if (nWords == 0)
                nWords = aInput.Length - nStart;

            for (int nCount = nStart; nCount < (nStart + nWords); nCount++)
            {
                // A zero word ends the string early: {0x48, 0x69, 0, 0x41} gives "Hi".
                if (aInput[nCount] == 0)
                    break;
                // Each word is taken as one UTF-16 code unit.
                sReturn += Convert.ToChar(aInput[nCount]);
            }
            return sReturn;
        }
        /// <summary>
        /// Method not implemented because I want to avoid weird character conversions due to invalid unicode.
        /// </summary>
        /// <param name="sValue"></param>
        /// <param name="abyOutput"></param>
        /// <param name="nOffset"></param>
        /// <param name="bAddNull"></param>
        public static void StringToWordArray(string sValue, UInt16[] abyOutput, Int32 nOffset, bool bAddNull)
        {
            //                throws an Application exception as this method has not bee implemented.
            throw new System.ApplicationException("StringToWordArray() Not implemented");
        }

        /// <summary>
        /// convert an array to a num starting with the least significant byte
        /// </summary>
        /// <param name="aInput">input array to convert</param>
        /// <param name="bSigned">true if the number is signed.</param>
        /// <returns>converted number</returns>
        public static Int64 WordArrayToNumLSB(UInt16[] aInput, Int32 nStart, Int32 nWords, bool bSigned)
        {
            Int64 nRetValue = 0;
            Int32 nCount;
            Int32 nBase = 0;
            bool bSigFlag = false;

            // Unlike WordArrayToString, nWords of 0 also resets nStart, so the whole array is read
            // whatever nStart was.
            if (nWords == 0)
            {
                nStart = 0;
                nWords = aInput.Length;
            }
            Int32 nEnd = nStart + nWords - 1;

            //Correct the input array to get rid of the sigend portion.
            if (bSigned)
            {
                // The top bit of the last (most significant) word is the sign. It is cleared in
                // the caller's array for the sum and set back before return, so the array is
                // modified in place while this runs.
                bSigFlag = ((aInput[nEnd] & 0x8000) == 0x8000);
                aInput[nEnd] = (UInt16)(aInput[nEnd] & 0x7FFF);
            }

            for (nCount = nStart; nCount <= nEnd; nCount++)
            {
                // Word i from nStart has weight 65536^i. The power is cast to Int64 before
                // multiplying, so the product is integer arithmetic.
                nRetValue += (Int64)System.Math.Pow((double)65536, (double)nBase) * aInput[nStart + nBase];
                nBase++;
            }

            if (bSigFlag)
            {
                // nBase now equals nWords, so this subtracts 2^(16*nWords-1), which gives two's
                // complement. One word {0xFFFF} reads as 0x7FFF = 32767, minus 32768 = -1.
                nRetValue -= (Int64)(System.Math.Pow(65536, nBase) / 2.0);
                aInput[nEnd] = (UInt16)(aInput[nEnd] | 0x8000);
            }

            return nRetValue;
        }

        /// <summary>
        /// Converts signed 16 bit to a word array
        /// </summary>
        /// <param name="Value">Value to convert</param>
        /// <param name="aOutput">UInt16 array</param>
        /// <param name="nOffset">Offset into the UInt16 array to write.</param>
        public static void NumToWordArrayLSB(Int16 Value, UInt16[] aOutput, Int32 nOffset)
        {
            // One word is written for a 16-bit value: -1 gives {0xFFFF}.
            pvtNumToWordArrayLSB(Value, 1, true, aOutput, nOffset);
        }
        /// <summary>
        /// Converts signed 32 bit to a word array
        /// </summary>
        /// <param name="Value">Value to convert</param>
        /// <param name="aOutput">UInt16 array</param>
        /// <param name="nOffset">Offset into the UInt16 array to write.</param>
        public static void NumToWordArrayLSB(Int32 Value, UInt16[] aOutput, Int32 nOffset)
        {
            pvtNumToWordArrayLSB(Value, 2, true, aOutput, nOffset);
        }
        /// <summary>
        /// Converts signed 64 bit to a word array
        /// </summary>
        /// <param name="Value">Value to convert</param>
        /// <param name="aOutput">UInt16 array</param>
        /// <param name="nOffset">Offset into the UInt16 array to write.</param>
        public static void NumToWordArrayLSB(Int64 Value, UInt16[] aOutput, Int32 nOffset)
        {
            for (Int32 nWord = 0; nWord < 4; nWord++)
                aOutput[nOffset + nWord] = (UInt16)((Value >> (16 * nWord)) & 0xFFFF);
        }

        /// <summary>
        /// Converts unsigned 16 bit to a word array
        /// </summary>
        /// <param name="Value">Value to convert</param>
        /// <param name="aOutput">UInt16 array</param>
        /// <param name="nOffset">Offset into the UInt16 array to write.</param>
        public static void NumToWordArrayLSB(UInt16 Value, UInt16[] aOutput, Int32 nOffset)
        {
            // Two words here as well; 0x1234 gives {0x1234, 0x0000}.
            pvtNumToWordArrayLSB(Value, 2, false, aOutput, nOffset);
        }
        /// <summary>
        /// Converts unsigned 32 bit to a word array
        /// </summary>
        /// <param name="Value">Value to convert</param>
        /// <param name="aOutput">UInt16 array</param>
        /// <param name="nOffset">Offset into the UInt16 array to write.</param>
        public static void NumToWordArrayLSB(UInt32 Value, UInt16[] aOutput, Int32 nOffset)
        {
            pvtNumToWordArrayLSB(Value, 4, false, aOutput, nOffset);
        }

        /// <summary>
        /// Private implementation for the NumToWordArrayLSB public methods
        /// </summary>
        /// <param name="Value">Value to convert</param>
        /// <param name="nNumWords">number of words to convert.</param>
        /// <param name="bSigned">true if the number is signed.</param>
        /// <param name="aOutput">UInt16 array</param>
        /// <param name="nOffset">Offset into the UInt16 array to write.</param>
        private static void pvtNumToWordArrayLSB(Int64 Value, Int32 nNumWords, bool bSigned, UInt16[] aOutput, Int32 nOffset)
        {
            // Writes nNumWords words at aOutput[nOffset] upward, least significant first, so
            // aOutput must hold at least nOffset + nNumWords words.
            Int32 nBase;
            bool bSigFlag = false;

            if (bSigned && Value < 0)
            {
                bSigFlag = true;
                // Negative values are shifted up by 2^(16*nNumWords-1) here and get 0x8000 in the
                // top word below; together these give two's complement. For Int32 -1 over two
                // words: -1 + 2^31 = 0x7FFFFFFF, top word 0x7FFF | 0x8000 = 0xFFFF.
                Value += (Int64)(System.Math.Pow(65536.0, (double)nNumWords) / 2.0);
            }

            nBase = nNumWords - 1;
            //Set the most significant bytes sign with 0x8000            
            aOutput[nOffset + nBase] = (UInt16)(Value / System.Math.Pow(65536.0, (double)nBase));
            if (bSigned)
            {
                if (bSigFlag)
                    aOutput[nOffset + nBase] |= 0x8000;
            }

            for (Int32 nCurrByte = nNumWords - 2; nCurrByte >= 0; nCurrByte--)
            {
                nBase--;
                // Word k = (Value mod 65536^(k+1)) / 65536^k, with the cast truncating the
                // quotient.
                aOutput[nOffset + nCurrByte] = (UInt16)((Value & (Int64)(Math.Pow(65536.0, (double)(nBase + 1)) - 1)) / Math.Pow(65536.0, (double)nBase));
            }
        }
    }
}
