using System.IO;
using System.Linq;
using Xunit;

namespace Jalriren.Tests
{
	// Compose, evolve and merits (issue 13), from the title through the unit list and a unit's detail. The seeded
	// player's units, in the list's order: 1 the heroine ハル, 2 剣の式姫 Lv.6 (party), 3 剣の式姫 Lv.3 (exp 300, merit
	// exp 120), 4 剣の式姫 Lv.1, 5 癒しの式姫 Lv.2 (merit exp 5), 6 癒しの式姫 Lv.1 (locked), 7 癒しの式姫 Lv.4 (party).
	// Each test has its own server, as each changes what the next would find.
	public static class Growth
	{
		public const string ToUnitList = "call LoginBonusWindow.OnClickCloseButton\ntap UnitMenuButton\n";

		// The commands after the home screen, on a new device holding the seeded player; what the player printed.
		public static string Run(string commands) {
			using (var server = new GameServer()) {
				string device = Player.TransferredDevice(server.Port);
				try {
					string output = Player.Run(Player.ToHome + commands + "quit\n", server.Port, device);
					Assert.DoesNotContain("[Exception]", output);
					Assert.DoesNotContain("[Error]", output);
					return output;
				} finally {
					Directory.Delete(device, true);
				}
			}
		}

		public static int Count(string screen, string line) {
			return screen.Split('\n').Count(l => l == line);
		}
	}

	public class ComposeTests
	{
		const string ToMaterials = Growth.ToUnitList + "tap UnitFaceIcon(Clone) #3\ncall UnitDetailSceneController.OnClickComposeButton\n"
			+ "call BeforeComposeSceneController.SelectMaterialUnit\n";
		const string Estimate = ToMaterials + "tap UnitFaceIcon(Clone) #4\ntap UnitFaceIcon(Clone) #5\n"
			+ "call ComposeMaterialUnitSelectSceneController.OnClickDecideButton\nscreen\n";

		[Fact]
		public void ComposeFeedsTheMaterialsToTheBaseUnit() {
			string output = Growth.Run(Estimate + "call BeforeComposeSceneController.OnClickComposeButton\ntap YesButton\nscreen\n"
				+ "call ComposeResultSceneController.OnClickCloseButton\ntap ReturnButton\nscreen\n");

			string estimate = Player.Screen(output, 0), result = Player.Screen(output, 1), list = Player.Screen(output, 2);
			Assert.True(Player.Has(estimate, "scene BeforeCompose"), estimate);
			Assert.True(Player.Has(estimate, "text AfterLevelValue \"Lv.4\""), estimate);
			Assert.True(Player.Has(estimate, "text MeritExpValue \"150\""), estimate);
			// 300 + (40 + 50 a level) + (150 + 100): Lv.4.
			Assert.True(Player.Has(result, "scene ComposeResult"), result);
			Assert.True(Player.Has(result, "text ExpValue \"640/700\""), result);
			Assert.True(Player.Has(list, "text CurrentUnitNumber \"5\""), list);
			Assert.False(Player.Has(list, "text LevelText \"Lv.2\""), list);
		}

		[Fact]
		public void SuperComposeCostsPowerForMoreExp() {
			string output = Growth.Run(Estimate + "call BeforeComposeSceneController.OnClickSuperComposeButton\nscreen\n"
				+ "call ConfirmSuperComposeWindow.OnClickYesButton\nscreen\ncall ComposeResultSceneController.OnClickCloseButton\n"
				+ "call UnitDetailSceneController.OnClickNameChangeButton\nscreen\n");

			Assert.True(Player.Has(Player.Screen(output, 1), "text _havePowerNumText \"50\""), output);
			Assert.True(Player.Has(Player.Screen(output, 2), "text ExpValue \"810/1000\""), output);
			Assert.True(Player.Has(Player.Screen(output, 3), "text _havePowerNumText \"45\""), output);
		}

		[Fact]
		public void LockedUnitIsNotTakenAsMaterial() {
			string screen = Player.Screen(Growth.Run(ToMaterials + "tap UnitFaceIcon(Clone) #6\nscreen\n"), 0);

			Assert.True(Player.Has(screen, "text Text \"ロック中\""), screen);
			Assert.True(Player.Has(screen, "text _selectUnitNum \"0/10\""), screen);
			Assert.False(Player.Has(screen, "button _decideButton"), screen);
		}
	}

	public class EvolveTests
	{
		const string Evolve = "call UnitDetailSceneController.OnClickEvolveButton\nscreen\n"
			+ "call BeforeEvolveSceneController.OnClickEvolveButton\ntap YesButton\n";

		[Fact]
		public void EvolveTakesTheSoulsAndGivesTheNewJob() {
			string output = Growth.Run(Growth.ToUnitList + "tap UnitFaceIcon(Clone) #3\n" + Evolve + "call EvolveSceneController.OnClickSkipButton\nscreen\n"
				+ "call EvolveResultSceneController.OnClickCloseButton\nscreen\ntap ReturnButton\ntap UnitFaceIcon(Clone) #3\n"
				+ "call UnitDetailSceneController.OnClickEvolveButton\nscreen\n");

			string before = Player.Screen(output, 0);
			Assert.True(Player.Has(before, "text JobNameText \"剣の式姫・真\""), before);
			Assert.True(Player.Has(before, "text KindName \"刀\""), before);
			Assert.True(Player.Has(before, "text NumValue \"3\""), before);
			Assert.Equal(2, Growth.Count(before, "button ButtonMain"));
			Assert.True(Player.Has(Player.Screen(output, 1), "scene EvolveResult"), output);
			string detail = Player.Screen(output, 2);
			Assert.True(Player.Has(detail, "scene UnitDetail"), detail);
			Assert.True(Player.Has(detail, "text JobNameText \"剣の式姫・真\""), detail);
			Assert.True(Player.Has(detail, "text LevelValue \"Lv.1\""), detail);
			// 1 of the 4 souls is left: the other 剣の式姫 (now before the evolved one) cannot evolve.
			Assert.Equal(1, Growth.Count(Player.Screen(output, 3), "button ButtonMain"));
		}

		[Fact]
		public void TooFewSoulsAreRefused() {
			string output = Growth.Run(Growth.ToUnitList + "tap UnitFaceIcon(Clone) #5\n" + Evolve + "screen\ntap ConfirmButton\ntap ReturnButton\nscreen\n");

			string before = Player.Screen(output, 0);
			Assert.True(Player.Has(before, "text KindName \"癒\""), before);
			Assert.Equal(1, Growth.Count(before, "button ButtonMain"));
			Assert.True(Player.Has(Player.Screen(output, 1), "text MainText \"魂が足りません。\""), output);
			string detail = Player.Screen(output, 2);
			Assert.True(Player.Has(detail, "text JobNameText \"癒しの式姫\""), detail);
		}
	}

	public class MeritTests
	{
		const string GainHp = "tap hp\ncall MeritStatusesChangeSceneController.OnClickGainMeritButton\ncall GainMeritStatusWindow.OnClickGainButton\n";

		[Fact]
		public void MeritExpBuysAMeritStatus() {
			string output = Growth.Run(Growth.ToUnitList + "tap UnitFaceIcon(Clone) #3\ncall UnitDetailSceneController.OnClickMeritButton\nscreen\n"
				+ GainHp + "screen\ntap ConfirmButton\ntap ReturnButton\nscreen\n");

			string before = Player.Screen(output, 0), after = Player.Screen(output, 1);
			Assert.True(Player.Has(before, "text LevelValue \"0/50\""), before);
			Assert.True(Player.Has(after, "text MainText \"心技体ポイントを割り振りました\""), after);
			Assert.True(Player.Has(after, "text LevelValue \"1/50\""), after);
			Assert.True(Player.Has(after, "text RequirePointValue \"40\""), after);
			Assert.True(Player.Has(after, "text MeritExpValue \"100\""), after);
			string detail = Player.Screen(output, 2);
			Assert.True(Player.Has(detail, "scene UnitDetail"), detail);
			Assert.True(Player.Has(detail, "text MeritExpValue \"100\""), detail);
		}

		[Fact]
		public void HeroineRaisesAndLowersAMeritAbility() {
			const string Select = "tap _meritAbilitiesListItemPrefab(Clone) #2\n";
			string output = Growth.Run("call LoginBonusWindow.OnClickCloseButton\ntap HeroineMenuButton\ncall HeroineMenuScene.OnClickMeritTypeSelect\n"
				+ "call MeritTypeSelectSceneController.OnClickMeritAbilitiesButton\n" + Select
				+ "call MeritAbilitiesChangeSceneController.OnClickGainButton\ncall GainMeritAbilityWindow.OnClickGainButton\nscreen\ntap ConfirmButton\n"
				+ Select + "call MeritAbilitiesChangeSceneController.OnClickLoseButton\ncall LoseMeritAbilityWindow.OnClickLoseButton\nscreen\n");

			string gained = Player.Screen(output, 0), lost = Player.Screen(output, 1);
			Assert.True(Player.Has(gained, "text AbilityNameText \"燕返し Lv.2\""), gained);
			Assert.True(Player.Has(gained, "text MeritCurrentValue \"1\""), gained);
			Assert.True(Player.Has(gained, "text MeritExpValue \"150\""), gained);
			Assert.True(Player.Has(lost, "text MainText \"心技体ポイントで\\n「燕返し」のレベルを下げました\""), lost);
			Assert.True(Player.Has(lost, "text AbilityNameText \"燕返し Lv.1\""), lost);
			Assert.True(Player.Has(lost, "text MeritCurrentValue \"0\""), lost);
		}

		[Fact]
		public void TooLittleMeritExpIsRefused() {
			string screen = Player.Screen(Growth.Run(Growth.ToUnitList + "tap UnitFaceIcon(Clone) #5\ncall UnitDetailSceneController.OnClickMeritButton\n"
				+ "tap hp\nscreen\n"), 0);

			Assert.True(Player.Has(screen, "text MeritExpValue \"5\""), screen);
			Assert.True(Player.Has(screen, "text RequirePointValue \"20\""), screen);
			Assert.False(Player.Has(screen, "button GainMeritButton"), screen);
		}
	}
}
