/*
 * Converts between arrays of 16-bit words and CRC checksums, strings and integers, with integers
 * stored least significant word first. The two CRC routines run the same per-word step from a
 * start value of 0xffff with polynomial 0x1021. The integer routines encode signed values through
 * a sign-bit offset instead of bitwise negation. No state is kept between calls, but
 * WordArrayToNumLSB briefly changes the caller's array while it runs.
 */
using System;
namespace SOAPUtil
{
    public abstract class WordArrayUtil
    {

        /// <summary>
        /// Covers indices from nStart up to but not including nEnd, so an empty range returns
        /// 0xffff unchanged.
        /// </summary>
        public static ushort CalcCheckSum(ushort[] aInput, int nStart, int nEnd)
        {
            ushort usnCRCValue = 0xffff;

            for (int i = nStart; i < nEnd; i++)
            {
                // Multiplying by 256 and truncating to ushort moves the word's low byte into the
                // high byte and drops its high byte: 0x1234 becomes 0x3400.
                ushort buffer = (ushort)(aInput[i] * 256);
                usnCRCValue = (ushort)(usnCRCValue ^ buffer);
                for (int n1 = 0; n1 < 8; n1++)
                {
                    // When bit 15 is set, the shift pushes it out and the polynomial is XORed in;
                    // otherwise the value is only shifted.
                    if ((usnCRCValue & 0x8000) == 0x8000)
                    {
                        usnCRCValue = (ushort)(((usnCRCValue << 1) ^ 0x1021) & 0xffff);
                    }
                    else
                    {
                        usnCRCValue = (ushort)((usnCRCValue << 1) & 0xffff);
                    }
                }
            }
            return (ushort)(usnCRCValue & 0xFFFF);
        }

        /// <summary>
        /// Runs the same step over the whole array from a caller-supplied running value. Feeding
        /// each result into the next call, starting from 0xffff, gives the same result as one
        /// CalcCheckSum over the joined words.
        /// </summary>
        public static ushort CRCUpdate(ushort usnCRCValue, ushort[] aInput)
        {
            for (int i = 0; i < aInput.Length; i++)
            {
                ushort buffer = (ushort)(aInput[i] * 256);
                usnCRCValue = (ushort)(usnCRCValue ^ buffer);
                for (int n1 = 0; n1 < 8; n1++)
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
            }
            return (ushort)(usnCRCValue & 0xFFFF);
        }

        public static string WordArrayToString(ushort[] aInput)
        {
            return WordArrayUtil.WordArrayToString(aInput, 0, 0);
        }
        public static string WordArrayToString(ushort[] aInput, int nStart)
        {
            return WordArrayUtil.WordArrayToString(aInput, nStart, 0);
        }
        /// <summary>
        /// An nWords of 0 means "to the end of the array". Reading stops early at the first zero
        /// word, and each word becomes one UTF-16 char.
        /// </summary>
        public static string WordArrayToString(ushort[] aInput, int nStart, int nWords)
        {
            string sResult = string.Empty;
            if (nWords == 0)
            {
                nWords = aInput.Length - nStart;
            }
            int nEnd = nStart + nWords - 1;
            for (int i = nStart; i <= nEnd; i++)
            {
                if (aInput[i] == 0)
                {
                    break;
                }
                sResult += Convert.ToChar(aInput[i]);
            }
            return sResult;
        }
        public static void StringToWordArray(string sValue, ushort[] abyOutput,
                                             int nOffset, bool bAddNull)
        {
            throw new ApplicationException("StringToWordArray() Not implemented");
        }

        /// <summary>
        /// An nWords of 0 reads the whole array and ignores nStart. Word k is weighted by 65536^k.
        /// </summary>
        public static long WordArrayToNumLSB(ushort[] aInput, int nStart, int nWords, bool bSigned)
        {
            long nResult = 0;

            bool bNegative = false;
            if (nWords == 0)
            {
                nStart = 0;
                nWords = aInput.Length;
            }
            int nEnd = nStart + nWords - 1;
            if (bSigned)
            {
                // For signed reads, bit 15 of the top word is the sign. It is cleared here and set
                // again below, so the caller's array is back as it was on return.
                bNegative = ((aInput[nEnd] & 0x8000) == 0x8000);
                aInput[nEnd] = (ushort)(aInput[nEnd] & 0x7fff);
            }

            int nCurrentByte = 0;
            for (int i = nStart; i <= nEnd; i++)
            {
                nResult += (long)Math.Pow(0x10000, nCurrentByte) * aInput[nStart + nCurrentByte];
                nCurrentByte++;
            }
            if (bNegative)
            {
                // Subtracting half the full range turns the masked magnitude into two's
                // complement: one word 0xFFFF gives 0x7FFF = 32767, minus 32768 = -1.
                nResult -= (long)(Math.Pow(0x10000, nCurrentByte) / 2);
                aInput[nEnd] = (ushort)(aInput[nEnd] | 0x8000);
            }
            return nResult;
        }

        /// <summary>
        /// Convert a 16 bit Signed int to a array of words
        /// </summary>
        public static void NumToWordArrayLSB(short Value, ushort[] aOutput, int nOffset)
        {
            WordArrayUtil.pvtNumToWordArrayLSB(Value, 1, true, aOutput, nOffset);
        }

        /// <summary>
        /// Convert a 32 bit Signed int to a array of words
        /// </summary>
        public static void NumToWordArrayLSB(int Value, ushort[] aOutput, int nOffset)
        {
            WordArrayUtil.pvtNumToWordArrayLSB(Value, 2, true, aOutput, nOffset);
        }

        /// <summary>
        /// Convert a 64 bit Signed int to a array of words
        /// </summary>
        public static void NumToWordArrayLSB(long Value, ushort[] aOutput, int nOffset)
        {
            for (int n1 = 0; n1 < 4; n1++)
            {
                // An arithmetic shift keeps the sign bits, and the unchecked cast keeps the low 16
                // bits, so -1 fills all four words with 0xFFFF.
                aOutput[nOffset + n1] = unchecked((ushort)(Value >> (16 * n1)));
            }
        }

        /// <summary>
        /// Convert a 16 bit UnSigned int to a array of words
        /// </summary>
        public static void NumToWordArrayLSB(ushort Value, ushort[] aOutput, int nOffset)
        {
            WordArrayUtil.pvtNumToWordArrayLSB(Value, 2, false, aOutput, nOffset);
        }

        /// <summary>
        /// Convert a 32 bit UnSigned int to a array of words
        /// </summary>
        public static void NumToWordArrayLSB(uint Value, ushort[] aOutput, int nOffset)
        {
            WordArrayUtil.pvtNumToWordArrayLSB(Value, 4, false, aOutput, nOffset);
        }

        private static void pvtNumToWordArrayLSB(long Value, int nNumWords, bool bSigned, ushort[] aOutput, int nOffset)
        {
            bool bNeg = false;
            if (bSigned && (Value < 0))
            {
                bNeg = true;
                // Adding half the range makes a negative value non-negative before its words are
                // split. For one word, -1 becomes 32767, and setting bit 15 below gives 0xFFFF.
                Value += (long)(Math.Pow(0x10000, nNumWords) / 2);

            }
            int i = nNumWords - 1;
            // The top word is the value divided by 65536^(n-1). The double result is truncated by
            // the cast.
            aOutput[nOffset + i] = (ushort)(Value / Math.Pow(0x10000, i));
            if (bSigned)
            {
                if (bNeg)
                {
                    aOutput[nOffset + i] = (ushort)(aOutput[nOffset + i] | (ushort)0x8000);
                }
            }
            // Here i equals n1 after its decrement. Each lower word masks off the bits above
            // 65536^(n1+1) and divides by 65536^n1. For 0x12345 in two words this gives top 1 and
            // low 0x2345.
            for (int n1 = nNumWords - 2; n1 >= 0; n1--)
            {
                i--;
                aOutput[nOffset + n1] =
                    (ushort)((Value & (long)(Math.Pow(0x10000, i + 1) - 1)) / Math.Pow(0x10000, i));
            }
        }
    }
}
