using System.IO;
using Xunit;

namespace Jalriren.Tests
{
	// Changing a unit's equipment: the EquipChange scene lists the weapons the unit's job can wear; a row
	// opens EquipChangeWindow, whose equip button sends equip.json. UnitDetail then shows the piece and the stats with it.
	public class EquipChangeTests
	{
		const string ToUnit = Player.ToHome + "call LoginBonusWindow.OnClickCloseButton\ntap UnitMenuButton\ntap UnitFaceIcon(Clone) #2\n";

		// A fresh server and a device holding its seeded player (also for the other equipment and ability tests).
		internal static void WithDevice(System.Action<GameServer, string> test, string code = "12345678", string password = "pass1234") {
			using (var server = new GameServer()) {
				string device = Player.TransferredDevice(server.Port, code, password);
				try { test(server, device); } finally { Directory.Delete(device, true); }
			}
		}

		internal static void Shows(string screen, params string[] lines) {
			foreach (string line in lines) Assert.True(Player.Has(screen, line), line + " in\n" + screen);
		}

		// From UnitDetail, the free 太刀 goes to 剣の式姫: UnitDetail names it and adds its 14 strength, then and at the next start.
		// By the slot tabs 剣の式姫 also takes 胴丸 and 数珠, and the heroine 狩衣 and 根付 (the armour and accessory lists'
		// second rows), which both units' UnitDetail names then and at the next start.
		[Fact]
		public void UnitsWearFreePiecesAndUnitDetailShowsThem() {
			WithDevice((server, device) => {
				const string Armour = "call UnitDetailSceneController.OnClickChangeEquipmentButton\ntap Armor\ntap _button #";
				const string Accessory = "call EquipChangeWindow.OnClickEquipButton\ntap Accessory\ntap _button #";
				string output = Player.Run(ToUnit + "call UnitDetailSceneController.OnClickChangeEquipmentButton\ntap _button #2\nscreen\n"
					+ "call EquipChangeWindow.OnClickEquipButton\ntap ReturnButton\nscreen\n" + Armour + "1\n" + Accessory + "1\n"
					+ "call EquipChangeWindow.OnClickEquipButton\ntap ReturnButton\nscreen\ntap ReturnButton\ntap UnitFaceIcon(Clone) #1\n"
					+ Armour + "2\n" + Accessory + "2\nscreen\ncall EquipChangeWindow.OnClickEquipButton\ntap ReturnButton\nscreen\nquit\n", server.Port, device);
				Shows(Player.Screen(output, 0), "text EquipmentNameText \"太刀\"", "text _equipUnitNameText \"装備者なし\"");
				Shows(Player.Screen(output, 1), "scene UnitDetail", "text Name \"太刀\"", "text Value \"40\"", "text Equip \"14\"");
				Shows(Player.Screen(output, 2), "text CharNameText \"剣の式姫\"", "text Name \"胴丸\"", "text Name \"数珠\"");
				Shows(Player.Screen(output, 3), "window EquipChangeWindow", "text Title \"装飾の変更\"", "text EquipmentNameText \"根付\"");
				Shows(Player.Screen(output, 4), "text CharNameText \"ハル\"", "text Name \"狩衣\"", "text Name \"根付\"");
				Assert.DoesNotContain("[Exception]", output);
				Assert.DoesNotContain("[Error]", output);

				string again = Player.Run("call TapStartSceneController.OnClick\ntap UnitMenuButton\ntap UnitFaceIcon(Clone) #2\nscreen\n"
					+ "tap ReturnButton\ntap UnitFaceIcon(Clone) #1\nscreen\nquit\n", server.Port, device);
				Shows(Player.Screen(again, 0), "text Name \"太刀\"", "text Equip \"14\"", "text Name \"胴丸\"", "text Name \"数珠\"");
				Shows(Player.Screen(again, 1), "text CharNameText \"ハル\"", "text Name \"狩衣\"", "text Name \"根付\"");
			});
		}

		// From the home screen, the heroine's sword goes to 剣の式姫: she then wears no weapon, and the sword names its new wearer.
		[Fact]
		public void WeaponTakenFromAnotherUnitLeavesItsFormerWearer() {
			WithDevice((server, device) => {
				string output = Player.Run(Player.ToHome + "tap _charChips1\ncall MainMenuSceneController.OnClickEquipButton\ntap _button #1\nscreen\n"
					+ "call EquipChangeWindow.OnClickEquipButton\ncall EquipChangeSceneController.OnClickLeft\ntap _button #1\nscreen\nquit\n", server.Port, device);
				Shows(Player.Screen(output, 0), "text EquipUnitNameText1 \"剣の式姫\"", "text _equipUnitNameText \"ハル\"");
				Shows(Player.Screen(output, 1), "text EquipUnitNameText1 \"ハル\"", "text EquipmentNameText \"装備していません\"", "text _equipUnitNameText \"剣の式姫\"");
				Assert.DoesNotContain("[Exception]", output);
			});
		}

		// Before an expedition the School warns of party units without a weapon; from its party button 剣の式姫 gets the free
		// 太刀 (PartyList's equip button), and the next warning names only 弓の式姫.
		[Fact]
		public void WarningNamesPartyUnitsWithoutAWeapon() {
			WithDevice((server, device) => {
				const string ToWarning = "tap SchoolMenuButton\ncall SchoolSceneController.OnClickGoExpeditionButton\nscreen\n";
				string output = Player.Run(Player.ToHome + "call LoginBonusWindow.OnClickCloseButton\n" + ToWarning + "call NonEquipWarningWindow.OnClickPartyListButton\n"
					+ "tap EquipButton #2\ntap _button #2\ncall EquipChangeWindow.OnClickEquipButton\n" + ToWarning + "quit\n", server.Port, device);
				Shows(Player.Screen(output, 0), "window NonEquipWarningWindow", "text _targetUnitText \"・弓の式姫(弓の式姫)\\n・剣の式姫(剣の式姫)\"");
				Shows(Player.Screen(output, 1), "window NonEquipWarningWindow", "text _targetUnitText \"・弓の式姫(弓の式姫)\"");
				Assert.DoesNotContain("[Exception]", output);
				Assert.DoesNotContain("[Error]", output);
			});
		}
	}
}
