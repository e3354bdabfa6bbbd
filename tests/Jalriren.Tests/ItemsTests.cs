/*
 * Drives the game client against a stub game server, shared by each test class, to check the item
 * menu, the School's shops and its exchange counters. SharedGameServer starts one GameServer when
 * xUnit builds the fixture and stops it on Dispose. Its Run puts the seeded player on a fresh
 * device, scripts it to the home screen and returns the printed dumps, while SeededPlayer reads
 * the server's own record over HTTP. Tests assert on screen dumps picked by their order, then on
 * the server's record, and each fails if the output holds [Exception] or [Error].
 */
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
		/// <summary>
		/// Started when xUnit builds the fixture, before the class's first test; a server that
		/// never accepts connections makes the GameServer constructor throw, which fails every test
		/// of the class.
		/// </summary>
		public readonly GameServer Server = new GameServer();

		/// <summary>
		/// xUnit disposes the fixture after the class's last test, and GameServer.Dispose kills the
		/// whole node process tree.
		/// </summary>
		public void Dispose() { Server.Dispose(); }

		// The seeded player's record as the server keeps it (GET /api/players.json, or another GET), read on a device of its own.
		public JsonElement SeededPlayer(string path = "/api/players.json") {
			// A new HttpClient for each call, so the token header added below reaches no other
			// read.
			using (var http = new HttpClient { BaseAddress = new Uri(Server.Url) }) {
				// Posts the body as UTF-8 JSON and parses the reply by blocking on .Result; a
				// reply that is not JSON makes JsonDocument.Parse throw.
				Func<string, object, JsonElement> post = (path, body) => JsonDocument.Parse(http.PostAsync(path,
					new StringContent(JsonSerializer.Serialize(body), Encoding.UTF8, "application/json")).Result.Content.ReadAsStringAsync().Result).RootElement;
				// Takes the account over under the device id probe, with the same transfer code
				// and password the transfer test reads off the screen, so the login below is the
				// seeded player's.
				post("/api/users/hang_over.json", new { uuid = "probe", code = "12345678", password = "pass1234" });
				// The access token is read from response.body, the same envelope the GET result is
				// unwrapped from below.
				string token = post("/api/users/login", new { uuid = "probe" }).GetProperty("response").GetProperty("body").GetProperty("access_token").GetString();
				http.DefaultRequestHeaders.Add("token", token);
				// Only body is returned; for /api/units.json that is an array of units, which the
				// merit test walks by index.
				return JsonDocument.Parse(http.GetStringAsync(path).Result).RootElement.GetProperty("response").GetProperty("body");
			}
		}

		// From the title to the home screen (the day's login bonus closed) on a new device of the seeded player, then
		// the commands; returns what the player printed.
		public string Run(string commands) {
			// Each Run gets a new device folder, so no test sees another's local data.
			string device = Player.TransferredDevice(Server.Port);
			try {
				// quit ends the script so Player.Run returns; the login bonus window is closed
				// here rather than in each test's commands.
				return Player.Run(Player.ToHome + "call LoginBonusWindow.OnClickCloseButton\n" + commands + "quit\n", Server.Port, device);
			} finally {
				// Deleted even when Player.Run throws, so a failed test leaves no device folder
				// behind.
				Directory.Delete(device, true);
			}
		}
	}

	// The item menu (overlay ITEM) lists the bag; items are used on a unit (class exp; an attribute's proficiency;
	// merit points and fixed doping on the heroine, random doping on a 式姫) or on the player (action points, item packs),
	// and sold for money.
	public class ItemMenuTests : IClassFixture<SharedGameServer>
	{
		readonly SharedGameServer shared;

		/// <summary>
		/// xUnit passes the one fixture to every test of this class, so all of them act on one
		/// server.
		/// </summary>
		public ItemMenuTests(SharedGameServer shared) { this.shared = shared; }

		// 修練の書 raises 剣の式姫's class level; two 斬撃の修練札 raise her slash proficiency to Lv.2 (60 of 120 exp, as the
		// target list then shows it) and a 火除けの修練札 ハル's fire defense to Lv.1.
		[Fact]
		public void ExpAndProficiencyItemsUsedOnAUnitRaiseItsLevels() {
			// Confirms, accepts and dumps the result window; used for both proficiency cards.
			const string Use = "call UseItemToUnitConfirmSceneController.OnClickUseButton\ntap YesButton\nscreen\n";
			// Screens in order: 0 the targets of 修練の書, 1 the confirm after the count is raised to
			// 2, 2 the result, 3 the list back, 4 the preview for two slash cards, 5 their result,
			// 6 the fire card's result, 7 the slash card's targets again.
			string output = shared.Run("tap ItemMenuButton\ncall ItemMenuSceneController.OnClickUseItemListButton\ntap _button #1\nscreen\n"
				+ "tap _button #2\ncall UseItemToUnitConfirmSceneController.OnClickPlusButton 1\ncall UseItemToUnitConfirmSceneController.OnClickUseButton\nscreen\n"
				+ "tap YesButton\nscreen\ncall LevelUpWindow.OnClickCloseButton\ncall UseItemToUnitResultWindow.OnClickCloseButton\nscreen\n"
				+ "tap _button #8\ntap _button #2\ncall UseItemToUnitConfirmSceneController.OnClickPlusButton 1\nscreen\n" + Use
				+ "call UseItemToUnitResultWindow.OnClickCloseButton\ntap _button #9\ntap _button #1\n" + Use
				+ "call UseItemToUnitResultWindow.OnClickCloseButton\ntap _button #8\nscreen\n");

			// She starts at 1200 of 1400 class exp; two books give 200, so 1200 + 200 = 1400 fills
			// the level exactly and leaves her at Lv.7 with 0 of the next 1900.
			Assert.True(Player.Has(Player.Screen(output, 0), "text _parameterValue \"1200/1400\""), output);
			Assert.True(Player.Has(Player.Screen(output, 1), "text MainText \"修練の書を2個使用しますか？\""), output);
			string result = Player.Screen(output, 2);
			Assert.True(Player.Has(result, "text _descriptionText \"経験値が200増加しました。\""), output);
			Assert.True(Player.Has(result, "text _newLevelText \"Lv.7\""), output);
			Assert.True(Player.Has(result, "text ExpValue \"0/1900\""), output);
			string list = Player.Screen(output, 3);
			// The name and its count are matched as adjacent lines, so the x1 belongs to 修練の書.
			Assert.True(Player.Has(list, "scene UseItemList") && list.Contains("text ItemNameText \"修練の書\"\ntext ItemNumValue \"x1\""), output);
			// Two slash cards give 60 together, shown before use as level 2 with 60 of 120.
			EquipChangeTests.Shows(Player.Screen(output, 4), "text _parameterTitleText \"攻撃ー斬撃 Lv.\"", "text _procificientLevelText \"2\"", "text _totalExpText \"60\"", "text _maxExpText \"120\"");
			EquipChangeTests.Shows(Player.Screen(output, 5), "window UseItemToUnitResultWindow", "text _descriptionText \"攻撃ー斬撃の属性経験値が60増加しました。\"",
				"text _proficientLevelGO \"2\"", "text _totalParameterValue \"60\"", "text _maxParameterValue \"/120\"");
			// One fire card gives 30 and raises ハル's fire defense to Lv.1.
			EquipChangeTests.Shows(Player.Screen(output, 6), "text _descriptionText \"防御ー火の属性経験値が30増加しました。\"", "text _proficientLevelGO \"1\"", "text _totalParameterValue \"30\"");
			string again = Player.Screen(output, 7);
			// One slash card is left, and the target row now reads level 2 at 60/120.
			Assert.Contains("text ItemNameText \"斬撃の修練札\"\ntext ItemNumValue \"x1\"", again);
			EquipChangeTests.Shows(again, "text _parameterValue \"2 60/120\"");
			Assert.DoesNotContain("[Exception]", output);
			Assert.DoesNotContain("[Error]", output);
		}

		// 心技体の札 and 剛力の秘薬 go to the heroine alone (a 式姫's row takes no tap), 霊妙の秘薬 to a 式姫 alone: ハル's merit
		// points rise by 50 and her 筋力 from 39 to 41; one of 剣の式姫's stats rises by 3, her bonus as the server keeps it.
		[Fact]
		public void MeritAndDopingItemsGoToTheirOwnUnitsAndRaiseThem() {
			// Unlike the first test's Use, this also closes the result window, so the next tap
			// reaches the item list.
			const string Use = "call UseItemToUnitConfirmSceneController.OnClickUseButton\ntap YesButton\nscreen\ncall UseItemToUnitResultWindow.OnClickCloseButton\n";
			// Screens in order: 0 the targets of 心技体の札, 1 its result, 2 the target list still
			// shown after the 式姫 row is tapped, 3 the confirm for ハル, 4 its result, 5 霊妙の秘薬's
			// result, 6 剛力の秘薬's targets again.
			string output = shared.Run("tap ItemMenuButton\ncall ItemMenuSceneController.OnClickUseItemListButton\ntap _button #3\nscreen\n"
				+ "tap _button #1\n" + Use + "tap _button #10\ntap _button #2\nscreen\ntap _button #1\nscreen\n" + Use
				+ "tap _button #11\ntap _button #2\n" + Use + "tap _button #10\nscreen\n");

			string targets = Player.Screen(output, 0);
			// Only the heroine is listed: 200 merit points and no row labelled 式姫.
			Assert.True(Player.Has(targets, "text _parameterValue \"200/9999\"") && !Player.Has(targets, "text _labelText \"式姫\""), output);
			string result = Player.Screen(output, 1);
			Assert.True(Player.Has(result, "text _descriptionText \"心技体ポイントが50増加しました。\""), output);
			// 200 + 50 = 250.
			Assert.True(Player.Has(result, "text _totalParameterValue \"250\""), output);
			// Tapping the second row left the scene unchanged; this is how a 式姫's row taking no
			// tap shows.
			EquipChangeTests.Shows(Player.Screen(output, 2), "scene UseItemTargetSelect", "text _parameterTitleText \"筋力\"", "text _parameterValue \"39\"");
			EquipChangeTests.Shows(Player.Screen(output, 3), "scene UseItemToUnitConfirm", "text _currentStatusText \"39\"");
			// 39 + 2 = 41, the value the target list shows afterwards.
			EquipChangeTests.Shows(Player.Screen(output, 4), "text _descriptionText \"筋力が2増加しました。\"", "text _totalParameterValue \"41\"", "text _gainParameterValue \"+2\"");
			// The stat is chosen at random, so +3 on any of the seven stat names passes.
			Assert.Matches("(?m)^text _descriptionText \"(HP|MP|筋力|知力|素早さ|精神力|器用さ)が3増加しました。\"$", Player.Screen(output, 5));
			string again = Player.Screen(output, 6);
			Assert.Contains("text ItemNameText \"剛力の秘薬\"\ntext ItemNumValue \"x1\"", again);
			EquipChangeTests.Shows(again, "text _parameterValue \"41\"");
			// Only the unit with id 2 is checked, and its bonus_total must equal the +3 just
			// applied.
			JsonElement units = shared.SeededPlayer("/api/units.json");
			for (int i = 0; i < units.GetArrayLength(); i++)
				if (units[i].GetProperty("id").GetInt32() == 2) Assert.Equal(3, units[i].GetProperty("bonus_total").GetInt32());
			Assert.DoesNotContain("[Exception]", output);
			Assert.DoesNotContain("[Error]", output);
		}

		/// <summary>
		/// 行動力の霊薬 is used on the player; then an item pack opens into 霊水 × 5 and 大修練の書 × 1 and
		/// leaves the list.
		/// </summary>
		[Fact]
		public void AnItemForThePlayerAndAnItemPackAreUsed() {
			string output = shared.Run("tap ItemMenuButton\ncall ItemMenuSceneController.OnClickUseItemListButton\ntap _button #6\n"
				+ "call UseItemToPlayerConfirmSceneController.OnClickUseButton\ntap YesButton\nscreen\ntap ConfirmButton\n"
				+ "tap _button #13\ncall UseItemToPlayerConfirmSceneController.OnClickUseButton\ntap YesButton\nscreen\ncall ItemPackResultWindow.OnClickCloseButton\nscreen\n");

			Assert.True(Player.Has(Player.Screen(output, 0), "text MainText \"行動力の霊薬を使用しました\""), output);
			string pack = Player.Screen(output, 1);
			Assert.True(Player.Has(pack, "window ItemPackResultWindow"), output);
			Assert.True(Player.Has(pack, "text _itemName \"霊水 × 5\"") && Player.Has(pack, "text _itemName \"大修練の書 × 1\""), output);
			string list = Player.Screen(output, 2);
			Assert.Contains("text ItemNameText \"行動力の霊薬\"\ntext ItemNumValue \"x1\"", list);
			Assert.Contains("text ItemNameText \"大修練の書\"\ntext ItemNumValue \"x2\"", list);
			Assert.DoesNotContain("大福袋", list);
			// Action points are read back from the server rather than from the screen.
			Assert.Equal(40, shared.SeededPlayer().GetProperty("ap").GetInt32());
			Assert.DoesNotContain("[Exception]", output);
			Assert.DoesNotContain("[Error]", output);
		}

		/// <summary>
		/// Two 古びた鍵 are sold, one from the detail window and one more from the plus button, for 40
		/// in total.
		/// </summary>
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
			// Seeded money 12000, plus the login bonus of 1000 that this server gives once however
			// many Runs the class makes, plus the 40 from the sale.
			Assert.Equal(12000 + 1000 + 40, shared.SeededPlayer().GetProperty("money").GetInt32());
			Assert.DoesNotContain("[Exception]", output);
			Assert.DoesNotContain("[Error]", output);
		}
	}

	// The School's item shops sell for money (npc 201) and for 神力 (npc 202); the server refuses what the
	// player cannot pay.
	public class ItemShopTests : IClassFixture<SharedGameServer>
	{
		readonly SharedGameServer shared;

		public ItemShopTests(SharedGameServer shared) { this.shared = shared; }

		/// <summary>
		/// One 薬草 at 100 and two 修練の書 at 300 cost 100 + 600 = 700 文.
		/// </summary>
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
			// After the purchase the counters reset to 0 and possession shows the new totals.
			Assert.Contains("text itemNameText \"薬草\"\nbutton countUpButton\ntext itemCountText \"0\"\ntext PriceText \"100\"\ntext PosessionText \"6\"", bought);
			Assert.Contains("text itemNameText \"修練の書\"\nbutton countUpButton\ntext itemCountText \"0\"\ntext PriceText \"300\"\ntext PosessionText \"5\"", bought);
			// 12000 + 1000 - 700 = 12300, with the login bonus again counted once for this class's
			// server.
			Assert.Equal(12000 + 1000 - 700, shared.SeededPlayer().GetProperty("money").GetInt32());
			Assert.DoesNotContain("[Exception]", output);
			Assert.DoesNotContain("[Error]", output);
		}

		/// <summary>
		/// Two 大行動力の霊薬 at 30 神力 each need 60, more than the 50 held, so the held count stays 1 and
		/// the points stay 50.
		/// </summary>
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

	// The School's exchange counters trade required items for rewards; a trade limited per player runs out.
	public class ExchangeTests : IClassFixture<SharedGameServer>
	{
		readonly SharedGameServer shared;

		public ExchangeTests(SharedGameServer shared) { this.shared = shared; }

		/// <summary>
		/// Two trades give two 修練の書; afterwards one 古びた鍵 is held and the books number 5, against a
		/// cap of 99.
		/// </summary>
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

		/// <summary>
		/// The second soul-counter row, 大福袋, has no limit; one trade raises its held count to 2 of
		/// 99.
		/// </summary>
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

		/// <summary>
		/// The first quest-chip trade can be made once; after it the available count is 0, plus
		/// leaves the trade count at 0, and the trade button is gone.
		/// </summary>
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
