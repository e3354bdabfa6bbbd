using System.Linq;
using Xunit;

namespace Jalriren.Tests
{
	// The equipment menu and shop: the equipment list and selling, enchanting, opening a slot and
	// disenchanting (past the scenario that opens it), producing and the School's equipment shop.
	public class EquipmentMenuTests
	{
		const string ToMenu = Player.ToHome + "call LoginBonusWindow.OnClickCloseButton\ntap EquipmentButton\n";
		const string ToShop = Player.ToHome + "call LoginBonusWindow.OnClickCloseButton\ntap SchoolMenuButton\ncall SchoolSceneController.OnClickEquipmentShopChip\n";
		const string ToRecipes = ToMenu + "call EquipmentMenuSceneController.OnClickProduceButton\ntap _button #1\n";

		static void Run(string commands, System.Action<string, GameServer, string> check, string code = "12345678", string password = "pass1234") {
			EquipChangeTests.WithDevice((server, device) => {
				string output = Player.Run(commands, server.Port, device);
				Assert.DoesNotContain("[Exception]", output);
				Assert.DoesNotContain("[Error]", output);
				check(output, server, device);
			}, code, password);
		}

		// ユキ has passed the scenario that opens enchanting (ハル has not).
		static void RunPastTheScenario(string commands, System.Action<string, GameServer, string> check) { Run(commands, check, "28282828", "pass2828"); }

		// ハル, before the scenario that opens enchanting, finds the menu's enchant entry covered. The list shows every piece
		// with its type and prices, sorts by slash (太刀 first) and opens a piece's detail (no enchant button); the
		// free 長槍 is sold (worn pieces are not offered) and is gone from the sale list and from the equipment list.
		[Fact]
		public void EquipmentIsListedAndAFreePieceSold() {
			Run(ToMenu + "call EquipmentMenuSceneController.OnClickEnchantListButton\nscreen\n"
				+ "call EquipmentMenuSceneController.OnClickListButton\nscreen\ncall EquipmentSortButton.OpenEquipmentSortWindow\n"
				+ "call EquipmentSortWindow.OnClickSortType 2\nscreen\ntap _button #4\nscreen\ncall EquipmentDetailWindow.OnClickCloseButton\ntap ReturnButton\n"
				+ "call EquipmentMenuSceneController.OnSellButton\nscreen\ntap _button #2\ncall SellEquipmentDetailWindow.OnClickSellButton\ntap YesButton\nscreen\n"
				+ "call SellEquipmentCompleteWindow.OnClickCloseButton\ntap ReturnButton\ncall EquipmentMenuSceneController.OnClickListButton\nscreen\nquit\n", (output, server, device) => {
				Assert.Contains("call: EquipmentMenuSceneController.OnClickEnchantListButton is covered by _disableEnchantFilter", output);
				EquipChangeTests.Shows(Player.Screen(output, 0), "scene EquipmentMenu", "mark _disableEnchantFilter");
				string sale = Player.Screen(output, 4), after = Player.Screen(output, 6);
				EquipChangeTests.Shows(Player.Screen(output, 1), "text EquipmentNameText \"打刀\"", "text EquipmentNameText \"長槍\"", "text TypeText \"槍\"", "text SellPriceValue \"120\"");
				Assert.StartsWith("text EquipmentNameText \"太刀\"", Player.Screen(output, 2).Split('\n').First(l => l.StartsWith("text EquipmentNameText")));
				EquipChangeTests.Shows(Player.Screen(output, 2), "text Text \"斬撃:高\"");
				EquipChangeTests.Shows(Player.Screen(output, 3), "window EquipmentDetailWindow", "text DescriptionText \"柄の長い槍\"", "button _sellButton");
				Assert.False(Player.Has(Player.Screen(output, 3), "button _enchantButton"));
				Assert.DoesNotContain("EquipmentNameText \"打刀\"", sale);
				EquipChangeTests.Shows(sale, "text EquipmentNameText \"長槍\"");
				EquipChangeTests.Shows(Player.Screen(output, 5), "window SellEquipmentCompleteWindow");
				Assert.DoesNotContain("EquipmentNameText \"長槍\"", after);
				EquipChangeTests.Shows(after, "text EquipmentNameText \"太刀\"");
			});
		}

		// ユキ, past the scenario, enters enchanting from the menu: 太刀 takes an enchant of 心の勾玉 (one of its two, by
		// their ratios), which EnchantSelect then lists; 開孔の槌 opens a second slot (and is spent). The menu's disenchant
		// takes 打刀's 腕力+3 off with her one 祓いの札 (its button once the enchant is chosen), and 打刀 leaves the list.
		[Fact]
		public void EnchantOpenSlotAndDisenchant() {
			RunPastTheScenario(ToMenu + "screen\ncall EquipmentMenuSceneController.OnClickEnchantListButton\ntap _button #2\ntap _enchantButton\ntap _button #2\nscreen\n"
				+ "call BeforeEnchantSceneController.OnClickEnchantButton\ntap _yesButton\nwait 2\nscreen\ncall EnchantResultWindow.OnClickCloseButton\nscreen\n"
				+ "call EnchantSelectSceneController.OnClickOpenEnchantSlotButton\ntap _button #1\ncall OpenEnchantSlotSceneController.OnClickOpenEnchantSlotButton\n"
				+ "tap _yesButton\nwait 2\nscreen\ntap _closeButton\nscreen\ntap ReturnButton\nscreen\ntap ReturnButton\ntap ReturnButton\n"
				+ "call EquipmentMenuSceneController.OnClickDisenchantListButton\ntap _button #1\ntap _disenchantTargetsListItemPrefab(Clone)\nscreen\n"
				+ "call BeforeDisenchantSceneController.OnClickDisenchantButton\nwait 2\nscreen\ncall DisenchantResultWindow.OnClickCloseButton\ntap ReturnButton\nscreen\nquit\n", (output, server, device) => {
				EquipChangeTests.Shows(Player.Screen(output, 0), "scene EquipmentMenu");
				Assert.False(Player.Has(Player.Screen(output, 0), "mark _disableEnchantFilter"));
				EquipChangeTests.Shows(Player.Screen(output, 1), "text RateValue \"50.5%\"", "text DescriptionText \"精神+2\"", "text DescriptionText \"知力+2\"");
				string got = Player.Screen(output, 2).Split('\n').First(l => l.StartsWith("text Text \"") && l.EndsWith("+2\""));
				EquipChangeTests.Shows(Player.Screen(output, 2), "window EnchantResultWindow");
				EquipChangeTests.Shows(Player.Screen(output, 3), "scene EnchantSelect", got.Replace("text Text", "text _descriptionText"));
				EquipChangeTests.Shows(Player.Screen(output, 4), "window OpenSlotResultWindow");
				Assert.DoesNotContain("開孔の槌", Player.Screen(output, 5));
				EquipChangeTests.Shows(Player.Screen(output, 6), "scene EnchantSelect", "button _disEnchantButton", "button _enchantButton");
				string before = Player.Screen(output, 7);
				EquipChangeTests.Shows(before, "scene BeforeDisenchant", "text EquipmentNameText \"打刀\"", "text DescriptionText \"腕力+3\"", "button _disenchantButton");
				Assert.False(Player.Has(before, "mark LackMaterialLogo") || Player.Has(before, "mark ErrorMessage"), before);
				EquipChangeTests.Shows(Player.Screen(output, 8), "window DisenchantResultWindow", "text Text \"腕力+3\"");
				EquipChangeTests.Shows(Player.Screen(output, 9), "scene DisenchantTargetEquipmentList", "text EquipmentNameText \"樫の杖\"");
				Assert.DoesNotContain("EquipmentNameText \"打刀\"", Player.Screen(output, 9));
			});
		}

		// The slot's own disenchant spends ユキ's one 祓いの札 on 樫の杖 (its window counts 1→0); then the menu's disenchant
		// of 打刀 shows the lack-material logo and the error message, and no disenchant button even with the enchant chosen.
		[Fact]
		public void MenuDisenchantWithoutTheMaterialOffersNoButton() {
			RunPastTheScenario(ToMenu + "call EquipmentMenuSceneController.OnClickEnchantListButton\ntap _button #3\ntap _disEnchantButton\nscreen\n"
				+ "tap _yesButton\nwait 2\ncall DisenchantResultWindow.OnClickCloseButton\ntap ReturnButton\ntap ReturnButton\n"
				+ "call EquipmentMenuSceneController.OnClickDisenchantListButton\ntap _button #1\ntap _disenchantTargetsListItemPrefab(Clone)\nscreen\nquit\n", (output, server, device) => {
				EquipChangeTests.Shows(Player.Screen(output, 0), "window ConfirmDisenchantWindow", "text _itemInfoText \"祓いの札(所持数 1→0)\"");
				string refused = Player.Screen(output, 1);
				EquipChangeTests.Shows(refused, "scene BeforeDisenchant", "text EquipmentNameText \"打刀\"", "mark LackMaterialLogo", "mark ErrorMessage");
				Assert.False(Player.Has(refused, "button _disenchantButton"), refused);
			});
		}

		// 打刀 (worn by ハル) becomes 太刀 for 800 money and two 玉鋼: a recipe's confirm screen returns to the recipes, then
		// the success window, then the list holds two 太刀 and no 打刀.
		[Fact]
		public void ProduceTurnsAPieceIntoTheRecipesProduct() {
			Run(ToRecipes + "tap _button #1\ntap ReturnButton\nscreen\ntap _button #1\nscreen\ncall ProduceEquipmentConfirmSceneController.OnClickProduceButton\ntap YesButton\nwait 2\nscreen\n"
				+ "call ProduceSuccessWindow.OnClickCloseButton\ntap ReturnButton\ncall EquipmentMenuSceneController.OnClickListButton\nscreen\nquit\n", (output, server, device) => {
				EquipChangeTests.Shows(Player.Screen(output, 0), "scene ProducableEquipmentList", "text EquipmentNameText \"太刀\"", "text EquipmentNameText \"長槍\"");
				EquipChangeTests.Shows(Player.Screen(output, 1), "text RequireMonValue \"800\"", "text RequireItemHaveNumValue \"5 / 2\"", "button ButtonMain");
				EquipChangeTests.Shows(Player.Screen(output, 2), "window ProduceSuccessWindow");
				string list = Player.Screen(output, 3);
				Assert.DoesNotContain("EquipmentNameText \"打刀\"", list);
				Assert.Equal(2, list.Split('\n').Count(l => l == "text EquipmentNameText \"太刀\""));
			});
		}

		// The recipe for 長槍 costs 20,000 against 13,000: its confirm screen offers no produce button.
		[Fact]
		public void ProduceRefusesTooLittleMoney() {
			Run(ToRecipes + "tap _button #2\nscreen\nquit\n", (output, server, device) => {
				string screen = Player.Screen(output, 0);
				EquipChangeTests.Shows(screen, "scene ProduceEquipmentConfirm", "text RequireMonValue \"20,000\"");
				Assert.False(Player.Has(screen, "button ButtonMain"), screen);
			});
		}

		// The shop buys the free 長槍 (money 13,000 → 13,120), then sells a 太刀 for 剣の式姫 and puts it on her: the shop
		// counts two, UnitDetail shows it, and the money is 11,920.
		[Fact]
		public void ShopBuysAndSellsAndPutsAPieceOnTheChosenUnit() {
			Run(ToShop + "call EquipmentShopMenuSceneController.OnClickSellButton\ntap _button #2\ncall SellEquipmentDetailWindow.OnClickSellButton\ntap YesButton\nscreen\n"
				+ "call SellEquipmentCompleteWindow.OnClickCloseButton\ntap ReturnButton\ncall EquipmentShopMenuSceneController.OnClickBuyButton\n"
				+ "call BuyEquipmentInShopSceneController.OnClickSelectUnitButton\ntap UnitFaceIcon(Clone) #2\ntap _buyEquipmentsListItemPrefab(Clone) #2\nscreen\n"
				+ "call BuyAndCompareEquipmentWindow.OnClickBuyButton\ntap YesButton\nscreen\ntap YesButton\nscreen\nquit\n", (output, server, device) => {
				EquipChangeTests.Shows(Player.Screen(output, 0), "window SellEquipmentCompleteWindow", "text EquipmentNameText \"長槍\"");
				EquipChangeTests.Shows(Player.Screen(output, 1), "window BuyAndCompareEquipmentWindow", "text _haveMoneyText1 \"13120\"", "text _totalBuyPriceText \"1200\"");
				EquipChangeTests.Shows(Player.Screen(output, 2), "text MainText \"購入した武器・防具を装備しますか？\"");
				EquipChangeTests.Shows(Player.Screen(output, 3), "window BuyEquipmentCompleteWindow", "text _haveNumValue \"2\"");
				string again = Player.Run("call TapStartSceneController.OnClick\ntap UnitMenuButton\ntap UnitFaceIcon(Clone) #2\nscreen\ntap SchoolMenuButton\n"
					+ "call SchoolSceneController.OnClickEquipmentShopChip\ncall EquipmentShopMenuSceneController.OnClickBuyButton\ntap _buyEquipmentsListItemPrefab(Clone) #1\nscreen\nquit\n", server.Port, device);
				EquipChangeTests.Shows(Player.Screen(again, 0), "text Name \"太刀\"");
				EquipChangeTests.Shows(Player.Screen(again, 1), "text _haveMoneyText \"11920\"");
			});
		}

		// The buy button is off when the pieces cost more than the money: eleven 太刀 (13,200) against 13,000. The arrow to
		// the cheaper piece before it prices the eleven anew (5,500) and turns the button on.
		[Fact]
		public void ShopRefusesWhatCostsMoreThanTheMoney() {
			Run(ToShop + "call EquipmentShopMenuSceneController.OnClickBuyButton\ntap _buyEquipmentsListItemPrefab(Clone) #2\n"
				+ string.Concat(Enumerable.Repeat("call BuyEquipmentWindow.OnClickPlusButton\n", 10)) + "screen\ncall BuyEquipmentWindow.OnClickLeftArrow\nscreen\nquit\n", (output, server, device) => {
				string screen = Player.Screen(output, 0);
				EquipChangeTests.Shows(screen, "text _haveMoneyText \"13000\"", "text _totalBuyPriceText \"13200\"");
				Assert.False(Player.Has(screen, "button _buyButton"), screen);
				EquipChangeTests.Shows(Player.Screen(output, 1), "text _totalBuyPriceText \"5500\"", "button _buyButton");
			});
		}
	}
}
