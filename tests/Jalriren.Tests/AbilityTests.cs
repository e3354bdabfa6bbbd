using Xunit;

namespace Jalriren.Tests
{
	// A unit's abilities, from UnitDetail: ActiveAbilityChange takes off every set skill
	// (unset_all_active_ability), sets one again by dragging it into a slot and picks another AI strategy, saved when the
	// passive screen opens; there a learned passive is set, saved on leaving (set_all_passive_ability). Bulk learning
	// spends skill books (important items) on the heroine (bulk_acquire).
	public class AbilityTests
	{
		const string ToUnit = Player.ToHome + "call LoginBonusWindow.OnClickCloseButton\ntap UnitMenuButton\ntap UnitFaceIcon(Clone) #";

		// The skill dragged back into the first skill slot is saved with the strategy (set_all_active_ability, set_ai_type).
		[Fact]
		public void ActiveAndPassiveAbilitiesAndStrategyAreSetAndKept() {
			EquipChangeTests.WithDevice((server, device) => {
				const string ToActive = "call UnitDetailSceneController.OnClickChangeAbilitiesButton\n";
				string output = Player.Run(ToUnit + "2\n" + ToActive + "screen\ncall ActiveAbilityChangeSceneController.OnClickUnSetAllActiveAbilityButton\n"
					+ "tap YesButton\nscreen\ndrag _activesListItemPrefab(Clone) 320 568\nscreen\ntap _button #4\n"
					+ "call ActiveAbilityChangeSceneController.OnClickToPassiveAbilityButton\ntap _button\nscreen\n"
					+ "tap ReturnButton\nscreen\n" + ToActive + "screen\ncall ActiveAbilityChangeSceneController.OnClickToPassiveAbilityButton\nscreen\nquit\n", server.Port, device);
				EquipChangeTests.Shows(Player.Screen(output, 0), "text _skillNameText \"居合斬り\"", "text _setSkillNumValue \"1/3\"");
				EquipChangeTests.Shows(Player.Screen(output, 1), "text _setSkillNumValue \"0/3\"");
				EquipChangeTests.Shows(Player.Screen(output, 2), "text _setSkillNumValue \"1/3\"");
				EquipChangeTests.Shows(Player.Screen(output, 3), "text PassiveAbilityNameText \"体力強化\"", "text _setPassiveAbilitiesNumValue \"1/3\"");
				EquipChangeTests.Shows(Player.Screen(output, 4), "scene UnitDetail", "text Text \"攻撃と回復のバランスを重視\"");
				EquipChangeTests.Shows(Player.Screen(output, 5), "text _setSkillNumValue \"1/3\"");
				EquipChangeTests.Shows(Player.Screen(output, 6), "text _setPassiveAbilitiesNumValue \"1/3\"");
				Assert.Contains("POST /api/units/2/set_all_active_ability.json 200", server.Output);
				Assert.DoesNotContain("[Exception]", output);
				Assert.DoesNotContain("[Error]", output);
			});
		}

		// Two 技の書 (火炎, held at Lv.1) raise it to Lv.2: the heroine's skill level sum goes from 3 to 4, and the books are spent.
		[Fact]
		public void BulkLearningSpendsSkillBooks() {
			EquipChangeTests.WithDevice((server, device) => {
				string output = Player.Run(ToUnit + "1\ncall UnitDetailSceneController.OnClickBulkAcquireButton\nscreen\n"
					+ "tap _skillBookListItemPrefab(Clone) #1\ncall BulkAcquireCountWindow.OnClickCountUp\ncall BulkAcquireCountWindow.OnClickCountUp\n"
					+ "call BulkAcquireCountWindow.OnClickConfirmButton\ncall BulkAcquireSceneController.OnClickConfirmButton\ncall BulkAcquireConfirmWindow.OnClickExecuteButton\n"
					+ "screen\ntap ConfirmButton\nscreen\ncall UnitDetailSceneController.OnClickBulkAcquireButton\nscreen\nquit\n", server.Port, device);
				EquipChangeTests.Shows(Player.Screen(output, 0), "text BeforeSkillLevel \"SLv:3\"", "text _countText \"消費数 0 / 所持数 2\"", "text _isAcquireText \"未習得\"");
				EquipChangeTests.Shows(Player.Screen(output, 1), "text MainText \"一括習得が完了しました。\"");
				EquipChangeTests.Shows(Player.Screen(output, 2), "scene UnitDetail", "text SkillLevelValue \"SLv:4\"");
				Assert.DoesNotContain("_countText \"消費数 0 / 所持数 2\"", Player.Screen(output, 3));
				Assert.DoesNotContain("[Exception]", output);
				Assert.DoesNotContain("[Error]", output);
			});
		}

		const string ToBooks = Player.ToHome + "call LoginBonusWindow.OnClickCloseButton\ntap ItemMenuButton\ncall ItemMenuSceneController.OnClickItemListButton\n";

		// A 火炎の書 used from the item list on 剣の式姫: she learns it (the success window, her skill level sum SLv:3 as her
		// unit then shows it), and the target list shows her 火炎 at Lv.2; the second book raises it (after a confirmation)
		// and, used up, 火炎の書 leaves the list.
		[Fact]
		public void SkillBookTeachesItsAbility() {
			EquipChangeTests.WithDevice((server, device) => {
				string output = Player.Run(ToBooks + "tap _button #7\ncall SkillItemDetailWindow.OnClickUseButton\nscreen\ntap _button #2\nscreen\n"
					+ "tap acquireButton\nscreen\ncall AcquireSuccessWindow.OnClickCloseButton\ntap _button #4\nscreen\n"
					+ "tap _button #2\ntap levelUpButton\ntap YesButton\nscreen\ncall AcquireSuccessWindow.OnClickCloseButton\nscreen\nquit\n", server.Port, device);
				EquipChangeTests.Shows(Player.Screen(output, 0), "text ItemNumValue \"x2\"", "text _parameterValue \"SLv:1 / 術 未習得\"");
				EquipChangeTests.Shows(Player.Screen(output, 1), "scene UseSkillItemToUnitConfirm", "text unitName \"剣の式姫\"");
				EquipChangeTests.Shows(Player.Screen(output, 2), "window AcquireSuccessWindow", "text descriptionText \"火炎の書を使用しました\"", "text _skillLevelSum \"SLv:3\"");
				EquipChangeTests.Shows(Player.Screen(output, 3), "text ItemNumValue \"x1\"", "text _parameterValue \"SLv:3 / 術 Lv.2\"");
				EquipChangeTests.Shows(Player.Screen(output, 4), "window AcquireSuccessWindow", "text _skillLevelSum \"SLv:3\"");
				EquipChangeTests.Shows(Player.Screen(output, 5), "scene UseItemList", "text ItemNameText \"槍の書\"");
				Assert.DoesNotContain("火炎の書", Player.Screen(output, 5));
				Assert.DoesNotContain("[Exception]", output);
				Assert.DoesNotContain("[Error]", output);
			});
		}

		// A 槍の書 teaches a spear skill, which 剣の式姫's job cannot wield: the failure window, then back to the item list.
		[Fact]
		public void SkillBookTheUnitCannotLearnFails() {
			EquipChangeTests.WithDevice((server, device) => {
				string output = Player.Run(ToBooks + "tap _button #8\ncall SkillItemDetailWindow.OnClickUseButton\ntap _button #2\ntap acquireButton\nscreen\n"
					+ "call AcquireFailureWindow.OnClickCloseButton\nscreen\nquit\n", server.Port, device);
				EquipChangeTests.Shows(Player.Screen(output, 0), "window AcquireFailureWindow");
				EquipChangeTests.Shows(Player.Screen(output, 1), "text ItemNameText \"槍の書\"");
				Assert.DoesNotContain("[Exception]", output);
			});
		}
	}
}
