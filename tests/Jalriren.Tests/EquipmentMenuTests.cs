using System.Linq;
using Xunit;

namespace Jalriren.Tests
{
	// The equipment menu and shop (issue 14): the equipment list and selling (J15), enchanting, opening a slot and
	// disenchanting (J16), producing (J17) and the School's equipment shop (J25).
	public class EquipmentMenuTests
	{
		const string ToMenu = Player.ToHome + "call LoginBonusWindow.OnClickCloseButton\ntap EquipmentButton\n";
		const string ToShop = Player.ToHome + "call LoginBonusWindow.OnClickCloseButton\ntap SchoolMenuButton\ncall SchoolSceneController.OnClickEquipmentShopChip\n";
		const string ToRecipes = ToMenu + "call EquipmentMenuSceneController.OnClickProduceButton\ntap _button #1\n";

		static void Run(string commands, System.Action<string, GameServer, string> check) {
			EquipChangeTests.WithDevice((server, device) => {
				string output = Player.Run(commands, server.Port, device);
				Assert.DoesNotContain("[Exception]", output);
				Assert.DoesNotContain("[Error]", output);
				check(output, server, device);
			});
		}

		// The list shows every piece with its type and prices, sorts by slash (太刀 first) and opens a piece's detail; the
		// free 長槍 is sold (worn pieces are not offered) and is gone from the sale list and from the equipment list.
		[Fact]
		public void EquipmentIsListedAndAFreePieceSold() {
			Run(ToMenu + "call EquipmentMenuSceneController.OnClickListButton\nscreen\ncall EquipmentSortButton.OpenEquipmentSortWindow\n"
				+ "call EquipmentSortWindow.OnClickSortType 2\nscreen\ntap _button #4\nscreen\ncall EquipmentDetailWindow.OnClickCloseButton\ntap ReturnButton\n"
				+ "call EquipmentMenuSceneController.OnSellButton\nscreen\ntap _button #2\ncall SellEquipmentDetailWindow.OnClickSellButton\ntap YesButton\nscreen\n"
				+ "call SellEquipmentCompleteWindow.OnClickCloseButton\ntap ReturnButton\ncall EquipmentMenuSceneController.OnClickListButton\nscreen\nquit\n", (output, server, device) => {
				string sale = Player.Screen(output, 3), after = Player.Screen(output, 5);
				EquipChangeTests.Shows(Player.Screen(output, 0), "text EquipmentNameText \"打刀\"", "text EquipmentNameText \"長槍\"", "text TypeText \"槍\"", "text SellPriceValue \"120\"");
				Assert.StartsWith("text EquipmentNameText \"太刀\"", Player.Screen(output, 1).Split('\n').First(l => l.StartsWith("text EquipmentNameText")));
				EquipChangeTests.Shows(Player.Screen(output, 1), "text Text \"斬撃:高\"");
				EquipChangeTests.Shows(Player.Screen(output, 2), "window EquipmentDetailWindow", "text DescriptionText \"柄の長い槍\"", "button _sellButton");
				Assert.DoesNotContain("EquipmentNameText \"打刀\"", sale);
				EquipChangeTests.Shows(sale, "text EquipmentNameText \"長槍\"");
				EquipChangeTests.Shows(Player.Screen(output, 4), "window SellEquipmentCompleteWindow");
				Assert.DoesNotContain("EquipmentNameText \"長槍\"", after);
				EquipChangeTests.Shows(after, "text EquipmentNameText \"太刀\"");
			});
		}

		// 太刀 takes an enchant of 心の勾玉 (one of its two, by their ratios), which EnchantSelect then lists; 開孔の槌 opens a
		// second slot (and is spent); 打刀's 腕力+3 is taken off with 祓いの札.
		[Fact]
		public void EnchantOpenSlotAndDisenchant() {
			Run(ToMenu + "call EquipmentMenuSceneController.OnClickEnchantListButton\ntap _button #2\ntap _enchantButton\ntap _button #2\nscreen\n"
				+ "call BeforeEnchantSceneController.OnClickEnchantButton\ntap _yesButton\nwait 2\nscreen\ncall EnchantResultWindow.OnClickCloseButton\nscreen\n"
				+ "call EnchantSelectSceneController.OnClickOpenEnchantSlotButton\ntap _button #1\ncall OpenEnchantSlotSceneController.OnClickOpenEnchantSlotButton\n"
				+ "tap _yesButton\nwait 2\nscreen\ntap _closeButton\nscreen\ntap ReturnButton\nscreen\ntap ReturnButton\ntap ReturnButton\n"
				+ "call EquipmentMenuSceneController.OnClickDisenchantListButton\ntap _button #1\ntap _disenchantTargetsListItemPrefab(Clone)\n"
				+ "call BeforeDisenchantSceneController.OnClickDisenchantButton\nwait 2\nscreen\nquit\n", (output, server, device) => {
				EquipChangeTests.Shows(Player.Screen(output, 0), "text RateValue \"50.5%\"", "text DescriptionText \"精神+2\"", "text DescriptionText \"知力+2\"");
				string got = Player.Screen(output, 1).Split('\n').First(l => l.StartsWith("text Text \"") && l.EndsWith("+2\""));
				EquipChangeTests.Shows(Player.Screen(output, 1), "window EnchantResultWindow");
				EquipChangeTests.Shows(Player.Screen(output, 2), "scene EnchantSelect", got.Replace("text Text", "text _descriptionText"));
				EquipChangeTests.Shows(Player.Screen(output, 3), "window OpenSlotResultWindow");
				Assert.DoesNotContain("開孔の槌", Player.Screen(output, 4));
				EquipChangeTests.Shows(Player.Screen(output, 5), "scene EnchantSelect", "button _disEnchantButton", "button _enchantButton");
				EquipChangeTests.Shows(Player.Screen(output, 6), "window DisenchantResultWindow", "text Text \"腕力+3\"");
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

		// The buy button is off when the pieces cost more than the money: eleven 太刀 (13,200) against 13,000.
		[Fact]
		public void ShopRefusesWhatCostsMoreThanTheMoney() {
			Run(ToShop + "call EquipmentShopMenuSceneController.OnClickBuyButton\ntap _buyEquipmentsListItemPrefab(Clone) #2\n"
				+ string.Concat(Enumerable.Repeat("call BuyEquipmentWindow.OnClickPlusButton\n", 10)) + "screen\nquit\n", (output, server, device) => {
				string screen = Player.Screen(output, 0);
				EquipChangeTests.Shows(screen, "text _haveMoneyText \"13000\"", "text _totalBuyPriceText \"13200\"");
				Assert.False(Player.Has(screen, "button _buyButton"), screen);
			});
		}
	}
}
