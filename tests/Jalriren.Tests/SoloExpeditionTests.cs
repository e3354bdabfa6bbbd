using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace Jalriren.Tests
{
	// The solo expedition: from the home screen's SOLO button the region list, a region's areas, the
	// rentals of two other players and the party; entering the area takes AP and opens the field, where the party walks
	// to a battle point (the battle runs inside the client against the area's enemy group), a harvest point and the
	// goal; leaving reports the cleared points and shows the exp, the drops and the friend offer to the rental's owner.
	// An area that needs more AP than the player has offers recovery with 神力, refused when there are too few; giving
	// up on the field or in a battle surrenders and goes home; in a battle the user picks a face's skill and its target
	// and sets the AI off and on; an expedition left in a battle is offered again at the next start; an area cleared
	// before is skipped with a skip ticket.
	public class SoloExpeditionTests : IClassFixture<SoloExpeditionTests.Server>
	{
		public sealed class Server : IDisposable
		{
			public readonly GameServer Game = new GameServer();
			public void Dispose() { Game.Dispose(); }
		}

		// The tests share one server, in any order: the seeded player's 30 AP pays for every area entered (5 + 8 + 5 + 6)
		// and still lets the skip test look at its area again (6); only the first test's area is cleared for the first time.
		const string ToRegions = Player.ToHome + "call LoginBonusWindow.OnClickCloseButton\ntap SoloButton\n";
		readonly GameServer server;

		public SoloExpeditionTests(Server fixture) { server = fixture.Game; }

		string Run(string commands) {
			string device = Player.TransferredDevice(server.Port);
			try {
				return Player.Run(ToRegions + commands + "quit\n", server.Port, device);
			} finally {
				Directory.Delete(device, true);
			}
		}

		static void Shows(string screen, params string[] lines) {
			foreach (string line in lines) Assert.True(Player.Has(screen, line), line + "\n" + screen);
		}

		[Fact]
		public void AreaIsClearedThroughABattleWonAndTheResults() {
			string output = Run("screen\ntap buttonPrefab(Clone) #2\nscreen\ntap woodButton #1\nscreen\ntap cellBase(Clone) #3\nscreen\n"
				+ "call SelectPartySceneController.OnClickEnterAreaButton\ntap 1012\nwait\ntap carrierButton\nscreen\ntap carrierCloseButton\ntap 1013\nwait 5\nscreen\ntap 1014\nwait 10\nscreen\n"
				+ "call ExpeditionResultExpSceneController.OnClickNextButton\nwait 5\nscreen\ncall ExpeditionResultDropSceneController.OnClickNextPage\n"
				+ "wait 5\ncall FriendApplicationSceneController.OnClickApplicationButton\nscreen\ntap ConfirmButton\nwait 3\n"
				+ "tap woodButton #1\ntap cellBase(Clone) #2\nscreen\n");

			Shows(Player.Screen(output, 0), "scene SoloBattleRegionList", "text regionName \"東の森\"", "text regionName \"西の山\"");
			Shows(Player.Screen(output, 1), "text HeaderText \"東の森\"", "text fieldName \"森の入口\"", "text enemy \"鬼火 小鬼\"",
				"text pointValue \"消費行動力 5ポイント\"", "text fieldName \"森の奥\"");
			// The other players' support units; friends (アキ) give more friend summon points than others (ナツ).
			Shows(Player.Screen(output, 2), "scene PlayerRentalList", "text userName \"アキ\"", "text friendPoint \"フレンド召喚P 10\"", "text userName \"ナツ\"",
				"text friendPoint \"フレンド召喚P 5\"");
			// The won battle's money and exp, then the harvest's money and item, counted on the field.
			Shows(Player.Screen(output, 4), "text _expText \"40\"", "text _moneyText \"30\"");
			// The party panel (the heroine holds one carrier item): the second party's unit not on the field, its HP and MP.
			Shows(Player.Screen(output, 4), "button carrierCloseButton", "text CharNameText \"弓の式姫\"", "text HpText \"125\"", "text MpText \"55\"");
			Shows(Player.Screen(output, 5), "text _moneyText \"130\"", "text _itemNumText \"1\"");
			Shows(Player.Screen(output, 6), "scene ExpeditionResultExpCarrier", "text _mapNameText \"森の入口\"", "text _expText \"100\"",
				"text _rankExpText \"10\"", "text _addedPointText \"x5\"");
			Shows(Player.Screen(output, 7), "scene ExpeditionResultDrop", "text _itemNameText \"薬草\"", "text _itemNumText \"x1\"", "text _moneyText \"130\"");
			Shows(Player.Screen(output, 8), "scene FriendApplication", "text _playerNameText \"ナツ\"", "text MainText \"フレンド申請を行いました\"");
			// Back at the party, the heroine (the first unit shown) has the 100 exp the server kept.
			Func<string, int> heroineExp = screen => int.Parse(Regex.Match(screen, "^text ExpValue \"(\\d+)/2500\"$", RegexOptions.Multiline).Groups[1].Value);
			Assert.Equal(heroineExp(Player.Screen(output, 3)) + 100, heroineExp(Player.Screen(output, 9)));
			Assert.DoesNotContain("[Exception]", output);
			Assert.DoesNotContain("[Error]", output);
			foreach (string call in new[] { "POST /api/solo_battles/enter_area.json 200", "POST /api/solo_battles/exit_mobile.json 200", "POST /api/friends/send_offer.json 200" })
				Assert.Contains(call, server.Output);
		}

		[Fact]
		public void TooLittleApOffersRecoveryRefusedWithoutEnoughPower() {
			string output = Run("tap buttonPrefab(Clone) #1\ntap woodButton #1\nscreen\ntap YesButton\ntap YesButton\nscreen\n");

			Shows(Player.Screen(output, 0), "text pointValue \"消費行動力 40ポイント\"", "text MainText \"行動力が不足しています。神力を消費して回復しますか？\"");
			Shows(Player.Screen(output, 1), "scene SoloBattleAreaList", "window ConfirmWindow", "text MainText \"神力が足りません。\"");
			Assert.Contains("GET /api/payment_shops/buy_payment_ap.json 200", server.Output);
		}

		[Fact]
		public void ExpeditionLeftInABattleIsRestartedFromTheHomeScreen() {
			string device = Player.TransferredDevice(server.Port);
			// A debug build, whose log tells each unit's action.
			Environment.SetEnvironmentVariable("UNITY_DEBUG_BUILD", "1");
			Environment.SetEnvironmentVariable("UNITY_LOG", "all");
			try {
				// The battle of 森の奥 (大猪 and 子猪, whose HP the boss gauge shows) runs while the user acts: with the AI off
				// ハル's 居合斬り waits; held, aimed at 子猪 and let go it fells it; tapped after its recast it strikes the
				// auto target; with the AI on again the AI uses it after the next recast. Then the game is left mid-battle.
				string left = Player.Run(ToRegions + "tap buttonPrefab(Clone) #2\ntap woodButton #2\ntap cellBase(Clone) #2\n"
					+ "call SelectPartySceneController.OnClickEnterAreaButton\ntap 1022\nscreen\ncall BattleUIManager.unsetAICmd\nwait 3\nscreen\n"
					+ "hold prefabActionButton(Clone) #1\nwait 0.5\ncall TargetSelector.EnterRight\nscreen\nrelease prefabActionButton(Clone) #1\nwait 1.5\nscreen\n"
					+ "wait 10\ntap prefabActionButton(Clone) #1\nscreen\nwait 1.5\nscreen\ncall BattleUIManager.SetAICmd\nwait 12\nscreen\nquit\n",
					server.Port, device);
				Environment.SetEnvironmentVariable("UNITY_LOG", null);
				Environment.SetEnvironmentVariable("UNITY_DEBUG_BUILD", null);
				string output = Player.Run("call TapStartSceneController.OnClick\nscreen\ntap YesButton\nwait 5\ntap carrierButton\nscreen\n"
					+ "tap carrierCloseButton\ntap 1022\nscreen\nhold prefabActionButton(Clone) #1\nwait 0.5\ncall TargetSelector.EnterRight\n"
					+ "release prefabActionButton(Clone) #1\nwait\nscreen\ntap 1023\nwait 5\ntap 1024\nwait 10\nscreen\nquit\n", server.Port, device);

				Assert.DoesNotContain("[Exception]", left);
				// ハル's MP (the first face's): 5 for each use of 居合斬り, none while the AI is off.
				Func<int, string> haruMp = n => Regex.Match(Player.Screen(left, n), "^text mpText \"(\\d+)\"$", RegexOptions.Multiline).Groups[1].Value;
				Shows(Player.Screen(left, 0), "scene SoloBattle", "text unitName \"大猪\"", "text Name \"子猪\"", "text Num \"400\"");
				Assert.Equal(new[] { "90", "90", "90", "85", "85", "80", "75" }, Enumerable.Range(0, 7).Select(haruMp));
				Shows(Player.Screen(left, 2), "text skillName \"居合斬り\"", "text targetName \"子猪\"");
				// 子猪 falls to the skill's own damage, before any other attack on it.
				Shows(Player.Screen(left, 3), "text Num \"0\"");
				Assert.Contains("ハルが子猪に技発動", left);
				Assert.DoesNotContain("が子猪に-", left);
				// The face shows the skill set (its kind) until the unit acts.
				Shows(Player.Screen(left, 4), "text skillName \"技\"");
				Shows(Player.Screen(output, 0), "scene MainMenu", "text MainText \"中断した所から再開しますか？\"");
				// The field comes back before the battle: the party panel holds the second party (弓の式姫 alone), and
				// the battle is fought again by the first, the heroine in it, her 居合斬り felling 子猪 again.
				Shows(Player.Screen(output, 1), "scene SoloBattleField", "text _expText \"0\"", "text CharNameText \"弓の式姫\"");
				Assert.False(Player.Has(Player.Screen(output, 1), "text CharNameText \"ハル\""), output);
				Shows(Player.Screen(output, 2), "scene SoloBattle", "text charaName \"ハル\"", "text charaName \"剣の式姫\"");
				// The won battle's rewards (大猪: exp 80, money 60), then the goal.
				Shows(Player.Screen(output, 3), "scene SoloBattleField", "text _expText \"80\"", "text _moneyText \"60\"");
				// The rental, フユ's 弓の式姫 (a job the party lacks), shows on the result.
				Shows(Player.Screen(output, 4), "scene ExpeditionResultExpCarrier", "text _mapNameText \"森の奥\"", "text _expText \"170\"", "text JobNameText \"弓の式姫\"");
				Assert.Contains("POST /api/solo_battles/restart.json 200", server.Output);
				Assert.DoesNotContain("[Exception]", output);
			} finally {
				Environment.SetEnvironmentVariable("UNITY_LOG", null);
				Environment.SetEnvironmentVariable("UNITY_DEBUG_BUILD", null);
				Directory.Delete(device, true);
			}
		}

		[Fact]
		public void SurrenderingMidBattleGoesHome() {
			// レン, whose AP this test spends (and whose transfer keeps the rentals' order, レン's being the last): the
			// battle's suspend button opens the field menu, whose give-up surrenders.
			string device = Player.TransferredDevice(server.Port, "19191919", "pass1919");
			try {
				string output = Player.Run(Player.ToHome + RaidTests.CloseBonuses + "tap SoloButton\ntap buttonPrefab(Clone) #2\ntap woodButton #2\n"
					+ "tap cellBase(Clone) #1\ncall SelectPartySceneController.OnClickEnterAreaButton\ntap 1022\nwait 3\nscreen\n"
					+ "call SoloBattleScene.SuspendAndOpenMenu\ncall SoloBattleFieldMenuWindow.OnClickGiveUpButton\nscreen\ntap YesButton\nscreen\nquit\n",
					server.Port, device);
				string later = Player.Run("call TapStartSceneController.OnClick\nscreen\nquit\n", server.Port, device);

				Shows(Player.Screen(output, 0), "scene SoloBattle", "text unitName \"大猪\"", "text charaName \"レン\"");
				Shows(Player.Screen(output, 1), "window YesNoWindow", "text title \"東の森 森の奥\"", "text MainText \"ここで取得したものは全て失われます\\n本当に諦めますか？\"");
				Shows(Player.Screen(output, 2), "scene MainMenu", "text _unitNameText \"レン\"");
				// The server has dropped the expedition: the next start offers no restart.
				Shows(Player.Screen(later, 0), "scene MainMenu");
				Assert.DoesNotContain("中断した所から再開しますか？", Player.Screen(later, 0));
				Assert.DoesNotContain("[Exception]", output);
			} finally {
				Directory.Delete(device, true);
			}
		}

		[Fact]
		public void ClearedAreaIsSkippedWithASkipTicketOnlyWhileOneIsLeft() {
			string output = Run("tap buttonPrefab(Clone) #1\ntap woodButton #2\ntap cellBase(Clone) #3\nscreen\n"
				+ "call SelectPartySceneController.OnClickSkipAreaButton\ntap YesButton\nwait 8\nscreen\n"
				+ "call ExpeditionResultExpSceneController.OnClickNextButton\nwait 5\ncall ExpeditionResultDropSceneController.OnClickNextPage\nwait 5\n"
				+ "call FriendApplicationSceneController.OnClickNextButton\nwait 3\ntap woodButton #2\ntap cellBase(Clone) #1\n"
				+ "call SelectPartySceneController.OnClickSkipAreaButton\nscreen\n");

			Shows(Player.Screen(output, 0), "scene SelectParty", "text fieldName \"山の麓\"", "text _skipTicketNumText \"1 / 1\"");
			// The whole area counts: its exp (70) and the battle's (鬼火 and 小鬼: 40).
			Shows(Player.Screen(output, 1), "scene ExpeditionResultExpCarrier", "text _mapNameText \"山の麓\"", "text _expText \"110\"");
			Shows(Player.Screen(output, 2), "text _skipTicketNumText \"0 / 1\"", "text MainText \"遠征スキップ可能な条件を満たしていません。\"");
			Assert.Contains("POST /api/solo_battles/skip_area.json 200", server.Output);
			Assert.DoesNotContain("[Exception]", output);
		}

		[Fact]
		public void GivingUpOnTheFieldSurrendersAndGoesHome() {
			string output = Run("tap buttonPrefab(Clone) #2\ntap woodButton #1\ntap cellBase(Clone) #2\ncall SelectPartySceneController.OnClickEnterAreaButton\n"
				+ "tap MenuButton\ncall SoloBattleFieldMenuWindow.OnClickGiveUpButton\nscreen\ntap YesButton\nwait 5\nscreen\n");

			Shows(Player.Screen(output, 0), "text title \"東の森 森の入口\"", "text MainText \"ここで取得したものは全て失われます\\n本当に諦めますか？\"");
			Shows(Player.Screen(output, 1), "scene MainMenu", "text _unitNameText \"ハル\"");
			Assert.Contains("POST /api/solo_battles/surrender.json 200", server.Output);
			Assert.DoesNotContain("[Exception]", output);
		}
	}
}
