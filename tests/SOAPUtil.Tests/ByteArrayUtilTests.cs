using Xunit;

namespace SOAPUtil.Tests
{
	public class ByteArrayUtilTests
	{
		[Fact]
		public void Crc16CcittOfAKeyString()
		{
			// CRC-16, polynomial 0x1021, start 0, no reflection: 'A' (0x41) shifted through eight steps
			// gives 0x58E5; "123456789" gives the check value 0x31C3 of this CRC variant.
			Assert.Equal((ushort)0x58E5, ByteArrayUtil.CRCUpdate(0, "A"));
			Assert.Equal("12739", ByteArrayUtil.CRCUpdate(0, "123456789").ToString("00000"));
		}

		[Fact]
		public void NumbersGoIntoByteAndWordArraysLowPartFirst()
		{
			byte[] aBytes = new byte[8];
			ByteArrayUtil.NumToByteArrayLSB(0x0123456789ABCDEFL, aBytes, 0);
			Assert.Equal(new byte[] { 0xEF, 0xCD, 0xAB, 0x89, 0x67, 0x45, 0x23, 0x01 }, aBytes);

			// A signed value takes as many words as it has: -1 as Int32 fills two and leaves the third alone.
			ushort[] aWords = new ushort[] { 7, 7, 7 };
			WordArrayUtil.NumToWordArrayLSB(-1, aWords, 0);
			Assert.Equal(new ushort[] { 0xFFFF, 0xFFFF, 7 }, aWords);
			Assert.Equal(-1L, WordArrayUtil.WordArrayToNumLSB(aWords, 0, 2, true));
		}
	}
}
