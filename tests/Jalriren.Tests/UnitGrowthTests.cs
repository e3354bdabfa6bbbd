/*
 * Runs the seeded player's units through the compose, evolve and merit screens and checks what
 * each printed screen shows. Growth.Run starts a fresh server and a temporary device holding the
 * seeded player, plays to the home screen and then the given commands, fails on any logged
 * exception or error, and deletes the device. Shows and Count then inspect one screen.
 * UnitFaceIcon(Clone) #n taps the n-th unit in the list's order.
 */
using System.IO;
using System.Linq;
using Xunit;

namespace Jalriren.Tests
{
	// Compose, evolve and merits, from the title through the unit list and a unit's detail. The seeded
	// player's units, in the list's order: 1 the heroine ハル, 2 剣の式姫 Lv.6 (party), 3 剣の式姫 Lv.3 (exp 300, merit
	// exp 120), 4 剣の式姫 Lv.1, 5 癒しの式姫 Lv.2 (merit exp 5), 6 癒しの式姫 Lv.1 (locked), 7 癒しの式姫 Lv.4 (party).
	// Each test has its own server, as each changes what the next would find.
	public static class Growth
	{
		/// <summary>
		/// The home screen opens with the login bonus window, so it is closed before the unit menu
		/// is tapped.
		/// </summary>
		public const string ToUnitList = "call LoginBonusWindow.OnClickCloseButton\ntap UnitMenuButton\n";

		// The commands after the home screen, on a new device holding the seeded player; what the player printed.
		public static string Run(string commands) {
			// A new server per run, so one test's compose or evolve never changes the units
			// another test finds.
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

		// The screen shows each of the lines.
		public static void Shows(string screen, params string[] lines) {
			foreach (string line in lines) Assert.True(Player.Has(screen, line), line + " not in\n" + screen);
		}

		/// <summary>
		/// Counts lines equal to line as a whole, such as how many ButtonMain buttons a screen
		/// prints; a longer line containing it does not count.
		/// </summary>
		public static int Count(string screen, string line) {
			return screen.Split('\n').Count(l => l == line);
		}
	}

	public class ComposeTests
	{
		/// <summary>
		/// The base unit is #3, 剣の式姫 Lv.3 with 300 exp and 120 merit exp.
		/// </summary>
		const string ToMaterials = Growth.ToUnitList + "tap UnitFaceIcon(Clone) #3\ncall UnitDetailSceneController.OnClickComposeButton\n"
			+ "call BeforeComposeSceneController.SelectMaterialUnit\n";
		/// <summary>
		/// Materials are #4 (剣の式姫 Lv.1) and #5 (癒しの式姫 Lv.2); the estimate is printed before
		/// composing.
		/// </summary>
		const string Estimate = ToMaterials + "tap UnitFaceIcon(Clone) #4\ntap UnitFaceIcon(Clone) #5\n"
			+ "call ComposeMaterialUnitSelectSceneController.OnClickDecideButton\nscreen\n";

		[Fact]
		public void ComposeFeedsTheMaterialsToTheBaseUnit() {
			string output = Growth.Run(Estimate + "call BeforeComposeSceneController.OnClickComposeButton\ntap YesButton\nscreen\n"
				+ "call ComposeResultSceneController.OnClickCloseButton\ntap ReturnButton\nscreen\n");

			string estimate = Player.Screen(output, 0), result = Player.Screen(output, 1), list = Player.Screen(output, 2);
			Growth.Shows(estimate, "scene BeforeCompose", "text AfterLevelValue \"Lv.4\"", "text MeritExpValue \"150\"");
			// 300 + (40 + 50 a level) + (150 + 100): Lv.4.
			Growth.Shows(result, "scene ComposeResult", "text ExpValue \"640/700\"");
			// No Lv.2 line is left, since the Lv.2 unit #5 was taken as material.
			Growth.Shows(list, "text CurrentUnitNumber \"6\"");
			Assert.False(Player.Has(list, "text LevelText \"Lv.2\""), list);
		}

		[Fact]
		public void SuperComposeCostsPowerForMoreExp() {
			// Screen 1 shows 50 神力 before the super compose and screen 3 shows 45 after, so it
			// cost 5 for 810 exp against the plain compose's 640.
			string output = Growth.Run(Estimate + "call BeforeComposeSceneController.OnClickSuperComposeButton\nscreen\n"
				+ "call ConfirmSuperComposeWindow.OnClickYesButton\nscreen\ncall ComposeResultSceneController.OnClickCloseButton\n"
				+ "call UnitDetailSceneController.OnClickNameChangeButton\nscreen\n");

			Growth.Shows(Player.Screen(output, 1), "text _havePowerNumText \"50\"");
			Growth.Shows(Player.Screen(output, 2), "text ExpValue \"810/1000\"");
			Growth.Shows(Player.Screen(output, 3), "text _havePowerNumText \"45\"");
		}

		[Fact]
		public void LockedUnitIsNotTakenAsMaterial() {
			// #6 is the locked 癒しの式姫: tapping it selects nothing, the count stays 0/10 and no
			// decide button appears.
			string screen = Player.Screen(Growth.Run(ToMaterials + "tap UnitFaceIcon(Clone) #6\nscreen\n"), 0);

			Growth.Shows(screen, "text Text \"ロック中\"", "text _selectUnitNum \"0/10\"");
			Assert.False(Player.Has(screen, "button _decideButton"), screen);
		}
	}

	public class EvolveTests
	{
		/// <summary>
		/// Prints the evolve screen, then evolves and confirms; the caller picks the unit first and
		/// handles what follows.
		/// </summary>
		const string Evolve = "call UnitDetailSceneController.OnClickEvolveButton\nscreen\n"
			+ "call BeforeEvolveSceneController.OnClickEvolveButton\ntap YesButton\n";

		[Fact]
		public void EvolveTakesTheSoulsAndGivesTheNewJob() {
			string output = Growth.Run(Growth.ToUnitList + "tap UnitFaceIcon(Clone) #3\n" + Evolve + "call EvolveSceneController.OnClickSkipButton\nscreen\n"
				+ "call EvolveResultSceneController.OnClickCloseButton\nscreen\ntap ReturnButton\ntap UnitFaceIcon(Clone) #3\n"
				+ "call UnitDetailSceneController.OnClickEvolveButton\nscreen\n");

			string before = Player.Screen(output, 0);
			Growth.Shows(before, "text JobNameText \"剣の式姫・真\"", "text KindName \"刀\"", "text NumValue \"3\"");
			// The Lv.3 剣の式姫's evolve screen, needing 3 souls, prints two ButtonMain buttons; the
			// 癒しの式姫 in TooFewSoulsAreRefused prints one.
			Assert.Equal(2, Growth.Count(before, "button ButtonMain"));
			Growth.Shows(Player.Screen(output, 1), "scene EvolveResult");
			Growth.Shows(Player.Screen(output, 2), "scene UnitDetail", "text JobNameText \"剣の式姫・真\"", "text LevelValue \"Lv.1\"");
			// 1 of the 4 souls is left: the other 剣の式姫 (now before the evolved one) cannot evolve.
			Assert.Equal(1, Growth.Count(Player.Screen(output, 3), "button ButtonMain"));
		}

		[Fact]
		public void TooFewSoulsAreRefused() {
			// #5 is 癒しの式姫 Lv.2; the evolve is sent anyway, refused, and after the message and
			// return the unit keeps its job.
			string output = Growth.Run(Growth.ToUnitList + "tap UnitFaceIcon(Clone) #5\n" + Evolve + "screen\ntap ConfirmButton\ntap ReturnButton\nscreen\n");

			string before = Player.Screen(output, 0);
			Growth.Shows(before, "text KindName \"癒\"");
			Assert.Equal(1, Growth.Count(before, "button ButtonMain"));
			Growth.Shows(Player.Screen(output, 1), "text MainText \"魂が足りません。\"");
			Growth.Shows(Player.Screen(output, 2), "text JobNameText \"癒しの式姫\"");
		}
	}

	public class MeritTests
	{
		/// <summary>
		/// Selects the hp status, opens the gain window and gains one level.
		/// </summary>
		const string GainHp = "tap hp\ncall MeritStatusesChangeSceneController.OnClickGainMeritButton\ncall GainMeritStatusWindow.OnClickGainButton\n";

		[Fact]
		public void MeritExpBuysAMeritStatus() {
			string output = Growth.Run(Growth.ToUnitList + "tap UnitFaceIcon(Clone) #3\ncall UnitDetailSceneController.OnClickMeritButton\nscreen\n"
				+ GainHp + "screen\ntap ConfirmButton\ntap ReturnButton\nscreen\n");

			// Unit #3 starts at hp 0/50 with 120 merit exp; the first level costs 20, leaving 100,
			// and the next would cost 40.
			Growth.Shows(Player.Screen(output, 0), "text LevelValue \"0/50\"", "text MeritExpValue \"120\"");
			Growth.Shows(Player.Screen(output, 1), "text MainText \"心技体ポイントを割り振りました\"", "text LevelValue \"1/50\"",
				"text RequirePointValue \"40\"", "text MeritExpValue \"100\"");
			Growth.Shows(Player.Screen(output, 2), "scene UnitDetail", "text MeritExpValue \"100\"");
		}

		[Fact]
		public void HeroineRaisesAndLowersAMeritAbility() {
			const string Select = "tap _meritAbilitiesListItemPrefab(Clone) #2\n";
			string output = Growth.Run("call LoginBonusWindow.OnClickCloseButton\ntap HeroineMenuButton\ncall HeroineMenuScene.OnClickMeritTypeSelect\n"
				+ "call MeritTypeSelectSceneController.OnClickMeritAbilitiesButton\n" + Select
				+ "call MeritAbilitiesChangeSceneController.OnClickGainButton\ncall GainMeritAbilityWindow.OnClickGainButton\nscreen\ntap ConfirmButton\n"
				+ Select + "call MeritAbilitiesChangeSceneController.OnClickLoseButton\ncall LoseMeritAbilityWindow.OnClickLoseButton\nscreen\n");

			// Raising 燕返し to Lv.2 leaves 150 merit exp with 1 point spent on it; lowering brings
			// it back to Lv.1 and 0.
			Growth.Shows(Player.Screen(output, 0), "text AbilityNameText \"燕返し Lv.2\"", "text MeritCurrentValue \"1\"", "text MeritExpValue \"150\"");
			Growth.Shows(Player.Screen(output, 1), "text MainText \"心技体ポイントで\\n「燕返し」のレベルを下げました\"",
				"text AbilityNameText \"燕返し Lv.1\"", "text MeritCurrentValue \"0\"");
		}

		[Fact]
		public void TooLittleMeritExpIsRefused() {
			string screen = Player.Screen(Growth.Run(Growth.ToUnitList + "tap UnitFaceIcon(Clone) #5\ncall UnitDetailSceneController.OnClickMeritButton\n"
				+ "tap hp\nscreen\n"), 0);

			// Unit #5 holds 5 merit exp against the 20 the first hp level costs, so no gain button
			// is printed.
			Growth.Shows(screen, "text MeritExpValue \"5\"", "text RequirePointValue \"20\"");
			Assert.False(Player.Has(screen, "button GainMeritButton"), screen);
		}
	}
}
