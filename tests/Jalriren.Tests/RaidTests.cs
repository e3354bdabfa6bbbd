using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Xunit;

namespace Jalriren.Tests
{
	// The raid. レン (19191919) holds the bosses' required items; ナツ (87654321) and ハル (12345678)
	// none. From the home screen's RAID button: the boss list, a boss's room list, recruiting (the room), the battle the
	// stand-in fights in real time over Faye (sleep: real seconds), the raid result, the drops, the members to befriend
	// and the boss list again.
	public class RaidTests
	{
		const string Ren = "19191919", RenPass = "pass1919";
		// The day's login bonus and the beginner calendar's, one window each.
		public const string CloseBonuses = "call LoginBonusWindow.OnClickCloseButton\ncall LoginBonusWindow.OnClickCloseButton\n";
		const string ToRoomList = Player.ToHome + CloseBonuses + "tap RaidButton\nscreen\ntap _button #1\nscreen\n";

		static void Clean(string output) {
			Assert.DoesNotContain("[Exception]", output);
			Assert.DoesNotContain("[Error]", output);
		}

		[Fact]
		public void HostAloneBeatsTheBossAndKeepsTheRewards() {
			using (var server = new GameServer()) {
				string device = Player.TransferredDevice(server.Port, Ren, RenPass);
				try {
					string output = Player.Run(ToRoomList + "call JoinRoomListSceneController.OnClickRecruitButton\nscreen\n"
						+ "call RecruitRoomSceneController.OnClickBattleStartButton\nsleep 2\nscreen\nsleep 35\nscreen\n"
						+ "call RaidResultSceneController.OnClickNextButton\nscreen\ncall ExpeditionResultDropSceneController.OnClickNextPage\n"
						+ "call RaidFriendsApplicationSceneController.OnClickNextButton\nscreen\nquit\n", server.Port, device);
					Clean(output);
					string bosses = Player.Screen(output, 0), rooms = Player.Screen(output, 1), room = Player.Screen(output, 2);
					Assert.True(Player.Has(bosses, "text _bossNameText \"大トバリ・鬼火\""), bosses);
					Assert.True(Player.Has(bosses, "text _bossNameText \"大トバリ・土蜘蛛\""), bosses);
					Assert.True(Player.Has(bosses, "text _haveNumValue \"2\""), bosses);
					Assert.True(Player.Has(rooms, "scene JoinRoomList") && Player.Has(rooms, "text _recruitNumText \"0\""), rooms);
					Assert.True(Player.Has(room, "scene RecruitRoom") && Player.Has(room, "text PlayerNameText \"レン\""), room);
					string battle = Player.Screen(output, 3);
					// The boss gauge's name: the boss's own label fades with it, which a busy machine may reach within the 2 s.
					Assert.True(Player.Has(battle, "scene RaidBattle") && Player.Has(battle, "text Name \"大トバリ・鬼火\""), battle);
					Assert.True(Player.Has(battle, "text charaName \"剣の式姫\""), battle);
					string result = Player.Screen(output, 4), drops = Player.Screen(output, 5), after = Player.Screen(output, 6);
					Assert.True(Player.Has(result, "scene RaidResult") && Player.Has(result, "text _mapNameText \"大トバリ・鬼火\""), result);
					Assert.True(Player.Has(result, "text ExpValue \"2680/3200\""), result);
					Assert.True(Player.Has(drops, "text _itemNameText \"鬼火の欠片\"") && Player.Has(drops, "text _moneyText \"300\""), drops);
					// Back at the boss list, one of the two required items is used up; the boss's event points are told.
					Assert.True(Player.Has(after, "scene JoinBossList") && Player.Has(after, "text _haveNumValue \"1\""), after);
					Assert.True(Player.Has(after, "text MainText \"大トバリ・鬼火 : 300P × 1\\n\\n\\n合計300P獲得！\""), after);
				} finally {
					Directory.Delete(device, true);
				}
			}
		}

		// The second boss asks for two items the host lacks, so its upper item is used (UseRaidItemConfirmWindow). In the
		// battle the host has its 癒しの式姫 cast 快癒 on an ally (ability_player) and its own unit the esoterica 奥義・桜花の陣
		// on the party; each goes out under its name (the caption over the unit, shown for 2 s from the unit's next turn,
		// so three looks a second apart) and costs its MP. Then it withdraws (SurrenderButton, once its window is open):
		// the battle is lost, a raid tip shows on the boss list, no reward, the item is gone.
		[Fact]
		public void HostWithdrawsAndLosesTheUpperItem() {
			using (var server = new GameServer()) {
				string device = Player.TransferredDevice(server.Port, Ren, RenPass);
				try {
					const string Looks = "sleep 1\nscreen\nsleep 1\nscreen\nsleep 1\nscreen\n";
					string output = Player.Run(Player.ToHome + CloseBonuses + "tap RaidButton\ntap _button #2\ncall JoinRoomListSceneController.OnClickRecruitButton\n"
						+ "screen\ntap _yesButton\ncall RecruitRoomSceneController.OnClickBattleStartButton\nsleep 2\n"
						+ "tap faces2\ntap prefabActionButton(Clone) #5\n" + Looks + "tap faces0\ntap prefabEsotericaButton(Clone) #1\n" + Looks
						+ "call SurrenderButton.OnClick\nsleep 1\ntap YesButton\nsleep 12\nscreen\nquit\n", server.Port, device);
					Clean(output);
					string confirm = Player.Screen(output, 0), lost = Player.Screen(output, 7);
					Func<int, string, bool> seen = (from, line) => Enumerable.Range(from, 3).Any(n => Player.Has(Player.Screen(output, n), line));
					Assert.True(seen(1, "text text \"快癒\"") && Player.Has(Player.Screen(output, 3), "text mpText \"102\""), output);
					Assert.True(seen(4, "text text \"奥義・桜花の陣\"") && Player.Has(Player.Screen(output, 6), "text mpText \"70\""), output);
					Assert.True(Player.Has(confirm, "window UseRaidItemConfirmWindow") && Player.Has(confirm, "text _requireUpperItemText \"土蜘蛛の上証\""), confirm);
					Assert.True(Player.Has(lost, "scene JoinBossList") && Player.Has(lost, "text TitleText \"協力戦のヒント\""), lost);
					Assert.True(Player.Has(lost, "text _requireItemNameText \"土蜘蛛の上証\"") && Player.Has(lost, "text _haveNumValue \"0\""), lost);
				} finally {
					Directory.Delete(device, true);
				}
			}
		}

		[Fact]
		public async Task GuestJoinsTheHostsRoomAndFightsTheSameBattle() {
			using (var server = new GameServer()) {
				string host = Player.TransferredDevice(server.Port, Ren, RenPass), guest = Player.TransferredDevice(server.Port, "87654321", "pass5678");
				try {
					// In the room the guest sends a stamp (ありがとう, its stamp panel's second), which the host's room shows
					// with the guest's name; after the boss falls the host sends one from the battle's speak panel, which its
					// stamp log shows.
					Task<string> hosting = Task.Run(() => Player.Run(ToRoomList + "call JoinRoomListSceneController.OnClickRecruitButton\nsleep 40\nscreen\n"
						+ "call RecruitRoomSceneController.OnClickBattleStartButton\nsleep 4\ntap Button0\nsleep 1\nscreen\nsleep 30\nscreen\nquit\n", server.Port, host));
					string joined = Player.Run("sleep 12\n" + ToRoomList + "call JoinRoomsListItem.OnClickButton\nsleep 2\nscreen\ntap Button1\nsleep 60\nscreen\n"
						+ "call RaidResultSceneController.OnClickNextButton\ncall ExpeditionResultDropSceneController.OnClickNextPage\nscreen\n"
						+ "call FriendCandidatesListItem.OnClickButton\ncall RaidFriendsApplicationSceneController.OnClickApplicationButton\nscreen\nquit\n",
						server.Port, guest);
					string hosted = await hosting;
					Clean(hosted);
					Clean(joined);
					string rooms = Player.Screen(joined, 1), room = Player.Screen(joined, 2);
					Assert.True(Player.Has(rooms, "text _recruitNumText \"1\"") && Player.Has(rooms, "text PlayerNameText \"レン\""), rooms);
					Assert.True(Player.Has(room, "scene JoinRoom") && Player.Has(room, "text PlayerNameText \"ナツ\""), room);
					string recruit = Player.Screen(hosted, 2);
					Assert.True(Player.Has(recruit, "scene RecruitRoom") && Player.Has(recruit, "text PlayerNameText \"ナツ\"") && Player.Has(recruit, "text playerName \"ナツ\""), recruit);
					string won = Player.Screen(hosted, 3);
					Assert.True(Player.Has(won, "button Button7") && Player.Has(won, "text Name \"レン\""), won);
					Assert.True(Player.Has(Player.Screen(hosted, 4), "scene RaidResult"), hosted);
					Assert.Contains("POST /api/matchings/stamp.json 200", server.Output);
					string result = Player.Screen(joined, 3), friends = Player.Screen(joined, 4), offered = Player.Screen(joined, 5);
					Assert.True(Player.Has(result, "scene RaidResult") && Player.Has(result, "text _mapNameText \"大トバリ・鬼火\""), result);
					Assert.True(Player.Has(friends, "scene RaidFriendsApplication") && Player.Has(friends, "text _playerNameText \"レン\""), friends);
					Assert.True(Player.Has(offered, "text _warningMessageText \"フレンド申請済です。\""), offered);
				} finally {
					Directory.Delete(host, true);
					Directory.Delete(guest, true);
				}
			}
		}
	}

	// What the raid lobby refuses: recruiting without the boss's required item (the client greys the button, the server
	// refuses too) and a room password that names no room.
	public class RaidRefusalTests : IClassFixture<RaidRefusalTests.Server>
	{
		public sealed class Server : System.IDisposable
		{
			public readonly GameServer Game = new GameServer();
			public void Dispose() { Game.Dispose(); }
		}

		readonly GameServer server;

		public RaidRefusalTests(Server fixture) { server = fixture.Game; }

		[Fact]
		public void RecruitingWithoutTheRequiredItemIsRefused() {
			string device = Player.TransferredDevice(server.Port);
			try {
				string output = Player.Run(Player.ToHome + RaidTests.CloseBonuses + "tap RaidButton\ntap _button #1\nscreen\n"
					+ "call JoinRoomListSceneController.OnClickRecruitButton\nscreen\nquit\n", server.Port, device);
				string rooms = Player.Screen(output, 0), refused = Player.Screen(output, 1);
				Assert.True(Player.Has(rooms, "text _lackItemText \"募集に必要なアイテムが足りません。\""), rooms);
				Assert.False(Player.Has(rooms, "button _recruitButton"), rooms);
				Assert.True(Player.Has(refused, "scene JoinRoomList") && Player.Has(refused, "text MainText \"募集に必要なアイテムが足りません。\""), refused);
			} finally {
				Directory.Delete(device, true);
			}
		}

		[Fact]
		public void AWrongRoomPasswordFindsNoRoom() {
			string device = Player.TransferredDevice(server.Port);
			try {
				string output = Player.Run(Player.ToHome + RaidTests.CloseBonuses + "tap RaidButton\n"
					+ "call JoinBossListSceneController.OnClickPasswordMatchingButton\ntype PasswordInputField 9999\ntap YesButton\nscreen\nquit\n",
					server.Port, device);
				string screen = Player.Screen(output, 0);
				Assert.True(Player.Has(screen, "text TitleText \"参加できません\"") && Player.Has(screen, "text MainText \"部屋が存在しません\""), screen);
			} finally {
				Directory.Delete(device, true);
			}
		}
	}
}
