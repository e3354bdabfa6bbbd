using System.Text.RegularExpressions;
using Xunit;

namespace Jalriren.Tests
{
	// The start: the player loads the first scene, Initialize, which hands on to the title scene TapStart;
	// the title shows the client's version as "version(build)", and nothing on the way logs an error.
	public class PlayerStartTests
	{
		[Fact]
		public void StartReachesTheTitleShowingTheVersion() {
			string output = Player.Run("screen\nquit\n", Player.FreePort());

			Assert.True(Regex.IsMatch(output, @"^scene TapStart$", RegexOptions.Multiline), output);
			Assert.True(Regex.IsMatch(output, @"^text clientVersion ""[^""()]+\([^""()]+\)""$", RegexOptions.Multiline), output);
			Assert.DoesNotContain("[Exception]", output);
			Assert.DoesNotContain("[Error]", output);
		}
	}
}
