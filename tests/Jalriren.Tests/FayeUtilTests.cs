using Xunit;

namespace Jalriren.Tests
{
	// Message ids of the Faye client are numbers written in base 36 by Faye.Util.
	public class FayeUtilTests
	{
		[Fact]
		public void IntToNWritesDigitsThenLetters() {
			Assert.Equal("0", Faye.Util.IntToN(0, 36));
			Assert.Equal("ff", Faye.Util.IntToN(255, 16));
			Assert.Equal("z", Faye.Util.IntToN(35, 36));
			Assert.Equal("10", Faye.Util.IntToN(36, 36));
		}

		[Fact]
		public void IntToNReadsNegativeNumbersAsUnsigned() {
			Assert.Equal("ffffffff", Faye.Util.IntToN(-1, 16));
		}
	}
}
