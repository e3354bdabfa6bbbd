using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Xunit;

namespace Jalriren.Tests
{
	// The School hub and what its NPCs open: world chat over Faye, crib notes, quests and level-cap
	// quests, the event exchange, the ranking event and the enemy catalog. Each test takes the seeded player to a
	// new device and goes from the title through the home screen (its login bonus window closed) to the School.
	public class SchoolTests : IClassFixture<SchoolTests.Server>
	{
		// The server the tests of the class share.
		public sealed class Server : IDisposable
		{
			public readonly GameServer game = new GameServer();
			public void Dispose() { game.Dispose(); }
		}

		const string ToSchool = Player.ToHome + "call LoginBonusWindow.OnClickCloseButton\ntap SchoolMenuButton\n";
		readonly GameServer server;

		public SchoolTests(Server shared) {
			server = shared.game;
		}

		string Run(string commands, GameServer on = null) {
			on = on ?? server;
			string device = Player.TransferredDevice(on.Port);
			try {
				string output = Player.Run(ToSchool + commands + "quit\n", on.Port, device);
				Assert.DoesNotContain("[Exception]", output);
				Assert.DoesNotContain("[Error]", output);
				return output;
			} finally {
				Directory.Delete(device, true);
			}
		}

		static void AssertHas(string screen, params string[] lines) {
			foreach (string line in lines) Assert.True(Player.Has(screen, line), line + " not in:\n" + screen);
		}

		// A plain Faye client (the Bayeux long-polling protocol over HTTP) on the chat server.
		sealed class PlainFaye : IDisposable
		{
			readonly HttpClient http = new HttpClient();
			readonly string url, clientId;

			public PlainFaye(string url) {
				this.url = url;
				clientId = Regex.Match(Post("{\"channel\":\"/meta/handshake\",\"version\":\"1.0\",\"supportedConnectionTypes\":[\"long-polling\"]}"),
					"\"clientId\":\"([^\"]+)\"").Groups[1].Value;
			}

			public string Post(string message) {
				var body = new StringContent("[" + message + "]", Encoding.UTF8, "application/json");
				return http.PostAsync(url, body).Result.Content.ReadAsStringAsync().Result;
			}

			public void Subscribe(string channel) {
				Assert.Contains("\"successful\":true", Post("{\"channel\":\"/meta/subscribe\",\"clientId\":\"" + clientId + "\",\"subscription\":\"" + channel + "\"}"));
			}

			// Connects (long-polls) until a delivery holds text.
			public void WaitFor(string text) {
				var clock = Stopwatch.StartNew();
				while (!Post("{\"channel\":\"/meta/connect\",\"clientId\":\"" + clientId + "\",\"connectionType\":\"long-polling\"}").Contains(text))
					Assert.True(clock.Elapsed < TimeSpan.FromSeconds(90), "no " + text + " on Faye");
			}

			public void Publish(string channel, string data) {
				Assert.Contains("\"successful\":true", Post("{\"channel\":\"" + channel + "\",\"clientId\":\"" + clientId + "\",\"data\":" + data + "}"));
			}

			public void Dispose() { http.Dispose(); }
		}

		[Fact]
		public void WorldChatShowsTheSentLineAndALineFromAnotherClientAndKeepsTheSentOne() {
			var other = new PlainFaye(server.Url + "/faye");
			other.Subscribe("/chat/world");
			Task<string> player = Task.Run(() => Run("call SchoolSceneController.OnClickWorldChatButton\ntype _input 今日もがんばろう\nwait 6\nscreen\n"
				+ "call ChatWindow.OnClickCloseButton\ncall SchoolSceneController.OnClickWorldChatButton\nscreen\n"
				+ "call ChatWindow.OnClickCloseButton\ncall SchoolSceneController.OnClickCribNotes\ntap CategoryPrefab(Clone) #2\nscreen\n"
				+ "call CribNotesWindow.OnClickCloseButton\ncall SchoolSceneController.OnClickGoMainButton\nscreen\n"));
			// The player's line reaches the other client, which answers.
			other.WaitFor("今日もがんばろう");
			other.Publish("/chat/world", "{\"id\":900,\"content\":\"よろしく\",\"time\":\"12:00\",\"player_name\":\"ナツ\",\"player_id\":2,\"support_unit_face_name\":\"\",\"is_friend\":false}");
			string output = player.Result;
			other.Dispose();

			string chat = Player.Screen(output, 0);
			AssertHas(chat, "scene School", "text _playerName \"ハル\"", "text _contentText \"今日もがんばろう\"", "text _playerName \"ナツ\"", "text _contentText \"よろしく\"");
			// Opened again, the history holds the line the server kept (the other client's went over Faye only).
			string history = Player.Screen(output, 1);
			AssertHas(history, "text _contentText \"今日もがんばろう\"");
			Assert.False(Player.Has(history, "text _contentText \"よろしく\""), history);
			AssertHas(Player.Screen(output, 2), "window CribNotesWindow", "text CategoryPrefab(Clone) \"学園\"", "text InformationText \"戦闘\"", "text DescriptionText \"戦いの心得\"");
			AssertHas(Player.Screen(output, 3), "scene MainMenu");
		}

		[Fact]
		public void AnEmptyChatLineIsRefused() {
			string output = Run("call SchoolSceneController.OnClickWorldChatButton\nscreen\ntype _input  \nscreen\n");

			AssertHas(Player.Screen(output, 1), "window ConfirmWindow", "text MainText \"メッセージを入力してください。\"");
			// The history is as it was before: no line was sent (another test of this class may have sent one earlier).
			Func<string, string[]> lines = screen => screen.Split('\n').Where(l => l.StartsWith("text _contentText")).ToArray();
			Assert.Equal(lines(Player.Screen(output, 0)), lines(Player.Screen(output, 1)));
		}

		[Fact]
		public void QuestAcceptedAndCompletedGivesItsRewardsAndLevelsUpThePartyAndAnotherIsCancelled() {
			string output = Run("call SchoolSceneController.OnClickQuestNormal\nscreen\ntap _button #1\nscreen\ntap _orderButton\ntap ConfirmButton\n"
				+ "tap _receiveButton #1\ntap ConfirmButton\nscreen\ncall ExpeditionResultUnitsItem#2.OnClickButton\nscreen\ncall LevelUpWindow.OnClickCloseButton\n"
				+ "call QuestResultExpSceneController.OnClickCloseButton\nscreen\ntap _button #2\nscreen\ntap _orderButton\ntap ConfirmButton\ntap _button #2\nscreen\n");

			string board = Player.Screen(output, 0);
			AssertHas(board, "scene Quest", "text _questName \"学園の見回り\"", "text _questName \"鬼火退治\"", "text _requireNum \"2\"", "text _questName \"はじめての召喚\"");
			AssertHas(Player.Screen(output, 1), "scene QuestInfo", "text _detail \"学園をひと回りしてきてほしい。\"", "text _rewardMoney \"1000 \"", "text _orderButton \"受注する\"");
			string result = Player.Screen(output, 2);
			// The player holds the second party's carrier: the result shows every party (and tells no level-up line).
			AssertHas(result, "scene QuestResultExpCarrier", "text _questNameText \"学園の見回り\"", "text _expText \"300\"", "text _levelText \"Lv.7\"");
			AssertHas(Player.Screen(output, 3), "window LevelUpWindow", "text _oldLevelText \"Lv.6\"", "text _newLevelText \"Lv.7\"", "text CharName \"剣の式姫\"");
			// Back on the board the quest is done: its row has no receive button any more.
			Func<string, int> receivable = screen => Regex.Matches(screen, "^button _receiveButton$", RegexOptions.Multiline).Count;
			Assert.Equal(receivable(board), receivable(Player.Screen(output, 4)));
			// The accepted battle quest is cancelled: its progress starts again.
			AssertHas(Player.Screen(output, 5), "text _questName \"鬼火退治\"", "text _orderButton \"キャンセル\"", "text _requireNum \"2\"");
			AssertHas(Player.Screen(output, 6), "text _questName \"鬼火退治\"", "text _orderButton \"受注する\"", "text _requireNum \"3\"");
		}

		// A reward that would take an item over its limit (薬草: 99) asks first; the answer yes receives it.
		[Fact]
		public void AQuestRewardOverTheItemLimitAsksBeforeItIsReceived() {
			string output = Run("call SchoolSceneController.OnClickQuestNormal\ntap _receiveButton\nscreen\ntap YesButton\ntap ConfirmButton\nscreen\n");

			AssertHas(Player.Screen(output, 0), "window YesNoWindow", "text MainText \"上限を超えてしまうアイテムまたは霊珠があります。\\n超えた分は消えてしまいますがよろしいですか？\"");
			AssertHas(Player.Screen(output, 1), "scene QuestResultExpCarrier", "text _questNameText \"はじめての召喚\"", "text _expText \"30\"");
		}

		[Fact]
		public void LevelCapQuestHandsOverItsItemsForTheReward() {
			string output = Run("call SchoolSceneController.OnClickQuestReleaseLevelCap\nscreen\ntap _button #2\nscreen\ntap _decideButton\ntap YesButton\ntap ConfirmButton\nscreen\n");

			string list = Player.Screen(output, 0);
			AssertHas(list, "scene ReleaseLevelCapQuest", "text QuestName \"癒しの式姫の上限解放\"", "text ItemName \"霊水x10\"", "text QuestName \"剣の式姫の上限解放\"", "button _receiveButton");
			AssertHas(Player.Screen(output, 1), "scene ReleaseLevelCapQuestInfo", "text _condition \"薬草×3\"", "text _rewardItemName \"技の書 x \"", "button _decideButton");
			string after = Player.Screen(output, 2);
			AssertHas(after, "scene ReleaseLevelCapQuest", "text QuestName \"剣の式姫の上限解放\"");
			Assert.DoesNotContain("button _receiveButton", after);
		}

		[Fact]
		public void EventQuestRewardRaisesTheEventItemsAndTheExchangeTradesThemAway() {
			string output = Run("call SchoolSceneController.OnClickQuestEvent\nscreen\ntap _receiveButton\ntap ConfirmButton\nscreen\n"
				+ "call QuestResultExpSceneController.OnClickCloseButton\nscreen\ntap _button #1\nscreen\n"
				+ "tap _plusButton\ntap _plusButton\ntap _tradeButton\ntap YesButton\nscreen\ntap ConfirmButton\nscreen\n");

			AssertHas(Player.Screen(output, 0), "scene EventQuest", "text _eventItemName \"桜の花びら\"", "text _eventItemNum \"25\"",
				"text _exchangeName \"霊水と交換\"", "text _limitText \"3\"", "text _exchangeName \"神力と交換\"", "text _rewardName \"5神力\"",
				"text _questName \"桜の鬼火を鎮めよ\"", "text _questName \"桜の化け狸を追え\"", "button _receiveButton");
			AssertHas(Player.Screen(output, 1), "scene QuestResultExpCarrier", "text _questNameText \"桜の鬼火を鎮めよ\"", "text _expText \"20\"");
			string back = Player.Screen(output, 2);
			AssertHas(back, "scene EventQuest", "text _eventItemNum \"35\"");
			Assert.DoesNotContain("button _receiveButton", back);
			AssertHas(Player.Screen(output, 3), "scene EventQuestInfo", "text PossesionCount \"35\"", "text _availableTradeNumText \"3\"");
			AssertHas(Player.Screen(output, 4), "text MainText \"「桜の花びら」10個と\\n「霊水」2個を交換しました。\"");
			AssertHas(Player.Screen(output, 5), "scene EventQuest", "text _eventItemNum \"25\"", "text _limitText \"1\"");
		}

		// A won battle in the event's region (its first area, the {0}th rental) against the event's enemies (桜鬼火 100P,
		// 化け狸 40P twice): the point window, and what follows it.
		const string EventBattle = "tap woodButton #1\ntap cellBase(Clone) #{0}\ncall SelectPartySceneController.OnClickEnterAreaButton\n"
			+ "tap 3012\nwait\ntap 3013\nwait 5\ntap 3014\nwait 10\ncall ExpeditionResultExpSceneController.OnClickNextButton\nwait 5\n"
			+ "call ExpeditionResultDropSceneController.OnClickNextPage\nwait 5\nscreen\ntap ConfirmButton\nscreen\n";

		// The ranking's banner leads to the event's region; two battles there add their points to ハル's, the second
		// reaching the 1000P reward, and the ranking ranks the players' kept points. Its own server: the battles' exp and
		// AP would move what the class's other tests see.
		[Fact]
		public void RankingEventPointsWonInBattlesReachARewardAndRankThePlayer() {
			using (var own = new SharedGameServer()) {
				string output = Run("call SchoolSceneController.OnClickEventRanking\nscreen\ncall RankingEventInfoSceneController.OnClickEventRegionButton\n"
					+ "tap buttonPrefab(Clone) #1\n" + string.Format(EventBattle, 1) + string.Format(EventBattle, 2)
					+ "call GetEventRewardWindow.OnClickCloseButton\ntap SchoolMenuButton\ncall SchoolSceneController.OnClickEventRanking\nscreen\ntap IconBg #1\nscreen\n", own.Server);

				string before = Player.Screen(output, 0);
				AssertHas(before, "scene RankingEventInfo", "text _myPointText \"700P\"", "text _requireText \"1位\"", "text _itemName \"剣の式姫\"",
					"text _requireText \"2位〜10位\"", "text _requireText \"1000P\"", "text _itemName \"霊水 × 5\"");
				Assert.Matches(new Regex("text PlayerName \"ナツ\"\ntext Point \"3400P\"\ntext PlayerName \"アキ\"\ntext Point \"800P\"\ntext PlayerName \"ハル\"\ntext Point \"700P\""), before);
				for (int n = 1; n <= 3; n += 2)
					AssertHas(Player.Screen(output, n), "window ConfirmWindow", "text TitleText \"討伐ポイント獲得\"", "text MainText \"桜鬼火 : 100P × 1\\n化け狸 : 40P × 2\\n\\n\\n合計180P獲得！\"");
				// 700 + 180 stays short of 1000; the second battle's 1060 reaches it.
				AssertHas(Player.Screen(output, 2), "scene SoloBattleAreaList");
				Assert.DoesNotContain("window ", Player.Screen(output, 2));
				AssertHas(Player.Screen(output, 4), "window GetEventRewardWindow", "text _infoText \"おめでとうございます！\\n累計1000Pを達成したため、\\n以下の報酬を獲得しました！\"",
					"text _itemName \"霊水 × 5\"");
				// The kept points rank ハル above アキ; ナツ has her one row.
				string after = Player.Screen(output, 5);
				AssertHas(after, "text _myPointText \"1060P\"");
				Assert.Matches(new Regex("text PlayerName \"ナツ\"\ntext Point \"3400P\"\ntext PlayerName \"ハル\"\ntext Point \"1060P\"\ntext PlayerName \"アキ\"\ntext Point \"800P\""), after);
				Assert.Single(Regex.Matches(after, "^text PlayerName \"ナツ\"$", RegexOptions.Multiline));
				Assert.Equal(1060, own.SeededPlayer().GetProperty("current_event_point").GetInt32());
				AssertHas(Player.Screen(output, 6), "scene ShikihimeCatalogDetail", "text HpValue \"140\"");
			}
		}

		[Fact]
		public void EnemyCatalogPagesFiltersByRegionAndGivesAnEarnedRewardOnce() {
			string output = Run("call SchoolSceneController.OnClicEnemyCatalog\nscreen\ncall EnemyCatalogListSceneController.OnClickArrowButton true\nscreen\n"
				+ "call EnemyCatalogListSceneController.OnClickArrowButton false\ncall EnemyCatalogListSceneController.OnClickFilterButton\ntap _regionButtonPrefab(Clone) #3\nscreen\n"
				+ "call EnemyCatalogListSceneController.OnClickFilterButton\ntap _regionButtonPrefab(Clone) #1\ntap _button #1\nscreen\n"
				+ "call EnemyCatalogDetailSceneController.OnClickGainRewardButton\ntap ConfirmButton\nscreen\n");

			AssertHas(Player.Screen(output, 0), "scene EnemyCatalogListSceneController", "text _totalCountText \"12\"", "text _requireCountText \"/10\"",
				"text _totalCountText \"7\"", "text _requireCountText \"/?\"", "button _allRewardsButton", "text _totalPageNum \"1 /2\"", "button _rightArrowButton");
			// 17 posters, 16 a page: the second page holds the last one.
			string second = Player.Screen(output, 1);
			AssertHas(second, "text _totalPageNum \"2 /2\"", "text _requireCountText \"/?\"");
			Assert.Single(Regex.Matches(second, "^text _termText", RegexOptions.Multiline));
			string filtered = Player.Screen(output, 2);
			AssertHas(filtered, "text _filterText \"竹林\"", "text _totalCountText \"7\"");
			Assert.DoesNotContain("text _totalCountText \"12\"", filtered);
			AssertHas(Player.Screen(output, 3), "scene EnemyCatalogDetail", "text _enemyNameText \"鬼火\"", "text _rewardNameText \"薬草 x 3\"", "text _regionNamesText \"出現地：裏山\"", "button _applyButton");
			string after = Player.Screen(output, 4);
			AssertHas(after, "scene EnemyCatalogListSceneController", "text _termText \"1\"", "text _totalCountText \"--\"");
			Assert.DoesNotContain("button _allRewardsButton", after);
		}

		// The detail of a catalog whose defeats are short of require_count offers no button; its reward is refused.
		[Fact]
		public void ACatalogRewardNotYetEarnedIsRefused() {
			string output = Run("call SchoolSceneController.OnClicEnemyCatalog\ntap _button #2\nscreen\ncall EnemyCatalogDetailSceneController.OnClickGainRewardButton\nscreen\n");

			string detail = Player.Screen(output, 0);
			AssertHas(detail, "text _enemyNameText \"化け狸\"", "text _totalCountText \"7\"", "text _requireCountText \"/20\"");
			Assert.DoesNotContain("button _applyButton", detail);
			AssertHas(Player.Screen(output, 1), "window ConfirmWindow", "text MainText \"この手配書の報酬はまだ受け取れません。\"");
		}
	}
}
