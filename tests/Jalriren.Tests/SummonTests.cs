using System.IO;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using Xunit;

namespace Jalriren.Tests
{
	// Summoning: the overlay's summon menu opens SummonIntroduction; gold lots are paid from 神力 and their
	// units join the unit list, skill-book lots from 神力 too, item lots once a day free and else from friend points; the
	// select summon turns a summon item and souls into the chosen unit; the rates, the law and rule pages, and the home
	// screen's friend point window lead there too. The unit catalog knows the summoned unit and plays its story.
	// Each test has its own server, with data.json's summoner (ミナ: 60 神力, 700 friend points, 3 summon items, 6 souls).
	public class SummonTests
	{
		const string Home = Player.ToHome + "call LoginBonusWindow.OnClickCloseButton\n";

		// With power, the summoner starts with that much 神力 (a copy of data.json).
		static string FromHome(string commands, out string server, int? power = null) {
			string data = Path.GetTempFileName();
			JsonNode seed = JsonNode.Parse(File.ReadAllText(Path.Combine(GameServer.RepositoryRoot(), "stubs", "server", "data.json")));
			if (power != null) seed["players"]["00000000-0000-4000-8000-000000000016"]["player"]["point"] = power;
			File.WriteAllText(data, seed.ToJsonString());
			using (var s = new GameServer("--data", data)) {
				string device = Player.TransferredDevice(s.Port, "16161616", "pass1616");
				try {
					string output = Player.Run(Home + commands + "quit\n", s.Port, device);
					Assert.DoesNotContain("[Exception]", output);
					Assert.DoesNotContain("[Error]", output);
					server = s.Output;
					return output;
				} finally {
					Directory.Delete(device, true);
					File.Delete(data);
				}
			}
		}

		// The n-th screen shows every one of these lines.
		static void Shows(string output, int n, params string[] lines) {
			string screen = Player.Screen(output, n);
			foreach (string line in lines) Assert.True(Player.Has(screen, line), screen);
		}

		// The n-th screen shows this many lines matching the pattern.
		static void Counts(string output, int n, string pattern, int count) {
			string screen = Player.Screen(output, n);
			Assert.True(Regex.Matches(screen, "^" + pattern + "$", RegexOptions.Multiline).Count == count, screen);
		}

		[Fact]
		public void GoldSummonsArePaidFromPowerAndJoinTheUnitList() {
			string output = FromHome("call FriendGachaPointWindow.OnClickOkButton\ntap SummonMenuButton\n"
				+ "call SummonIntroductionSceneController.OnClickGoldSummonButton\nscreen\ncall ConfirmSummonWindow.OnClickSummonButton\n"
				+ "tap SummonAnimation\nwait 4\nscreen\ntap SummonMenuButton\n"
				+ "call SummonIntroductionSceneController.OnClickChainGoldSummonButton\nscreen\ncall ConfirmSummonWindow.OnClickSummonButton\n"
				+ "tap ChainAnimation\nwait 6\ntap ResultUnit\nwait 6\ntap ResultUnit\nwait 6\ntap ResultUnit\nwait 6\nscreen\n"
				+ "call SummonResultSceneController.OnClickCloseButton\nscreen\ncall GachaPresentWindow.OnClickCloseButton\ntap UnitMenuButton\nscreen\n", out _);

			Shows(output, 0, "text _havePowerNum \"60\"", "text _usePowerNum \"5\"");
			Shows(output, 1, "scene Summon");
			Counts(output, 1, "text JobNameText \".+の式姫\"", 1);
			Shows(output, 2, "text _havePowerNum \"55\"", "text _summonChainNum \"召喚10回：\"");
			// The chain's animation pops the units one by one; a unit new to the player waits for a tap.
			Shows(output, 3, "scene SummonResult");
			Counts(output, 3, "text CharName \".+の式姫\"", 10);
			// The eleventh gold summon passed the present campaign's first count: its reward shows back at the introduction.
			Shows(output, 4, "window GachaPresentWindow", "text _itemName \"「霊水」x3\"");
			Shows(output, 5, "scene UnitList", "text CurrentUnitNumber \"13\"");
		}

		[Fact]
		public void TooLittlePowerRefusesTheGoldSummon() {
			string output = FromHome("call FriendGachaPointWindow.OnClickOkButton\ntap SummonMenuButton\n"
				+ "call SummonIntroductionSceneController.OnClickGoldSummonButton\nscreen\ncall ConfirmSummonWindow.OnClickSummonButton\nscreen\n"
				+ "tap ConfirmButton\ntap UnitMenuButton\nscreen\n", out _, power: 3);

			Shows(output, 0, "text _havePowerNum \"3\"", "text _explainText \"神力が不足しています\"");
			Assert.False(Player.Has(Player.Screen(output, 0), "button _summonButton"));
			// Sent anyway, the lot is refused by the server and nothing is drawn: the unit list holds the two units as before.
			Shows(output, 1, "scene SummonIntroduction", "text MainText \"神力が不足しています。\"");
			Shows(output, 2, "text CurrentUnitNumber \"2\"");
		}

		[Fact]
		public void SkillBookAndItemSummonsFillTheResultList() {
			string output = FromHome("call FriendGachaPointWindow.OnClickOkButton\ntap SummonMenuButton\ntap Skill\n"
				+ "call SummonIntroductionSceneController.OnClickSkillBookSummonButton\ncall ConfirmSkillBookSummonWindow.OnClickSummonButton\n"
				+ "call ItemSummonSceneController.OnClick\nwait 3\nscreen\ncall ItemSummonResultSceneController.OnClickCloseButton\n"
				+ "call SummonIntroductionSceneController.OnClickChainSkillBookSummonButton\ncall ConfirmSkillBookSummonWindow.OnClickSummonButton\n"
				+ "call ChainItemSummonSceneController.OnClickSkipButton\nscreen\ncall ItemSummonResultSceneController.OnClickCloseButton\n"
				+ "call SummonIntroductionSceneController.OnClickSkillBookSummonButton\nscreen\ncall ConfirmSkillBookSummonWindow.OnClickCloseButton\n"
				+ "tap Item\ncall SummonIntroductionSceneController.OnClickItemSummonButton\ncall ItemSummonWindow.OnClickFreeSummonButton\n"
				+ "call ItemSummonSceneController.OnClickSkipButton\nscreen\ncall ItemSummonResultSceneController.OnClickCloseButton\n"
				+ "call SummonIntroductionSceneController.OnClickItemSummonButton\nscreen\ntap _chainSummonButtonGo\n"
				+ "call ChainItemSummonSceneController.OnClickSkipButton\nscreen\ncall ItemSummonResultSceneController.OnClickCloseButton\n"
				+ "call SummonIntroductionSceneController.OnClickItemSummonButton\nscreen\n", out _);

			Shows(output, 0, "scene ItemSummonResult");
			Counts(output, 0, "text ItemNameText \"(斬撃|治癒)の書\"", 1);
			Counts(output, 1, "text ItemNameText \"(斬撃|治癒)の書\"", 10);
			Shows(output, 2, "text _havePowerNum \"30\"");
			Counts(output, 3, "text ItemNameText \"(薬草|霊水)\"", 1);
			Shows(output, 4, "text _havePointText \"770 P\"", "text _execNumText \"3回召喚できます\"");
			Counts(output, 5, "text ItemNameText \"(薬草|霊水)\"", 3);
			Shows(output, 6, "text _havePointText \"170 P\"", "text _execNumText \"※フレンドPが足りません\"");
		}

		[Fact]
		public void SelectSummonTurnsItemsAndSoulsIntoTheChosenUnit() {
			string output = FromHome("call FriendGachaPointWindow.OnClickOkButton\ntap SummonMenuButton\n"
				+ "call SummonIntroductionSceneController.OnClickSelectSummonButton\nscreen\ntap _selectSummonItemListPrefab(Clone) #1\n"
				+ "call SelectSummonWindow.OnClickCount10Up\nscreen\ncall SelectSummonWindow.OnClickCountDown\ntap _useSoulButtonGO\n"
				+ "tap SummonAnimation\nwait 4\nscreen\ntap ResultUnit\nscreen\ntap _storyPlayer\ntap _storyPlayer\ntap ResultUnit\nscreen\n", out _);

			Shows(output, 0, "scene SelectList", "text unitNameText \"太刀の式姫\"", "text unitNameText \"剣の式姫\"", "text summonNumText \"3\"");
			Counts(output, 0, "text itemCountText \"3/1\"", 2);
			Shows(output, 1, "window SelectSummonWindow", "text _countText \"3\"", "text RequireNum \"6\"");
			Shows(output, 2, "scene SelectSummon", "text JobNameText \"太刀の式姫\"");
			// A unit new to the player tells its story before the list comes back, two summon items and four souls fewer.
			Shows(output, 3, "text SpeakerNameText \"太刀の式姫\"");
			Shows(output, 4, "scene SelectList", "text summonNumText \"1\"");
			Counts(output, 4, "text itemCountText \"1/1\"", 2);
		}

		[Fact]
		public void FriendPointsRatesAndPagesAreReachedFromTheIntroduction() {
			string output = FromHome("screen\ncall FriendGachaPointWindow.OnClickSummonButton\nscreen\n"
				+ "call SummonIntroductionSceneController.OnClickSummonListButton\nscreen\ntap _button #1\nscreen\n"
				+ "call ShikihimeCatalogDetailSceneController.onClickCloseButton\ncall SummonListSceneController.ReturnSummonIntoroduction\n"
				+ "call SummonIntroductionSceneController.OnClickLawButton\nscreen\ncall SummonIntroductionSceneController.OnClickRuleButton\nscreen\n", out string server);

			Shows(output, 0, "window FriendGachaPointWindow", "text _addPointText \"70P\"");
			Shows(output, 1, "text _friendPointValue \"770P\"");
			Shows(output, 2, "scene SummonList", "text _rateValue \"9.091%\"", "text _rateValue \"63.636%\"");
			Shows(output, 3, "scene ShikihimeCatalogDetail", "text SerifText \"……参る。\"");
			Shows(output, 4, "text HeaderText \"特定商取引法\"");
			Shows(output, 5, "text HeaderText \"利用規約\"");
			Assert.Contains("GET /trade 200", server);
			Assert.Contains("GET /terms 200", server);
		}

		[Fact]
		public void TheCatalogKnowsASummonedUnitAndPlaysItsStory() {
			string output = FromHome("call FriendGachaPointWindow.OnClickOkButton\ncall MainMenuSceneController.OnClickCatalogButton\nscreen\n"
				+ "tap SummonMenuButton\ncall SummonIntroductionSceneController.OnClickSelectSummonButton\ntap _selectSummonItemListPrefab(Clone) #1\n"
				+ "tap _useSoulButtonGO\ntap SkipButton\ntap MainMenuButton\ncall MainMenuSceneController.OnClickCatalogButton\nscreen\n"
				+ "tap _unitFaceIconPrefab(Clone) #3\nscreen\ntap _storyButton\nscreen\ntap _storyPlayer\ntap _storyPlayer\nscreen\n"
				+ "call ShikihimeCatalogDetailSceneController.onClickCloseButton\nscreen\n", out _);

			Counts(output, 0, "text Text \"仮押さえ\"", 5);
			Counts(output, 1, "text Text \"仮押さえ\"", 4);
			Shows(output, 2, "scene ShikihimeCatalogDetail", "text JobNameText \"太刀の式姫\"", "text _flavorText \"寡黙な剣豪。\"");
			Shows(output, 3, "text SpeakerNameText \"太刀の式姫\"", "text _nameText \"太刀の式姫\"", "text SerifText \"……私を呼んだのは、お前か。\"");
			Shows(output, 4, "scene ShikihimeCatalogDetail");
			Counts(output, 4, "text SpeakerNameText .*", 0);
			Shows(output, 5, "scene ShikihimeCatalogList");
		}
	}
}
