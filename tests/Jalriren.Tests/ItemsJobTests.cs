using System;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Text.Json;
using Xunit;

namespace Jalriren.Tests
{
	// One game server for a class's tests (each test takes items of the seed the others leave alone; the first start
	// of the day receives the login bonus, 1000 money).
	public sealed class SharedGameServer : IDisposable
	{
		public readonly GameServer Server = new GameServer();

		public void Dispose() { Server.Dispose(); }

		// The seeded player's record as the server keeps it (GET /api/players.json), read on a device of its own.
		public JsonElement SeededPlayer() {
			using (var http = new HttpClient { BaseAddress = new Uri(Server.Url) }) {
				Func<string, object, JsonElement> post = (path, body) => JsonDocument.Parse(http.PostAsync(path,
					new StringContent(JsonSerializer.Serialize(body), Encoding.UTF8, "application/json")).Result.Content.ReadAsStringAsync().Result).RootElement;
				post("/api/users/hang_over.json", new { uuid = "probe", code = "12345678", password = "pass1234" });
				string token = post("/api/users/login", new { uuid = "probe" }).GetProperty("response").GetProperty("body").GetProperty("access_token").GetString();
				http.DefaultRequestHeaders.Add("token", token);
				return JsonDocument.Parse(http.GetStringAsync("/api/players.json").Result).RootElement.GetProperty("response").GetProperty("body");
			}
		}

		// From the title to the home screen (the day's login bonus closed) on a new device of the seeded player, then
		// the commands; returns what the player printed.
		public string Run(string commands) {
			string device = Player.TransferredDevice(Server.Port);
			try {
				return Player.Run(Player.ToHome + "call LoginBonusWindow.OnClickCloseButton\n" + commands + "quit\n", Server.Port, device);
			} finally {
				Directory.Delete(device, true);
			}
		}
	}

	// J18: the item menu (overlay ITEM) lists the bag; items are used on a unit (class exp; merit points on the heroine)
	// or on the player (action points, item packs), and sold for money.
	public class ItemMenuTests : IClassFixture<SharedGameServer>
	{
		readonly SharedGameServer shared;

		public ItemMenuTests(SharedGameServer shared) { this.shared = shared; }

		[Fact]
		public void AnExpItemUsedOnAUnitRaisesItsLevel() {
			string output = shared.Run("tap ItemMenuButton\ncall ItemMenuSceneController.OnClickUseItemListButton\ntap _button #1\nscreen\n"
				+ "tap _button #2\ncall UseItemToUnitConfirmSceneController.OnClickPlusButton 1\ncall UseItemToUnitConfirmSceneController.OnClickUseButton\nscreen\n"
				+ "tap YesButton\nscreen\ncall LevelUpWindow.OnClickCloseButton\ncall UseItemToUnitResultWindow.OnClickCloseButton\nscreen\n");

			Assert.True(Player.Has(Player.Screen(output, 0), "text _parameterValue \"1200/1400\""), output);
			Assert.True(Player.Has(Player.Screen(output, 1), "text MainText \"修練の書を2個使用しますか？\""), output);
			string result = Player.Screen(output, 2);
			Assert.True(Player.Has(result, "text _descriptionText \"経験値が200増加しました。\""), output);
			Assert.True(Player.Has(result, "text _newLevelText \"Lv.7\""), output);
			Assert.True(Player.Has(result, "text ExpValue \"0/1900\""), output);
			string list = Player.Screen(output, 3);
			Assert.True(Player.Has(list, "scene UseItemList") && list.Contains("text ItemNameText \"修練の書\"\ntext ItemNumValue \"x1\""), output);
			Assert.DoesNotContain("[Exception]", output);
			Assert.DoesNotContain("[Error]", output);
		}

		[Fact]
		public void AMeritItemIsOfferedToTheHeroineAloneAndRaisesHerMeritPoints() {
			string output = shared.Run("tap ItemMenuButton\ncall ItemMenuSceneController.OnClickUseItemListButton\ntap _button #3\nscreen\n"
				+ "tap _button #1\ncall UseItemToUnitConfirmSceneController.OnClickUseButton\ntap YesButton\nscreen\n");

			string targets = Player.Screen(output, 0);
			Assert.True(Player.Has(targets, "text _parameterValue \"200/9999\"") && !Player.Has(targets, "text _labelText \"式姫\""), output);
			string result = Player.Screen(output, 1);
			Assert.True(Player.Has(result, "text _descriptionText \"心技体ポイントが50増加しました。\""), output);
			Assert.True(Player.Has(result, "text _totalParameterValue \"250\""), output);
			Assert.DoesNotContain("[Exception]", output);
			Assert.DoesNotContain("[Error]", output);
		}

		[Fact]
		public void AnItemForThePlayerAndAnItemPackAreUsed() {
			string output = shared.Run("tap ItemMenuButton\ncall ItemMenuSceneController.OnClickUseItemListButton\ntap _button #6\n"
				+ "call UseItemToPlayerConfirmSceneController.OnClickUseButton\ntap YesButton\nscreen\ntap ConfirmButton\n"
				+ "tap _button #9\ncall UseItemToPlayerConfirmSceneController.OnClickUseButton\ntap YesButton\nscreen\ncall ItemPackResultWindow.OnClickCloseButton\nscreen\n");

			Assert.True(Player.Has(Player.Screen(output, 0), "text MainText \"行動力の霊薬を使用しました\""), output);
			string pack = Player.Screen(output, 1);
			Assert.True(Player.Has(pack, "window ItemPackResultWindow"), output);
			Assert.True(Player.Has(pack, "text _itemName \"霊水 × 5\"") && Player.Has(pack, "text _itemName \"大修練の書 × 1\""), output);
			string list = Player.Screen(output, 2);
			Assert.Contains("text ItemNameText \"行動力の霊薬\"\ntext ItemNumValue \"x1\"", list);
			Assert.Contains("text ItemNameText \"大修練の書\"\ntext ItemNumValue \"x2\"", list);
			Assert.DoesNotContain("大福袋", list);
			Assert.Equal(40, shared.SeededPlayer().GetProperty("ap").GetInt32());
			Assert.DoesNotContain("[Exception]", output);
			Assert.DoesNotContain("[Error]", output);
		}

		[Fact]
		public void SellingTakesTheItemsAndPaysTheirPrice() {
			string output = shared.Run("tap ItemMenuButton\ncall ItemMenuSceneController.OnClickItemListButton\ntap _button #9\nscreen\n"
				+ "call ItemDetailWindow.OnClickSellButton\ncall SellItemConfirmSceneController.OnClickPlusButton\nscreen\n"
				+ "call SellItemConfirmSceneController.OnClickSellButton\ntap YesButton\nscreen\ncall SellItemCompleteWindow.OnClickCloseButton\nscreen\n");

			Assert.True(Player.Has(Player.Screen(output, 0), "window ItemDetailWindow"), output);
			Assert.True(Player.Has(Player.Screen(output, 1), "text _totalSellPriceText \"40\""), output);
			Assert.True(Player.Has(Player.Screen(output, 2), "text DescriptionText \"下記アイテムを2個売却しました。\""), output);
			string list = Player.Screen(output, 3);
			Assert.True(Player.Has(list, "scene SellItemList") && list.Contains("text ItemNameText \"古びた鍵\"\ntext ItemNumValue \"x3\""), output);
			Assert.Equal(12000 + 1000 + 40, shared.SeededPlayer().GetProperty("money").GetInt32());
			Assert.DoesNotContain("[Exception]", output);
			Assert.DoesNotContain("[Error]", output);
		}
	}

	// J24: the School's item shops sell for money (npc 201) and for 神力 (npc 202); the server refuses what the
	// player cannot pay.
	public class ItemShopTests : IClassFixture<SharedGameServer>
	{
		readonly SharedGameServer shared;

		public ItemShopTests(SharedGameServer shared) { this.shared = shared; }

		[Fact]
		public void BuyingForMoneyAddsTheGoods() {
			string output = shared.Run("tap SchoolMenuButton\ncall SchoolSceneController.OnClickItemShopByMoney\n"
				+ "call ItemShopListItem#1.OnClickCountUp\ncall ItemShopListItem#2.OnClickCountUp\ncall ItemShopListItem#2.OnClickCountUp\n"
				+ "call ItemShopSceneController.OnClickBuyButton\nscreen\ntap YesButton\nscreen\n");

			string confirm = Player.Screen(output, 0);
			Assert.True(Player.Has(confirm, "text MainText \"700文を消費して、\\n以下のアイテムを購入します。\\n\""), output);
			Assert.True(Player.Has(confirm, "text ItemsNameText \"薬草 × 1\\n修練の書 × 2\\n\""), output);
			string bought = Player.Screen(output, 1);
			Assert.True(Player.Has(bought, "text MainText \"購入しました。\""), output);
			Assert.Contains("text itemNameText \"薬草\"\nbutton countUpButton\ntext itemCountText \"0\"\ntext PriceText \"100\"\ntext PosessionText \"6\"", bought);
			Assert.Contains("text itemNameText \"修練の書\"\nbutton countUpButton\ntext itemCountText \"0\"\ntext PriceText \"300\"\ntext PosessionText \"5\"", bought);
			Assert.Equal(12000 + 1000 - 700, shared.SeededPlayer().GetProperty("money").GetInt32());
			Assert.DoesNotContain("[Exception]", output);
			Assert.DoesNotContain("[Error]", output);
		}

		[Fact]
		public void BuyingForMoreThanTheHeld神力IsRefused() {
			string output = shared.Run("tap SchoolMenuButton\ncall SchoolSceneController.OnClickItemShopByPower\n"
				+ "call ItemShopListItem#2.OnClickCountUp\ncall ItemShopListItem#2.OnClickCountUp\ncall ItemShopSceneController.OnClickBuyButton\n"
				+ "tap YesButton\nscreen\n");

			string refused = Player.Screen(output, 0);
			Assert.True(Player.Has(refused, "text MainText \"神力が足りません。\""), output);
			Assert.Contains("text itemNameText \"大行動力の霊薬\"", refused);
			Assert.Contains("text PriceText \"30\"\ntext PosessionText \"1\"", refused);
			Assert.Equal(50, shared.SeededPlayer().GetProperty("point").GetInt32());
			Assert.DoesNotContain("[Exception]", output);
			Assert.DoesNotContain("[Error]", output);
		}
	}

	// J26: the School's exchange counters trade required items for rewards; a trade limited per player runs out.
	public class ExchangeTests : IClassFixture<SharedGameServer>
	{
		readonly SharedGameServer shared;

		public ExchangeTests(SharedGameServer shared) { this.shared = shared; }

		[Fact]
		public void TradesTakeTheRequiredItemsForTheReward() {
			string output = shared.Run("tap SchoolMenuButton\ncall SchoolSceneController.OnClickExchangeItemChip\nscreen\n"
				+ "tap _button #1\ntap plusButton\ntap plusButton\nscreen\ntap tradeButton\ntap YesButton\nscreen\ntap ConfirmButton\ntap _button #1\nscreen\n");

			string list = Player.Screen(output, 0);
			Assert.Contains("text _exchangeTitleNameText \"古びた鍵の交換\"\ntext _rewardNameText \"修練の書\"", list);
			Assert.Contains("text _exchangeTitleNameText \"狐の尾の交換\"\ntext _rewardNameText \"行動力の霊薬\"", list);
			Assert.True(Player.Has(Player.Screen(output, 1), "text tradeItemNum \"2\""), output);
			Assert.True(Player.Has(Player.Screen(output, 2), "text MainText \"交換で「修練の書」を2個入手しました。\""), output);
			string again = Player.Screen(output, 3);
			Assert.True(Player.Has(again, "text haveItemNum \"1\"") && Player.Has(again, "text haveRewardItemNum \"5 / 99\""), output);
			Assert.DoesNotContain("[Exception]", output);
			Assert.DoesNotContain("[Error]", output);
		}

		[Fact]
		public void SoulsAreTradedAtTheSoulCounter() {
			string output = shared.Run("tap SchoolMenuButton\ncall SchoolSceneController.OnClickSoulChangeItemChip\nscreen\n"
				+ "tap _button #2\ntap plusButton\ntap tradeButton\ntap YesButton\nscreen\ntap ConfirmButton\ntap _button #2\nscreen\n");

			string list = Player.Screen(output, 0);
			Assert.Contains("text _rewardNameText \"大修練の書\"\ntext _rewardItemNumText \"1\"\ntext _limitNumText \"2\"", list);
			Assert.Contains("text _rewardNameText \"大福袋\"\ntext _rewardItemNumText \"1\"\ntext _limitNumText \"無制限\"", list);
			Assert.True(Player.Has(Player.Screen(output, 1), "text MainText \"交換で「大福袋」を1個入手しました。\""), output);
			string again = Player.Screen(output, 2);
			Assert.True(Player.Has(again, "text ItemNum \"1\"") && Player.Has(again, "text haveRewardItemNum \"2 / 99\""), output);
			Assert.DoesNotContain("[Exception]", output);
			Assert.DoesNotContain("[Error]", output);
		}

		[Fact]
		public void ATradeOncePerPlayerIsUsedUp() {
			string output = shared.Run("tap SchoolMenuButton\ncall SchoolSceneController.OnClickExchangeQuestChip\ntap _button #1\nscreen\n"
				+ "tap plusButton\ntap tradeButton\ntap YesButton\ntap ConfirmButton\ntap _button #1\ntap plusButton\nscreen\n");

			Assert.True(Player.Has(Player.Screen(output, 0), "text availableRewardItemNum \"1\""), output);
			string usedUp = Player.Screen(output, 1);
			Assert.True(Player.Has(usedUp, "text haveItemNum \"1\"") && Player.Has(usedUp, "text availableRewardItemNum \"0\""), output);
			Assert.True(Player.Has(usedUp, "text tradeItemNum \"0\"") && !Player.Has(usedUp, "button tradeButton"), output);
			Assert.DoesNotContain("[Exception]", output);
			Assert.DoesNotContain("[Error]", output);
		}
	}
}
