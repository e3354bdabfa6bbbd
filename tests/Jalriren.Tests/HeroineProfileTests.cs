using Xunit;

namespace Jalriren.Tests
{
	// The heroine's profile: from the overlay's HEROINE button, the comment, the player's name (shown on the
	// home screen) and the heroine's class; the class screen is also reached from the heroine's unit detail. The seeded
	// player holds the tokens of 武士 (her class), 槍術師 and まじない師.
	public class HeroineProfileTests
	{
		const string ToHeroine = "call LoginBonusWindow.OnClickCloseButton\ntap HeroineMenuButton\n";

		[Fact]
		public void CommentAndNameAreKept() {
			string output = Growth.Run(ToHeroine + "type comment よろしく\nscreen\ntap ConfirmButton\ncall HeroineMenuScene.LoadPlayerNameScene\n"
				+ "type playerName アキ\ntap decideButton\nscreen\ntap ConfirmButton\nscreen\ntap MainMenuButton\nscreen\n");

			Growth.Shows(Player.Screen(output, 0), "text MainText \"コメントを修正しました。\"");
			Growth.Shows(Player.Screen(output, 1), "text MainText \"名前を アキ\\nに変更しました。\"");
			Growth.Shows(Player.Screen(output, 2), "text playerName \"アキ\"", "input comment \"よろしく\"");
			Growth.Shows(Player.Screen(output, 3), "text _unitNameText \"アキ\"");
		}

		[Fact]
		public void ClassChangeKeepsALevelPerClass() {
			string output = Growth.Run(ToHeroine + "tap classChangeButton\nscreen\ncall JobInfo#2.OnClickChangeButton\ntap yesButton\n"
				+ "tap confirmButton\nscreen\ntap UnitMenuButton\ntap UnitFaceIcon(Clone) #1\ncall UnitDetailSceneController.OnClickJobChangeButton\n"
				+ "call JobInfo#1.OnClickChangeButton\ntap yesButton\ntap confirmButton\nscreen\n");

			string jobs = Player.Screen(output, 0);
			Growth.Shows(jobs, "text jobName \"槍術師\"", "text itemNum \"<color=#f00000>0</color>/1\"");
			// Of the five other classes, the two whose tokens she holds can be taken.
			Assert.Equal(2, Growth.Count(jobs, "button changeButton"));
			Growth.Shows(Player.Screen(output, 1), "text className \"槍術師\"", "text level \"Lv.1\"");
			Growth.Shows(Player.Screen(output, 2), "scene UnitDetail", "text JobNameText \"武士\"", "text LevelValue \"Lv.8\"");
		}
	}
}
