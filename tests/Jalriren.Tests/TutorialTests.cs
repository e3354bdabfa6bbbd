using System;
using System.IO;
using System.Linq;
using Xunit;

namespace Jalriren.Tests
{
	// The tutorial: a new player's steps, each played as its scene opens (TutorialManager.execStep: the
	// step's guide panel Tutorial_<step>_<sub>, its sub-steps tapped through), from the tutorial story to the home
	// screen: the solo expedition with a rental and its battle, with the battle's own guide (steps 1-9), the select summon (10-14), the summoned unit
	// put in the party (15-18), the heroine's strategy (19-21) and the home screen's last guide (22), which ends the
	// tutorial. The server keeps the step at the calls that end a part of it, so a later start resumes there
	// (TutorialManager.LoadSceneByStep) and, once the tutorial has ended, lands on the home screen.
	public class TutorialTests : IClassFixture<TutorialTests.Server>
	{
		public sealed class Server : IDisposable
		{
			public readonly GameServer Game = new GameServer();
			public void Dispose() { Game.Dispose(); }
		}

		const string Tap = "tap _tutorialSubStepPanelGO\n";
		// The title, the terms, the name entry, the opening and the tutorial story skipped, the home screen's two calendars.
		const string NewPlayer = "call TapStartSceneController.OnClick\ncall TermsWindow.OnClickAgreeButton\ntap YesButton\n"
			+ "call PlayerCreateSceneController.CharSelectToJobSelect\ncall PlayerCreateSceneController.CharSelectToNameInput\n"
			+ "type _inputField 晴明\ncall PlayerCreateSceneController.OpenPlayerCreateConfirmWindow\ncall PlayerCreateConfirmWindow.OnClickDecideButton\n"
			+ "tap _skipButtonGO\ntap YesButton\ntap _skipButtonGO\ntap YesButton\ncall LoginBonusWindow.OnClickCloseButton\ncall LoginBonusWindow.OnClickCloseButton\n";
		// Step 0's sub-steps; its last panel's button (wired to execStep) shows step 1, which points at SOLO.
		const string Step0 = Tap + Tap + Tap + Tap + Tap + "call TutorialManager.execStep\n";
		// The field's battle, which stops for its guide (the user waits till it does): step 0's sub-steps, step 1 (the
		// second face), the second face selected (step 2), its skill set (the battle goes on), the skill used (step 3 and
		// its sub-steps); it is waited out and won.
		static readonly string Battle = "tap 1012\nwait\nscreen\n" + string.Concat(Enumerable.Repeat(Tap, 13)) + "screen\ntap faces1\nscreen\n"
			+ "tap prefabActionButton(Clone) #1\nwait\nscreen\n" + Tap + Tap + Tap + Tap + "wait\n";
		// After SOLO: a region, its first area, the first rental, the party; on the field the battle, the harvest and the
		// goal; the results.
		static readonly string Expedition = "tap buttonPrefab(Clone) #2\ntap woodButton #1\n" + Tap + "tap cellBase(Clone) #1\n" + Tap + Tap
			+ "call SelectPartySceneController.OnClickEnterAreaButton\n" + Battle + "tap 1013\nwait 5\ntap 1014\nwait 10\n"
			+ "call ExpeditionResultExpSceneController.OnClickNextButton\nwait 5\ncall ExpeditionResultDropSceneController.OnClickNextPage\nwait 5\n"
			+ "call FriendApplicationSceneController.OnClickApplicationButton\ntap ConfirmButton\nwait 3\n";
		// The home screen's summon guide, the select summon's first unit paid with the new player's item and souls, its story.
		const string SelectSummon = Tap + Tap + Tap + "tap SummonMenuButton\ncall SummonIntroductionSceneController.OnClickSelectSummonButton\n"
			+ "tap _selectSummonItemListPrefab(Clone) #1\ntap _useSoulButtonGO\ntap SummonAnimation\nwait 4\ntap ResultUnit\n"
			+ "tap _storyPlayer\ntap _storyPlayer\ntap ResultUnit\n";
		// Step 15 (its panel's button), FORMATION, the party's third slot given the summoned unit.
		const string Party = Tap + "call TutorialManager.execStep\ntap FormationButton\n" + Tap + "tap PartyUnit #3\ntap UnitFaceIcon(Clone) #3\n";
		// The heroine's abilities, the strategy tab, 味方への回復・支援を重視 (4), back home.
		const string Strategy = Tap + "tap SkillButton #1\ncall ActiveAbilityChangeSceneController.MoveToOptionalIndex 2\ntap _button #5\n" + Tap + Tap + Tap;
		const string LaterStart = Player.ToHome + "screen\nquit\n";

		readonly GameServer server;

		public TutorialTests(Server fixture) { server = fixture.Game; }

		static void Shows(string output, int n, params string[] lines) {
			string screen = Player.Screen(output, n);
			foreach (string line in lines) Assert.True(Player.Has(screen, line), line + "\n" + screen);
		}

		static void Clean(string output) {
			Assert.DoesNotContain("[Exception]", output);
			Assert.DoesNotContain("[Error]", output);
		}

		[Fact]
		public void NewPlayerGoesThroughEveryStepAndALaterStartIsHome() {
			string device = Directory.CreateTempSubdirectory("device-").FullName;
			try {
				string output = Player.Run(NewPlayer + "screen\n" + Step0 + "screen\ntap SoloButton\nscreen\n" + Expedition
					+ "screen\n" + SelectSummon + "screen\n" + Party + "screen\n" + Strategy + "screen\n" + Tap + Tap + Tap + Tap + "screen\nquit\n", server.Port, device);
				string later = Player.Run(LaterStart, server.Port, device);

				Shows(output, 0, "scene MainMenu", "panel Tutorial_0_0(Clone)", "button _tutorialSubStepPanelGO");
				Shows(output, 1, "scene MainMenu", "panel Tutorial_1_0(Clone)");
				Shows(output, 2, "scene SoloBattleRegionList", "panel Tutorial_2_0(Clone)");
				for (int step = 0; step <= 3; step++) Shows(output, 3 + step, "scene TutorialSoloBattle", "panel TutorialSoloBattle_" + step + "_0");
				Shows(output, 7, "scene MainMenu", "panel Tutorial_10_0(Clone)");
				Shows(output, 8, "scene SelectList", "panel Tutorial_14_0(Clone)");
				// The summoned 太刀の式姫 in the party's third slot.
				Shows(output, 9, "scene PartyList", "panel Tutorial_18_0(Clone)", "text CharNameText \"太\\n刀\\nの\\n式\\n姫\"");
				Shows(output, 10, "scene MainMenu", "panel Tutorial_22_0(Clone)");
				string end = Player.Screen(output, 11);
				Assert.True(Player.Has(end, "scene MainMenu") && !end.Contains("panel ") && !end.Contains("_tutorialSubStepPanelGO"), end);
				string home = Player.Screen(later, 0);
				Assert.True(Player.Has(home, "scene MainMenu") && !home.Contains("panel ") && !home.Contains("window "), home);
				Clean(output);
				Clean(later);
				foreach (string call in new[] { "POST /api/solo_battles/exit_mobile.json 200", "POST /api/summons.json 200", "POST /api/units/update_party.json 200" })
					Assert.Contains(call, server.Output);
				Assert.Matches("POST /api/units/\\d+/set_ai_type.json 200", server.Output);
			} finally {
				Directory.Delete(device, true);
			}
		}

		[Fact]
		public void LaterStartResumesAtTheKeptStep() {
			string device = Directory.CreateTempSubdirectory("device-").FullName;
			try {
				string output = Player.Run(NewPlayer + Step0 + "tap SoloButton\n" + Expedition + SelectSummon + "quit\n", server.Port, device);
				string later = Player.Run(LaterStart, server.Port, device);

				// The select summon was the last part kept: its list again, at step 14, the summoned unit's summon item spent.
				Shows(later, 0, "scene SelectList", "panel Tutorial_14_0(Clone)", "text itemCountText \"0/1\"");
				Clean(output);
				Clean(later);
			} finally {
				Directory.Delete(device, true);
			}
		}
	}
}
