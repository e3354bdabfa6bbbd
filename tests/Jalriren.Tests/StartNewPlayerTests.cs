using System.Text.RegularExpressions;
using Xunit;

namespace Jalriren.Tests
{
	// The start job for a device with no player yet (issue 8): at the title the start tap opens the terms, agreeing
	// asks about data transfer, "yes" resolves the access point and the asset-bundle masters and opens PlayerCreate;
	// there the name is checked, and deciding registers the user, creates the player, polls until it exists, logs in
	// and plays the tutorial's opening story. A server under maintenance (status 102) sends the user back to the title.
	public class StartNewPlayerTests
	{
		const string ToPlayerCreate = "call TapStartSceneController.OnClick\ncall TermsWindow.OnClickAgreeButton\ntap YesButton\n";

		// What the n-th "screen" command printed (0-based).
		static string Screen(string output, int n) {
			string[] parts = output.Split("> screen\n");
			Assert.True(parts.Length > n + 1, output);
			int end = parts[n + 1].IndexOf("\n> ");
			return end < 0 ? parts[n + 1] : parts[n + 1].Substring(0, end + 1);
		}

		static bool Has(string screen, string line) {
			return Regex.IsMatch(screen, "^" + Regex.Escape(line) + "$", RegexOptions.Multiline);
		}

		[Fact]
		public void NewPlayerIsCreatedAndTheOpeningStoryPlays() {
			using (var server = new GameServer()) {
				string output = Player.Run(ToPlayerCreate + "screen\ntype _inputField 晴明\ncall PlayerCreateSceneController.OnClickDecide\nscreen\nquit\n", server.Port);

				string create = Screen(output, 0), story = Screen(output, 1);
				Assert.True(Has(create, "scene PlayerCreate") && Has(create, "input _inputField \"\""), output);
				Assert.True(Has(story, "scene PlayTutorialStory"), output);
				Assert.True(Has(story, "text SerifText \"遠い昔、式姫と呼ばれる者たちがいた。\""), output);
				Assert.DoesNotContain("[Error]", output);
			}
		}

		[Fact]
		public void NameShorterThanTwoCharactersIsRefused() {
			using (var server = new GameServer()) {
				string output = Player.Run(ToPlayerCreate + "type _inputField 晴\ncall PlayerCreateSceneController.OpenPlayerCreateConfirmWindow\nscreen\nquit\n", server.Port);

				string screen = Screen(output, 0);
				Assert.True(Has(screen, "scene PlayerCreate") && Has(screen, "window ConfirmWindow"), output);
				Assert.True(Has(screen, "text TitleText \"名前が短すぎます\""), output);
				Assert.True(Has(screen, "text MainText \"名前は2文字以上で入力してください。\""), output);
			}
		}

		[Fact]
		public void MaintenanceReplyShowsTheMessageAndReturnsToTheTitle() {
			using (var server = new GameServer("--maintenance", "api")) {
				string output = Player.Run(ToPlayerCreate + "screen\ntap ConfirmButton\nscreen\nquit\n", server.Port);

				string notice = Screen(output, 0), title = Screen(output, 1);
				Assert.True(Has(notice, "window ConfirmWindow"), output);
				Assert.True(Has(notice, "text MainText \"ただいまメンテナンス中です。\\nしばらくお待ちください。\""), output);
				Assert.True(Has(title, "scene TapStart") && !title.Contains("window "), output);
				Assert.DoesNotContain("scene PlayerCreate", output);
			}
		}
	}
}
