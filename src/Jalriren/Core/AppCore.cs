using Jalriren.Battle;
using RSG;
using System;
using System.Collections.Generic;
using Jalriren.VO;
using Jalriren.SceneController;
using UniRx;

namespace Jalriren.Core
{
	/// <summary>
	/// Plain in-memory client state, one instance per App. Fields are public and are overwritten
	/// directly by the loaders.
	/// </summary>
	public class AppCore {
		/// <summary>
		/// 職場在りメッセージマスター
		/// </summary>
		public Dictionary<int, Dictionary<int, List<JobMessageMaster>>> jobMessageMasters;

		/// <summary>
		/// 習熟度レベルマスター
		/// </summary>
		public Dictionary<int, Dictionary<int, ProficientLevelMaster>> proficientLevelMaster;

		/// <summary>
		/// 職場在りメッセージマスター
		/// </summary>
		public Dictionary<int, int> jobExpGroupMasters;

		/// <summary>
		/// 次の職場在りマスター
		/// </summary>
		public Dictionary<int, Dictionary<int, int>> nextJobExpMasters;

		/// <summary>
		/// 機能発動の必要経験値
		/// </summary>
		public Dictionary<int, int> activeAbilityExpMasters;

		/// <summary>
		/// 機能発動の必要経験値
		/// </summary>
		public Dictionary<int, int> passiveAbilityExpMasters;
	
		/// <summary>
		/// 習熟度レベルの最大経験値（攻撃）
		/// </summary>
		public int proficientLevelMaxExpOffense;

		/// <summary>
		/// 習熟度レベルの最大経験値（防御）
		/// </summary>
		public int proficientLevelMaxExpDefense;

		/// <summary>
		/// 習熟度レベルの最大値（攻撃）
		/// </summary>
		public int proficientLevelMaxLevelOffense;

		/// <summary>
		/// 習熟度レベルの最大値（防御）
		/// </summary>
		public int proficientLevelMaxLevelDefense;

		/// <summary>
		/// EnemyGroupVOのディクショナリ
		/// </summary>
		public Dictionary<int, EnemyGroupVO> EnemyGroupVOs;

		/// <summary>
		/// ゲーム起動時のストーリーVO
		/// </summary>
		public StoryVO gameStartStoryVO;

		/// <summary>
		/// ストーリーバトル用障壁メッセージID
		/// </summary>
		public int battle_message_id;

		/// <summary>
		/// 自己紹介本マスター VO
		/// </summary>
		public List<JobImageMastersVO> jobImageMasters = new List<JobImageMastersVO> ();

		/// <summary>
		///  ヘアースタイルのジョブVO list
		/// </summary>
		public List<JobVO> hairJobMasters = new List<JobVO>();

		/// <summary>
		///  ヘアースタイルのジョブVO list
		/// </summary>
		public List<JobVO> jobCapMasters = new List<JobVO>();

		/// <summary>
		/// 職場在りメリットマスター
		/// </summary>
		public Dictionary<int, JobMeritMasterVO> jobMeritMaster = new Dictionary<int, JobMeritMasterVO>();

		/// <summary>
		/// 進化可能なジョブコード
		/// </summary>
		public List<int> ableToEvoloveJobCode = new List<int> ();

		/// <summary>
		/// シーンヘルプマスター VO list
		/// </summary>
		public Dictionary<string, SceneHelpMasterVO> sceneHelpMasterDict;

		/// <summary>
		/// クリブのカテゴリVO list
		/// </summary>
		public List<CribCategoryVO> cribCategoryVOList;

		/// <summary>
		/// 課金キャンペーンリスト VO list
		/// </summary>
		public List<PaymentCampaignVO> PaymentCampaignVOList;

		/// <summary>
		/// ゲーム開始前に依存性のあるすべてのアセットをDLするか否か
		/// </summary>
		public bool isDownloadAllAssets;

		/// <summary>
		/// ゲーム情報（ゲーム内の通貨とかマスターとか）
		/// 
		/// ローカルに保存
		/// </summary>
		public GameInfoVO gameInfoVO = new GameInfoVO();

		/// <summary>
		/// 機能解放情報
		/// 
		/// ローカルに保存
		/// </summary>
		public FunctionOpenVO functionOpenVO = new FunctionOpenVO();

		/// <summary>
		/// 機能解放のプレイアウトストーリーVOのリスト
		/// </summary>
		public List<StoryVO> functionStoryVOs= new List<StoryVO>();

		/// <summary>
		/// プレイヤーVO
		/// </summary>
		public PlayerVO playerVO = new PlayerVO();

		/// <summary>
		/// ユニットのリスト。
		/// </summary>
		public List<UnitVO> unitVOs = new List<UnitVO>();

		/// <summary>
		/// サーバーからもらったコンフィグVO。
		/// </summary>
		public ConfigVO configVO = new ConfigVO();

		/// <summary>
		/// 現在いるフィールド。
		/// </summary>
		public BattleFieldVO battleFieldVO = new BattleFieldVO();

		/// <summary>
		/// 現在プレイヤーが持っている装備アイテム
		/// </summary>
		public List<EquipmentVO> all_equipmentVOs = new List<EquipmentVO>();

		/// <summary>
		/// パーティを編成しているパーティのリスト（４パーティ）
		/// PartyVO定義はクライアント側だけで使うもの
		/// </summary>
		public List<FieldPartyVO> fieldPartyVOs = new List<FieldPartyVO>();

		/// <summary>
		/// パーティ情報。
		/// </summary>
		public List<PartyVO> currentPartyVO = new List<PartyVO>();

		/// <summary>
		/// 復元可能パーティ情報。
		/// </summary>
		public List<PartyVO> originPartyVO = new List<PartyVO>();

		/// <summary>
		/// 戦闘時に選択されたパーティユニットのVO。
		/// </summary>
		public List<UnitVO> fieldPartyUnitVOs = new List<UnitVO> ();

		/// <summary>
		/// ヒント
		/// </summary>
		public Tips tips = new Tips();

		/// <summary>
		/// 現在いるギルド。
		/// </summary>
		public GuildVO currentGuildVO = new GuildVO();

		/// <summary>
		/// ダウンロードするアセットIDのリスト
		/// </summary>
		public List<DownloadSceneVO> downloadSceneVOList = new List<DownloadSceneVO> ();

		/// <summary>
		/// かばんのアイテムのリスト
		/// </summary>
		public BagVO bagVO = new BagVO();

		/// <summary>
		/// 食料品のレシピのリスト
		/// </summary>
		public CellarVO cellarVO = new CellarVO ();

		/// <summary>
		/// 頑張る！
		/// </summary>
		public List<ChallengeVO> challengeVOs = new List<ChallengeVO> ();

		/// <summary>
		/// 大事なアイテムのリスト。
		/// </summary>
		public List<ItemVO> importantItemVOs = new List<ItemVO> ();

		/// <summary>
		/// ソウルアイテムのリスト。
		/// </summary>
		public List<ItemVO> soulItemVOs = new List<ItemVO> ();

		/// <summary>
		/// エディットを元に戻すためのお気に入りユニットリスト
		/// </summary>
		public List<List<UnitVO>> favoriteUnitVOs = new List<List<UnitVO>> ();

		/// <summary>
		/// お気に入りユニットリストのデータ上書き用
		/// </summary>
		public List<List<UnitVO>> editFavoriteUnitVOs = new List<List<UnitVO>>();

		/// <summary>
		/// クエストが完了しているか否か
		/// </summary>
		public ReactiveProperty<bool> isCompleteQuest = new ReactiveProperty<bool>(false);

		/// <summary>
		/// 未攻撃の敵が存在するか否か
		/// </summary>
		public ReactiveProperty<bool> isCompleteEnemyCatalog = new ReactiveProperty<bool>(false);

		/// <summary>
		/// スタンプマスター
		/// </summary>
		public List<StampVO> stampMasters = new List<StampVO>();

		/// <summary>
		/// 背景変更時刻
		/// </summary>
		public DateTime changeBackGroundTime = new DateTime();

		/// <summary>
		/// Fills the edit buffer from the favourites. The inner lists are new, but the UnitVO
		/// objects are shared, so changing a unit through either list changes it in both.
		/// </summary>
		public void CopyFavoriteUnitVOs() {
			// 一応渡す前に初期化する
			for (int i = 0; i < editFavoriteUnitVOs.Count; i++) {
				// Only null rows in the destination are tolerated. A null row in the source would
				// throw when its Count is read below.
				if (editFavoriteUnitVOs[i] != null) {
					editFavoriteUnitVOs [i].Clear ();
				}
			}

			// The destination is cleared before the source is read, so the two outer lists and
			// their rows must never be the same objects, or the data is lost.
			this.editFavoriteUnitVOs.Clear ();	

			for (int i = 0; i < this.favoriteUnitVOs.Count; i++) {
				// A fresh row per index keeps the edit rows separate from the favourite rows,
				// which the clearing step above depends on.
				this.editFavoriteUnitVOs.Add (new List<UnitVO> ());

				for (int j = 0; j < this.favoriteUnitVOs [i].Count; j++) {
					this.editFavoriteUnitVOs [i].Add (this.favoriteUnitVOs [i] [j]);
				}
			}
		}

		/// <summary>
		/// Commits the edit buffer back into the favourites. It follows the same rules as the copy
		/// in the other direction, with the roles of the lists swapped.
		/// </summary>
		public void CopyEditFavoriteUnitVOs() {
			// 一応渡す前に初期化する
			for (int i = 0; i < favoriteUnitVOs.Count; i++) {
				// As above, null rows are skipped only in the destination. The edit buffer's rows
				// must be non-null.
				if (favoriteUnitVOs[i] != null) {
					favoriteUnitVOs [i].Clear ();
				}
			}

			// Clearing before copying means that if the edit buffer were the same list as the
			// favourites, the result would be empty.
			this.favoriteUnitVOs.Clear ();	

			for (int i = 0; i < this.editFavoriteUnitVOs.Count; i++) {
				this.favoriteUnitVOs.Add (new List<UnitVO> ());

				for (int j = 0; j < this.editFavoriteUnitVOs [i].Count; j++) {
					this.favoriteUnitVOs [i].Add (this.editFavoriteUnitVOs [i] [j]);
				}
			}
		}

		/// <summary>
		/// 交易のリスト。いくつも出すことができるので、リストとして保持。
		/// </summary>
		public List<TradeVO> currentTradeVOs = new List<TradeVO> ();

		/// <summary>
		/// 料理のリスト。いくつも出すことができるので、リストとして保持。
		/// </summary>
		public List<CookingVO> cookingVOs = new List<CookingVO> ();

		/// <summary>
		/// ストーリー可能な物のリスト
		/// </summary>
		public List<StoryVO> storyVOs = new List<StoryVO> ();

		/// <summary>
		/// 現在募集中の募集リスト
		/// </summary>
		public List<MatchingVO> currentMatchingList = new List<MatchingVO> ();

		/// <summary>
        /// 現在募集中の募集リスト
		/// </summary>
		public List<MatchingVO> reserveMatchingList = new List<MatchingVO> ();

		/// <summary>
		/// ストーリー戦闘用のバトルIDのリスト
		/// </summary>
		public List<int> namedBattleIds = new List<int>();

		/// <summary>
		/// 庭 VO
		/// </summary>
		public GardenVO gardenVO = new GardenVO ();

		/// <summary>
		/// 家の配置物
		/// </summary>
		public List<GardenObjectVO> gardenObjectVOs = new List<GardenObjectVO>();

		/// <summary>
		/// パッシブ VO
		/// </summary>
		public List<PassiveAbilityVO> passiveAbilityVOs = new List<PassiveAbilityVO>();

		/// <summary>
		/// パッシブ VO
		/// </summary>
		public List<PassiveStatusVO> passiveStatusVOs = new List<PassiveStatusVO>();

		/// <summary>
		/// リージョン
		/// </summary>
		public RegionVO currentRegionVO = new RegionVO ();

		/// <summary>
		/// エリア
		/// </summary>
		public AreaVO currentAreaVO = new AreaVO ();

		/// <summary>
		/// 選択可能なエリア
		/// </summary>
		public List<AreaVO> enableAreaVOs = new List<AreaVO> ();

		/// <summary>
		/// 現在いるフィールド。
		/// </summary>
		public FieldVO currentFieldVO = new FieldVO();

		/// <summary>
		/// 現在いるソロバトルフィールド。
		/// </summary>
		public SoloBattleFieldVO currentSoloBattleFieldVO = new SoloBattleFieldVO();

		/// <summary>
		/// 戦闘アイテム。
		/// </summary>
		public List<ItemVO> battleItemVOs = new List<ItemVO>();

		/// <summary>
		/// 現在いるグループチャット
		/// </summary>
		public List<GroupChatVO> currentGroupChatVOs = new List<GroupChatVO>();

		/// <summary>
		/// ガチャ情報（特別召喚、ユニッガチャ）
		/// </summary>
		public List<GachaVO> gachaVOs = new List<GachaVO>();

		/// <summary>
		/// ガチャ情報（アイテムガチャ）
		/// </summary>
		public List<GachaVO> itemGachaVOs = new List<GachaVO>();

		/// <summary>
		/// ガチャ情報（スキルブックガチャ）
		/// </summary>
		public List<GachaVO> skillBookGachaVOs = new List<GachaVO>();

		/// <summary>
		/// イベントバナー情報
		/// </summary>
		public List<EventBannerVO> eventBannerVOs = new List<EventBannerVO>();

        public LoginBonusVO beginnerLoginBonusVO = new LoginBonusVO();

        public LoginBonusVO loginBonusVO = new LoginBonusVO();

        public LoginBonusVO specialLoginBonusVO = new LoginBonusVO();

		/// <summary>
		/// イベント情報
		/// </summary>
		public List<EventRankingVO> eventRankingVOs = new List<EventRankingVO>();

		/// <summary>
		/// イベントランキング情報
		/// </summary>
		public List<EventRewardVO> eventRewardVOs = new List<EventRewardVO>();

		/// <summary>
		/// ランキングイベント情報
		/// </summary>
		public RankingEventInfoVO rankingEventInfoVO = new RankingEventInfoVO();

		/// <summary>
		/// アイテムの確率マスタ
		/// </summary>
		public List<ItemShopItemVO> itemShopItemVOs = new List<ItemShopItemVO>();

		/// <summary>
		/// イベントクエスト情報
		/// </summary>
		public EventQuestVO eventQuestVO = new EventQuestVO();

	    /// <summary>
	    /// 現在いるマッチング
	    /// </summary>
		public MatchingVO currentMatchingVO = null;

        /// <summary>
        /// 現在いる控えマッチング
        /// </summary>
        public MatchingVO currentReserveMatchingVO = null;

		/// <summary>
		/// 発言状態管理
		/// </summary>
		public RoomSpeakManager currentSpeakManager = null;

		/// <summary>
		/// 現在行っているバトル。
		/// </summary>
		public BattleVO currentBattleVO = null;

        /// <summary>
        /// バトル終了時の報酬。
        /// </summary>
        public SoloBattleRewardVO currentSoloBattleRewardVO = null;

		/// <summary>
		/// 現在行っているバトル。
		/// </summary>
		public RaidBattle currentRaidBattle = null;

		/// <summary>
		/// 現在行っているバトル。（ソロバトル）
		/// </summary>
		public SoloBattle currentSoloBattle = null;

		/// <summary>
		/// 現在行っているバトル。（チュートリアルバトル）
		/// </summary>
		public TutorialSoloBattle currentTutorialSoloBattle = null;

		public int currentSoloBattlePointCode;

		/// <summary>
		/// バトル中の時間
		/// </summary>
		public double totalBattleTime;

		/// <summary>
		/// 戦闘用パーティのうち自分のものを取得。
		/// </summary>
		public BattlePartyVO playerBattlePartyVO {
			get {
				// Null when no battle is active. Otherwise the party is looked up by the current
				// player's id.
				return currentBattleVO == null ? null : currentBattleVO.GetBattlePartyVO(playerVO.id);
			}
		}

		/// <summary>
		/// ストーリー戦闘用のバトルIDをクリアする
		/// </summary>
		public void ClearNamedBattleIds() {
			namedBattleIds.Clear();
		}

		/// <summary>
		/// ストーリー戦闘用のバトルIDを追加する
		/// </summary>
		public void AddNamedBattleId (int battle_id) {
			
			// Keeps the list free of duplicates. Adding the same id twice leaves a single entry.
			bool alreadyExist = false;
			foreach (int i in namedBattleIds) {
				if (i == battle_id) {
					alreadyExist = true;
				}
			}
			if (!alreadyExist) {
				namedBattleIds.Add (battle_id);
			}
		}

		/// <summary>
		/// ストーリー戦闘用のバトルIDを除外する
		/// </summary>
		public void RemoveNamedBattleId (int battle_id) {
			
			// Removes only the first match and stops. If ids are added only through
			// AddNamedBattleId, there is at most one entry per id.
			for (int i = 0; i < namedBattleIds.Count ; i++) {
				if (namedBattleIds [i] == battle_id) {
					namedBattleIds.RemoveAt (i);
					break;
				}
			}
		}

		/// <summary>
		/// マッチング状態かどうか
		/// </summary>
		public bool matchingEntring {
			get {
				// True while in either a regular or a reserve matching.
				return currentMatchingVO != null || currentReserveMatchingVO != null;
			}
		}

		/// <summary>
        /// 現在のバトルを返す（生成されたかに従う。）
		/// </summary>
		/// <value>The current battle.</value>
		public Jalriren.Battle.BaseBattle currentBattle {
			get {
				// Unlike playerBattlePartyVO, this requires currentBattleVO to be set, or it
				// throws NullReferenceException. Every non-raid type falls into the solo branch.
				if (currentBattleVO.battleType == BattleVO.BattleType.RAID) {
					return currentRaidBattle;
				} else {
                    // チュートリアルバトルかどうか。
                    if (Core.App.core.playerVO.is_tutorial) {
                        return currentTutorialSoloBattle;
                    } else {
                        return currentSoloBattle;
                    }
				}
			}
		}
	}
}
