/*
 * Checks the other menu and the home screen by scripting the game client against a stub game
 * server. xUnit creates a new class instance for each test, so each test gets its own server and
 * seed data. Most tests move the seeded account onto a new device folder, run a script and read
 * the screen dumps in order; some then start again on the same folder to see what was kept. The
 * beginner-calendar test starts a further server on an edited copy of the seed data, and every
 * test deletes its folders in finally blocks.
 */
using System;
using System.IO;
using System.Text.Json.Nodes;
using Xunit;

namespace Jalriren.Tests
{
	// The other menu and the home screen: the transfer code that moves the account to another device,
	// the partner take-over code, settings kept across starts and the sound test, the production facilities,
	// the banners, notices and the beginner calendar, and the debug builds' log-in by player id.
	public class OtherMenuTests : IDisposable
	{
		/// <summary>
		/// Closes the day's login bonus window first, then opens the other menu.
		/// </summary>
		const string ToOtherMenu = "call LoginBonusWindow.OnClickCloseButton\ntap OtherMenuButton\n";

		/// <summary>
		/// Stopped in Dispose, which xUnit calls after each test.
		/// </summary>
		readonly GameServer server = new GameServer();

		public void Dispose() {
			server.Dispose();
		}

		[Fact]
		public void TheIssuedTransferCodeMovesTheAccountToAnotherDevice() {
			// other stays null until the second transfer succeeds, so the finally deletes only
			// folders that exist.
			string device = Player.TransferredDevice(server.Port), other = null;
			try {
				string output = Player.Run(Player.ToHome + ToOtherMenu + "call OtherMenuSceneController.OnClickHangOverButton\nscreen\ntap ConfirmButton\n"
					+ "call OtherMenuSceneController.OnClickHinemosuTakeOverButton\nscreen\nquit\n", server.Port, device);
				Assert.True(Player.Has(Player.Screen(output, 0), "text MainText \"コード: 12345678\\nパスワード: pass1234\\n\\n機種変更コードはメモをして\\n大切に保管して下さい。\""), output);
				Assert.True(Player.Has(Player.Screen(output, 1), "window HinemosuTakeOverCodeConfirmWindow"), output);
				// A second start on the same device issues the code again from the title screen
				// and gets the same code and password.
				string title = Player.Run("call TapStartSceneController.OnClickGenerateHangOverCodeButton\nscreen\nquit\n", server.Port, device);
				Assert.True(Player.Has(Player.Screen(title, 0), "text MainText \"コード: 12345678\\nパスワード: pass1234\\n\\n機種変更コードはメモをして\\n大切に保管して下さい。\""), title);

				// The code and password shown above move the account to a fresh folder.
				other = Player.TransferredDevice(server.Port, "12345678", "pass1234");
				string home = Player.Run(Player.ToHome + "screen\nquit\n", server.Port, other);
				Assert.True(Player.Has(Player.Screen(home, 0), "text _unitNameText \"ハル\""), home);
				string old = Player.Run(Player.ToHome + "screen\nquit\n", server.Port, device);
				// After the move the first device no longer reaches the home screen.
				Assert.False(Player.Has(Player.Screen(old, 0), "scene MainMenu"), old);
			} finally {
				Directory.Delete(device, true);
				if (other != null) Directory.Delete(other, true);
			}
		}

		[Fact]
		public void SettingsAreKeptForTheNextStartAndTheSoundTestPlays() {
			string device = Player.TransferredDevice(server.Port);
			try {
				// Sets the master volume to 0.3 and applies it, taps the SE mute toggle, then
				// loads and plays the second sound-test entry.
				string output = Player.Run(Player.ToHome + ToOtherMenu + "call OtherMenuSceneController.OnClickSettingsButton\n"
					+ "slide _masterVolumeSlider 0.3\ncall SettingsSceneController.OnChangedMasterVolume\ntap _seMuteToggle\n"
					+ "call SettingsSceneController.OnClickSoundTestButton\ncall SoundListItem#2.OnClickLoad\ncall SoundListItem#2.OnClickPlay\nscreen\nquit\n", server.Port, device);
				string sound = Player.Screen(output, 0);
				Assert.True(Player.Has(sound, "scene SoundTest") && Player.Has(sound, "text _nameText \"battle02\"") && sound.Contains("text _timeSamplesText"), output);
				Assert.DoesNotContain("[Exception]", output);

				// A new start on the same device reopens the settings to read back what the first
				// run changed.
				string later = Player.Run(Player.ToHome + ToOtherMenu + "call OtherMenuSceneController.OnClickSettingsButton\nscreen\nquit\n", server.Port, device);
				string settings = Player.Screen(later, 0);
				Assert.True(Player.Has(settings, "slider _masterVolumeSlider 0.3") && Player.Has(settings, "slider _bgmVolumeSlider 0.7"), later);
				Assert.True(Player.Has(settings, "toggle _seMuteToggle off") && Player.Has(settings, "toggle _bgmMuteToggle on"), later);
			} finally {
				Directory.Delete(device, true);
			}
		}

		// The seeded money tree is full (5 stacks of 100 銭); producing takes the stack and starts its timer. Two
		// facilities run already, so a third is refused.
		[Fact]
		public void AFacilityProducesItsStackAndAThirdCannotRun() {
			string device = Player.TransferredDevice(server.Port);
			try {
				string output = Player.Run(Player.ToHome + "call LoginBonusWindow.OnClickCloseButton\ncall MainMenuSceneController.OnClickProduceableFacilityMenuButton\nscreen\n"
					+ "call ProduceableFacilityButton.OnClick\nscreen\ntap ConfirmButton\ncall ProduceableFacilityButton#2.OnClick\n"
					+ "call ProduceableFacilityMenuSceneController.OnClickActivateButton\nscreen\nquit\n", server.Port, device);
				string menu = Player.Screen(output, 0), produced = Player.Screen(output, 1), refused = Player.Screen(output, 2);
				Assert.True(Player.Has(menu, "text StackCountText \"5\"") && Player.Has(menu, "text StackCountText \"4\""), output);
				Assert.True(Player.Has(produced, "text TitleText \"生産しました\"") && Player.Has(produced, "text SelectedFacilityNameText \"銭の木\""), output);
				// Only the start of the timer is matched, so any remaining time from 00:50 to
				// 00:59 passes.
				Assert.True(!Player.Has(produced, "text StackCountText \"5\"") && produced.Contains("text TimerText \"00:5"), output);
				Assert.True(Player.Has(refused, "text MainText \"同時に稼働できる施設は2つまでです。\""), output);

				// A second start on the same device still shows no stack of 5, so the server kept
				// the production.
				string later = Player.Run(Player.ToHome + "call LoginBonusWindow.OnClickCloseButton\ncall MainMenuSceneController.OnClickProduceableFacilityMenuButton\nscreen\nquit\n", server.Port, device);
				Assert.False(Player.Has(Player.Screen(later, 0), "text StackCountText \"5\""), later);
			} finally {
				Directory.Delete(device, true);
			}
		}

		[Fact]
		public void ADebugBuildLogsInByPlayerId() {
			// An empty folder: the debug log-in runs without a transferred device.
			string device = Directory.CreateTempSubdirectory("device-").FullName;
			// Cleared in finally so that later tests in the process do not run as a debug build.
			Environment.SetEnvironmentVariable("UNITY_DEBUG_BUILD", "1");
			try {
				// Logs in as player id 1 against this test's server URL.
				string output = Player.Run("call TapStartSceneController.OnClickDebugLogin\ntype InputField 1\ntype IpAddrInputField " + server.Url + "\n"
					+ "call DebugLogin.OnClickUserIdLogin\nscreen\nquit\n", server.Port, device);
				string home = Player.Screen(output, 0);
				Assert.True(Player.Has(home, "scene MainMenu") && Player.Has(home, "text _unitNameText \"ハル\""), output);
			} finally {
				Environment.SetEnvironmentVariable("UNITY_DEBUG_BUILD", null);
				Directory.Delete(device, true);
			}
		}

		// The day's calendar's shikihime (day 4) opens her catalog page, and closing it comes back to the calendar; a
		// player who has not had the beginner calendar gets its first day after the day's normal bonus; the event banner
		// opens its page in the web view, and so does the notice button; a disc's chip shows its unit.
		[Fact]
		public void TheHomeScreenShowsTheBeginnerCalendarBannersAndNotices() {
			// Edits a copy of the seed data so that the seeded player has no beginner login-bonus
			// record.
			JsonNode data = JsonNode.Parse(File.ReadAllText(Path.Combine(GameServer.RepositoryRoot(), "stubs", "server", "data.json")));
			data["players"]["00000000-0000-4000-8000-000000000001"]["login_bonus"].AsObject().Remove("beginner");
			// A temporary file, deleted in the outer finally after the server using it has been
			// disposed.
			string file = Path.GetTempFileName();
			File.WriteAllText(file, data.ToJsonString());
			try {
				// A second server on the edited data; this test leaves the class's own server
				// unused.
				using (var beginner = new GameServer("--data", file)) {
					string device = Player.TransferredDevice(beginner.Port);
					try {
						// Screens in order: 0 the catalog page, 1 the calendar again, 2 the
						// beginner calendar after the normal bonus is closed, 3 the banner's page,
						// 4 the notice page, 5 the disc's unit.
						string output = Player.Run(Player.ToHome + "tap IconBg #2\nscreen\ncall ShikihimeCatalogDetailSceneController.onClickCloseButton\nscreen\n"
							+ "call LoginBonusWindow.OnClickCloseButton\nscreen\ncall LoginBonusWindow.OnClickCloseButton\n"
							+ "tap _bannerPrefab(Clone)\nscreen\ncall MainMenuSceneController.OnClickNoticeButton\nscreen\n"
							+ "call MainMenuSceneController.OnClickDiscCallBack 0 1\nscreen\nquit\n", beginner.Port, device);
						// The second cell that answers a tap (the first is day 2's item; money and 神力 answer none).
						Assert.True(Player.Has(Player.Screen(output, 0), "scene ShikihimeCatalogDetail") && Player.Has(Player.Screen(output, 0), "text SerifText \"……参る。\""), output);
						string back = Player.Screen(output, 1);
						Assert.True(Player.Has(back, "scene MainMenu") && Player.Has(back, "window LoginBonusWindow") && Player.Has(back, "text DateText \"4日目\""), output);
						string calendar = Player.Screen(output, 2);
						Assert.True(Player.Has(calendar, "window LoginBonusWindow") && Player.Has(calendar, "text _messageText \"ようこそ学園へ。\""), output);
						Assert.True(Player.Has(calendar, "text DateText \"2日目\"") && !Player.Has(calendar, "text DateText \"3日目\""), output);
						Assert.True(Player.Has(Player.Screen(output, 3), "text HeaderText \"イベント\""), output);
						Assert.True(Player.Has(Player.Screen(output, 4), "text HeaderText \"お知らせ\""), output);
						// The server's own log, captured by GameServer, shows the notice page
						// request answered with 200.
						Assert.Contains("GET /informations/15 200", beginner.Output);
						string disc = Player.Screen(output, 5);
						Assert.True(Player.Has(disc, "text _unitNameText \"剣の式姫\"") && Player.Has(disc, "text _unitLevelText \"Lv.6\""), output);
					} finally {
						Directory.Delete(device, true);
					}
				}
			} finally {
				File.Delete(file);
			}
		}
	}
}
