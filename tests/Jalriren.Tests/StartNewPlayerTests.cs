using System.Text.RegularExpressions;
using Xunit;

namespace Jalriren.Tests
{
	// The start for a device with no player yet: at the title the start tap opens the terms, agreeing
	// asks about data transfer, "yes" resolves the access point and the asset-bundle masters and opens PlayerCreate;
	// there hair, job and name are chosen (a name under two characters is refused), and deciding in the confirmation
	// registers the user, creates the player, polls until it exists, logs in and plays the opening story, then the
	// tutorial story. A server under maintenance (status 102) sends the user back to the title.
	// The player here takes the second job (槍術師), hair style 2 and colour 3 (the face scene c_203 is previewed).
	public class StartNewPlayerTests
	{
		const string ToPlayerCreate = "call TapStartSceneController.OnClick\ncall TermsWindow.OnClickAgreeButton\ntap YesButton\n";

		[Fact]
		public void NewPlayerIsCreatedAndTheTutorialStoryPlays() {
			using (var server = new GameServer()) {
				string output = Player.Run(ToPlayerCreate + "screen\n"
					+ "tap HairStyle2\ntap HairColor3\ncall PlayerCreateSceneController.CharSelectToJobSelect\n"
					+ "tap Job2\ncall PlayerCreateSceneController.CharSelectToNameInput\ntype _inputField 晴明\n"
					+ "call PlayerCreateSceneController.OpenPlayerCreateConfirmWindow\nscreen\n"
					+ "call PlayerCreateConfirmWindow.OnClickDecideButton\nscreen\ntap _skipButtonGO\ntap YesButton\nscreen\nquit\n", server.Port);

				string create = Player.Screen(output, 0), confirm = Player.Screen(output, 1), story = Player.Screen(output, 2), tutorial = Player.Screen(output, 3);
				Assert.True(Player.Has(create, "scene PlayerCreate") && Player.Has(create, "input _inputField \"\""), output);
				Assert.True(Player.Has(confirm, "window PlayerCreateConfirmWindow") && Player.Has(confirm, "text _playerNameText \"晴明\""), output);
				Assert.True(Player.Has(confirm, "text _jobNameText \"槍術師\""), output);
				Assert.True(Player.Has(confirm, "toggle Job2 on") && Player.Has(confirm, "toggle HairStyle2 on") && Player.Has(confirm, "toggle HairColor3 on"), output);
				Assert.Contains("GET /asset_bundles/Android/gameobject/face_scene/c_203_0_0001 200", server.Output);
				Assert.True(Player.Has(story, "scene PlayTutorialStory"), output);
				Assert.True(Player.Has(story, "text SerifText \"遠い昔、式姫と呼ばれる者たちがいた。\""), output);
				// Skipping the opening story downloads the bundles; TutorialManager.LoadSceneByStep (step 0) then plays the
				// tutorial story, the player's name as its speaker.
				Assert.True(Player.Has(tutorial, "text SpeakerNameText \"晴明\"") && Player.Has(tutorial, "text SerifText \"今日からこの学園で学ぶんだ。\""), output);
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

				string screen = Player.Screen(output, 0);
				Assert.True(Player.Has(screen, "scene PlayerCreate") && Player.Has(screen, "window ConfirmWindow"), output);
				Assert.True(Player.Has(screen, "text TitleText \"名前が短すぎます\""), output);
				Assert.True(Player.Has(screen, "text MainText \"名前は2文字以上で入力してください。\""), output);
				Assert.DoesNotContain("/api/users/register", server.Output);
			}
		}

		[Fact]
		public void MaintenanceReplyShowsTheMessageAndReturnsToTheTitle() {
			using (var server = new GameServer("--maintenance", "api")) {
				string output = Player.Run(ToPlayerCreate + "screen\ntap ConfirmButton\nscreen\nquit\n", server.Port);

				string notice = Player.Screen(output, 0), title = Player.Screen(output, 1);
				Assert.True(Player.Has(notice, "window ConfirmWindow"), output);
				Assert.True(Player.Has(notice, "text MainText \"ただいまメンテナンス中です。\\nしばらくお待ちください。\""), output);
				Assert.True(Player.Has(title, "scene TapStart") && !title.Contains("window "), output);
				Assert.DoesNotContain("scene PlayerCreate", output);
			}
		}
	}
}
