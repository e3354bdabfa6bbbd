using System.Text.RegularExpressions;
using Xunit;

namespace Jalriren.Tests
{
	// The start job for a device with no player yet (issue 8): at the title the start tap opens the terms, agreeing
	// asks about data transfer, "yes" resolves the access point and the asset-bundle masters and opens PlayerCreate;
	// there hair, job and name are chosen (a name under two characters is refused), and deciding in the confirmation
	// registers the user, creates the player, polls until it exists, logs in and plays the opening story, then the
	// tutorial story. A server under maintenance (status 102) sends the user back to the title.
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
		public void NewPlayerIsCreatedAndTheTutorialStoryPlays() {
			using (var server = new GameServer()) {
				string output = Player.Run(ToPlayerCreate + "screen\n"
					+ "tap _hairStyleTogglesGroup\ntap _hairColorTogglesGroup\ncall PlayerCreateSceneController.CharSelectToJobSelect\n"
					+ "tap _jobTogglesGroup\ncall PlayerCreateSceneController.CharSelectToNameInput\ntype _inputField 晴明\n"
					+ "call PlayerCreateSceneController.OpenPlayerCreateConfirmWindow\nscreen\n"
					+ "call PlayerCreateConfirmWindow.OnClickDecideButton\nscreen\ntap _skipButtonGO\ntap YesButton\nscreen\nquit\n", server.Port);

				string create = Screen(output, 0), confirm = Screen(output, 1), story = Screen(output, 2), tutorial = Screen(output, 3);
				Assert.True(Has(create, "scene PlayerCreate") && Has(create, "input _inputField \"\""), output);
				Assert.True(Has(confirm, "window PlayerCreateConfirmWindow") && Has(confirm, "text _playerNameText \"晴明\""), output);
				Assert.True(Has(confirm, "text _jobNameText \"武士\""), output);
				Assert.True(Has(story, "scene PlayTutorialStory"), output);
				Assert.True(Has(story, "text SerifText \"遠い昔、式姫と呼ばれる者たちがいた。\""), output);
				// Skipping the opening story downloads the bundles; TutorialManager.LoadSceneByStep (step 0) then plays the
				// tutorial story, the player's name as its speaker.
				Assert.True(Has(tutorial, "text SpeakerNameText \"晴明\"") && Has(tutorial, "text SerifText \"今日からこの学園で学ぶんだ。\""), output);
				Assert.DoesNotContain("[Exception]", output);
				Assert.DoesNotContain("[Error]", output);
				foreach (string call in new[] { "POST /api/users/register 200", "POST /api/players.json 200", "GET /api/players/check_player_created.json 200", "POST /api/users/login 200" })
					Assert.Contains(call, server.Output);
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
				Assert.DoesNotContain("/api/users/register", server.Output);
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
