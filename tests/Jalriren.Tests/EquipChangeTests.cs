using System.IO;
using Xunit;

namespace Jalriren.Tests
{
	// Changing a unit's equipment (issue 12, J9): from the home screen's equip button the EquipChange scene lists the
	// weapons the selected unit's job can wear; a row opens EquipChangeWindow, whose equip button sends equip.json.
	public class EquipChangeTests
	{
		const string ToEquipChange = Player.ToHome + "tap _charChips1\ncall MainMenuSceneController.OnClickEquipButton\n";

		static void WithDevice(System.Action<GameServer, string> test) {
			using (var server = new GameServer()) {
				string device = Player.TransferredDevice(server.Port);
				try { test(server, device); } finally { Directory.Delete(device, true); }
			}
		}

		[Fact]
		public void UnitWearsAFreeWeaponAndKeepsItAtTheNextStart() {
			WithDevice((server, device) => {
				string output = Player.Run(ToEquipChange + "tap _button #2\nscreen\ncall EquipChangeWindow.OnClickEquipButton\ntap _button #2\nscreen\nquit\n", server.Port, device);
				string before = Player.Screen(output, 0), after = Player.Screen(output, 1);
				Assert.True(Player.Has(before, "text _equipUnitNameText \"装備者なし\""), before);
				Assert.True(Player.Has(before, "text EquipmentNameText \"太刀\""), before);
				Assert.True(Player.Has(after, "text _cannotEquipTextGO \"既に装備しています。\""), after);
				Assert.True(Player.Has(after, "text _equipUnitNameText \"剣の式姫\""), after);
				Assert.DoesNotContain("[Exception]", output);
				Assert.DoesNotContain("[Error]", output);

				string again = Player.Screen(Player.Run("call TapStartSceneController.OnClick\ntap _charChips1\ncall MainMenuSceneController.OnClickEquipButton\ntap _button #2\nscreen\nquit\n", server.Port, device), 0);
				Assert.True(Player.Has(again, "text _equipUnitNameText \"剣の式姫\""), again);
			});
		}

		// The heroine's sword goes to another unit: she then wears no weapon, and the sword names its new wearer.
		[Fact]
		public void WeaponTakenFromAnotherUnitLeavesItsFormerWearer() {
			WithDevice((server, device) => {
				string output = Player.Run(ToEquipChange + "tap _button #1\nscreen\ncall EquipChangeWindow.OnClickEquipButton\n"
					+ "call EquipChangeSceneController.OnClickLeft\ntap _button #1\nscreen\nquit\n", server.Port, device);
				string before = Player.Screen(output, 0), heroine = Player.Screen(output, 1);
				Assert.True(Player.Has(before, "text _equipUnitNameText \"ハル\""), before);
				Assert.True(Player.Has(heroine, "text EquipUnitNameText1 \"ハル\""), heroine);
				Assert.True(Player.Has(heroine, "text EquipmentNameText \"装備していません\""), heroine);
				Assert.True(Player.Has(heroine, "text _equipUnitNameText \"剣の式姫\""), heroine);
				Assert.DoesNotContain("[Exception]", output);
			});
		}
	}
}
