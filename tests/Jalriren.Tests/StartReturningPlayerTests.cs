using System.IO;
using System.Text.RegularExpressions;
using Xunit;

namespace Jalriren.Tests
{
	// The start for a returning player. On a new device the seeded player's transfer code moves the
	// account to this device's uuid (TapStart's transfer window); at the next start the title's tap logs in with that
	// uuid (access point, login, init, player, units, inventories, lots, party, masters, Faye), downloads the asset
	// bundles and runs MainMenu's loads: the home screen shows the heroine (named like the player) with her level,
	// and the day's login bonus window.
	public class StartReturningPlayerTests
	{
		[Fact]
		public void ReturningPlayerReachesTheHomeScreenWithTheLoginBonus() {
			string device = Directory.CreateTempSubdirectory("device-").FullName;
			try {
				using (var server = new GameServer()) {
					string transfer = Player.Run("call TapStartSceneController.OnClickHangOverButton\ntype HangOverCodeInputField 12345678\n"
						+ "type HangOverPasswordInputField pass1234\ntap YesButton\nscreen\nquit\n", server.Port, device);
					Assert.Contains("text MainText \"機種変更が完了しました。\"", transfer);

					// The first start after the transfer clears the cache (a new engine version) before logging in.
					string output = Player.Run("call TapStartSceneController.OnClick\ntap ConfirmButton\nscreen\nquit\n", server.Port, device);

					Assert.Matches(new Regex("^scene MainMenu$", RegexOptions.Multiline), output);
					Assert.Matches(new Regex("^window LoginBonusWindow$", RegexOptions.Multiline), output);
					Assert.Contains("text _unitNameText \"ハル\"", output);
					Assert.Contains("text _unitLevelText \"Lv.8\"", output);
					Assert.DoesNotContain("[Exception]", output);
					Assert.DoesNotContain("[Error]", output);
				}
			} finally {
				Directory.Delete(device, true);
			}
		}
	}
}
