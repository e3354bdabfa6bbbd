using System;
using System.IO;
using System.Linq;
using Xunit;

namespace Jalriren.Tests
{
	// A server and a device holding the seeded player (ハル: 50 神力, units ハル, 剣の式姫, 癒しの式姫, 弓の式姫; parties
	// 1 and 2 shown, as she holds the second carrier) that a test class's runs share.
	public sealed class SeededDevice : IDisposable
	{
		public readonly GameServer Server = new GameServer();
		public readonly string Device;

		public SeededDevice() { Device = Player.TransferredDevice(Server.Port); }

		// From the title to the home screen, then the commands; what the player printed.
		public string Run(string commands) {
			string output = Player.Run(Player.ToHome + commands + "quit\n", Server.Port, Device);
			Assert.DoesNotContain("[Exception]", output);
			Assert.DoesNotContain("[Error]", output);
			return output;
		}

		// The same on a new device to which another seeded player has been moved.
		public string RunAs(string code, string password, string commands) {
			string device = Player.TransferredDevice(Server.Port, code, password);
			try {
				string output = Player.Run(Player.ToHome + commands + "quit\n", Server.Port, device);
				Assert.DoesNotContain("[Exception]", output);
				return output;
			} finally {
				Directory.Delete(device, true);
			}
		}

		public void Dispose() {
			Server.Dispose();
			Directory.Delete(Device, true);
		}
	}

	public abstract class SeededDeviceTests : IClassFixture<SeededDevice>
	{
		protected readonly SeededDevice seeded;

		protected SeededDeviceTests(SeededDevice seeded) { this.seeded = seeded; }
	}

	// UNIT → the unit list → a row → the unit's detail (tabs), a rename for 神力 and the deletion lock; the list's
	// sort window and show-type button.
	public class UnitsTests : SeededDeviceTests
	{
		public UnitsTests(SeededDevice seeded) : base(seeded) { }

		[Fact]
		public void DetailRenameAndLockAreKept() {
			string output = seeded.Run("tap UnitMenuButton\nscreen\ntap UnitFaceIcon(Clone) #2\ntap Status\ntap Offense\nscreen\n"
				+ "call UnitDetailSceneController.OnClickNameChangeButton\nscreen\ncall ConfirmRenameWindow.OnClickYesButton\nscreen\n"
				+ "tap NoButton\ntap ReturnButton\nscreen\ntap UnitFaceIcon(Clone) #7\ncall UnitLockToggle.OnChangeUnitLockToggle\n");
			string list = Player.Screen(output, 0), detail = Player.Screen(output, 1), renamed = Player.Screen(output, 3);
			Assert.True(Player.Has(list, "text StatusText \"剣の式姫\"") && Player.Has(list, "text StatusText \"弓の式姫\""), list);
			Assert.True(Player.Has(detail, "text CharNameText \"剣の式姫\"") && Player.Has(detail, "text ExpValue \"1200/1400\""), detail);
			Assert.True(Player.Has(detail, "toggle Status on") && Player.Has(detail, "toggle Offense on"), detail);
			Assert.True(Player.Has(Player.Screen(output, 2), "text _havePowerNumText \"50\""), output);
			string newName = renamed.Split('\n').First(l => l.StartsWith("text _charNameText ")).Split('"')[1];
			Assert.Contains("が\\n「<color=#A5E94BFF>" + newName + "</color>」に変更されました。\\n\\n10神力消費してもう一度変更しますか？\\n(所持神力数:40)", renamed);
			Assert.True(Player.Has(Player.Screen(output, 4), "text StatusText \"" + newName + "\""), output);
			Assert.Contains("POST /api/units/3/deletion_lock.json 200", seeded.Server.Output);

			// Opened again, the new name shows and the lock the server kept is what the toggle undoes.
			output = seeded.Run("tap UnitMenuButton\ntap UnitFaceIcon(Clone) #2\nscreen\ntap ReturnButton\ntap UnitFaceIcon(Clone) #7\n"
				+ "call UnitLockToggle.OnChangeUnitLockToggle\ntap ReturnButton\ncall UnitSortButton.OpenUnitSortWindow\n"
				+ "call UnitSortWindow.OnClickSortType 2\ntap ShowTypeButton\nscreen\n");
			Assert.True(Player.Has(Player.Screen(output, 0), "text CharNameText \"" + newName + "\""), output);
			Assert.Contains("POST /api/units/3/deletion_unlock.json 200", seeded.Server.Output);
			// The list sorted by HP (the rows show it) and showing the units' names.
			string sorted = Player.Screen(output, 1);
			Assert.True(Player.Has(sorted, "text Text \"HP:高\"") && Player.Has(sorted, "text Text \"式姫の名前\""), sorted);
			Assert.Contains("text StatusText \"HP.190\"\ntext CharName \"" + newName + "\"", sorted);
		}
	}

	// The rename's price: each rename offers another while 神力 lasts; with fewer than change_name_power (10) the
	// window offers no Yes, and the server refuses a rename all the same.
	public class UnitRenameRefusalTests : SeededDeviceTests
	{
		public UnitRenameRefusalTests(SeededDevice seeded) : base(seeded) { }

		[Fact]
		public void TooFewPointsRefuseTheRename() {
			string output = seeded.Run("tap UnitMenuButton\ntap UnitFaceIcon(Clone) #7\n"
				+ "call UnitDetailSceneController.OnClickNameChangeButton\ncall ConfirmRenameWindow.OnClickYesButton\n"
				+ "tap YesButton\ntap YesButton\ntap YesButton\ntap YesButton\nscreen\ntap ConfirmButton\n"
				+ "call UnitDetailSceneController.OnClickNameChangeButton\nscreen\ncall ConfirmRenameWindow.OnClickYesButton\nscreen\n");
			Assert.Contains("に変更されました。\"", Player.Screen(output, 0));
			string window = Player.Screen(output, 1);
			Assert.True(Player.Has(window, "text _havePowerNumText \"0\"") && !Player.Has(window, "button _yesButton"), window);
			Assert.True(Player.Has(Player.Screen(output, 2), "text MainText \"神力が足りません。\""), output);
		}
	}

	// FORMATION → the party pages: a slot's unit, the support unit, the current party (kept when leaving by
	// the overlay) and a unit's avatar (an obtained one worn, a missing one marked 未入手, then put off).
	public class PartyTests : SeededDeviceTests
	{
		public PartyTests(SeededDevice seeded) : base(seeded) { }

		[Fact]
		public void SlotSupportAndCurrentPartyAreKept() {
			string output = seeded.Run("tap FormationButton\nscreen\ntap PartyUnit #7\nscreen\ntap UnitFaceIcon(Clone) #7\nscreen\n"
				+ "tap _unitFaceIcon\ntap UnitFaceIcon(Clone) #8\nscreen\ntap RightArrow\ntap MainMenuButton\ntap FormationButton\nscreen\n");
			string party = Player.Screen(output, 0);
			Assert.True(Player.Has(party, "text CharNameText \"弓\\nの\\n式\\n姫\"") && Player.Has(party, "text CharName \"剣の式姫\""), party);
			Assert.True(Player.Has(Player.Screen(output, 1), "text Text \"入れ替え\""), output);
			// 癒しの式姫 leaves party 1 for party 2's third slot.
			string moved = Player.Screen(output, 2);
			Assert.Equal(new[] { "剣", "弓", "癒" }, moved.Split('\n').Where(l => l.StartsWith("text CharNameText \"") && !l.Contains("ハ")).Select(l => l.Split('"')[1].Substring(0, 1)));
			Assert.True(Player.Has(Player.Screen(output, 3), "text CharName \"弓の式姫\""), output);
			Assert.Contains("POST /api/units/update_current_party.json 200", seeded.Server.Output);
			// Back on FORMATION, the second party (now current) is the page shown: only the left arrow.
			string again = Player.Screen(output, 4);
			Assert.True(Player.Has(again, "button LeftArrow") && !Player.Has(again, "button RightArrow"), again);
		}

		// The back buttons of a slot's picker, the support picker and a party unit's detail (a long tap) return to the
		// party pages as they were. The picker of the second party's slot leaves free units of the first party's jobs free.
		[Fact]
		public void BackFromPickersAndDetailShowsTheParty() {
			string output = seeded.Run("tap FormationButton\nscreen\ntap PartyUnit #7\nscreen\ntap ReturnButton\nscreen\ntap _unitFaceIcon\nscreen\n"
				+ "tap ReturnButton\nscreen\nhold PartyUnit #1\nscreen\ntap ReturnButton\nscreen\n");
			string party = Player.Screen(output, 0);
			Assert.True(Player.Has(party, "text CharNameText \"ハ\\nル\""), party);
			Assert.True(Player.Has(Player.Screen(output, 1), "scene PartyUnitSelect"), output);
			Assert.DoesNotContain("同種族が", Player.Screen(output, 1));
			Assert.True(Player.Has(Player.Screen(output, 3), "scene SupportUnitSelect"), output);
			Assert.True(Player.Has(Player.Screen(output, 5), "text CharNameText \"ハル\""), output);
			foreach (int n in new[] { 2, 4, 6 }) Assert.Equal(party, Player.Screen(output, n));
		}

		[Fact]
		public void AvatarIsWornAndPutOff() {
			string output = seeded.Run("tap FormationButton\ntap AvatarButton #1\ncall AvatarChangeIntroWindow.OnClickCloseButton\nscreen\n"
				+ "tap _avatarChangeItemPrefab(Clone)\nscreen\ntap AvatarButton #1\ncall AvatarChangeIntroWindow.OnClickCloseButton\nscreen\n"
				+ "call AvatarChangeSceneController.OnClickPutOffButton\nscreen\n");
			string list = Player.Screen(output, 0);
			Assert.True(Player.Has(list, "text _jobName \"弓の式姫\"") && Player.Has(list, "text _notGetText \"未入手のため変化不可\""), list);
			Assert.True(Player.Has(list, "text _jobName \"癒しの式姫\"") && Player.Has(list, "button _avatarChangeItemPrefab(Clone)"), list);
			Assert.Contains("text JobNameText \"癒しの式姫\"\ntext CharNameText \"剣\\nの\\n式\\n姫\"", Player.Screen(output, 1));
			string worn = Player.Screen(output, 2);
			Assert.True(Player.Has(worn, "text _notGetText \"変化中\"") && Player.Has(worn, "text Text \"元に戻す\""), worn);
			Assert.Contains("text JobNameText \"剣の式姫\"\ntext CharNameText \"剣\\nの\\n式\\n姫\"", Player.Screen(output, 3));
		}
	}
}
