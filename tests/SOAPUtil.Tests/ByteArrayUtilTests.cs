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
	}
}
