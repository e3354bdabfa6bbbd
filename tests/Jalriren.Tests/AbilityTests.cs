using System.IO;
using Xunit;

namespace Jalriren.Tests
{
	// A unit's abilities (issue 12, J10): from the home screen's ability button, ActiveAbilityChange takes off every set
	// skill (unset_all_active_ability) and picks another AI strategy, saved when the passive screen opens
	// (set_ai_type); there a learned passive is set, saved on leaving (set_all_passive_ability). Both screens show the
	// kept state when opened again.
	public class AbilityTests
	{
		const string ToActive = "tap _charChips1\ncall MainMenuSceneController.OnClickActiveAbilityButton\n";

		static bool Has(string screen, params string[] lines) {
			foreach (string line in lines) Assert.True(Player.Has(screen, line), line + " in\n" + screen);
			return true;
		}

		[Fact]
		public void ActiveAndPassiveAbilitiesAndStrategyAreSetAndKept() {
			using (var server = new GameServer()) {
				string device = Player.TransferredDevice(server.Port);
				try {
					string output = Player.Run(Player.ToHome + ToActive + "screen\ncall ActiveAbilityChangeSceneController.OnClickUnSetAllActiveAbilityButton\n"
						+ "tap YesButton\ntap _button #4\ncall ActiveAbilityChangeSceneController.OnClickToPassiveAbilityButton\ntap _button\nscreen\n"
						+ "tap ReturnButton\n" + ToActive + "screen\ncall ActiveAbilityChangeSceneController.OnClickToPassiveAbilityButton\nscreen\nquit\n", server.Port, device);
					Has(Player.Screen(output, 0), "text _skillNameText \"居合斬り\"", "text _setSkillNumValue \"1/3\"");
					Has(Player.Screen(output, 1), "text PassiveAbilityNameText \"体力強化\"", "text _setPassiveAbilitiesNumValue \"1/3\"");
					Has(Player.Screen(output, 2), "text _setSkillNumValue \"0/3\"");
					Has(Player.Screen(output, 3), "text _setPassiveAbilitiesNumValue \"1/3\"");
					Assert.Contains("POST /api/units/2/set_ai_type.json 200", server.Output);
					Assert.DoesNotContain("[Exception]", output);
					Assert.DoesNotContain("[Error]", output);
				} finally {
					Directory.Delete(device, true);
				}
			}
		}
	}
}
