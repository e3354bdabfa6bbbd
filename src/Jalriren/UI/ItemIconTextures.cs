/*
 * Maps item icon path strings to textures assigned in the Unity Inspector, and picks rarity
 * background and badge textures for item display. Awake copies each serialized texture into a
 * dictionary keyed by the path constants. It also packs the five rarity backgrounds and five
 * rarity badges into two arrays. The icon and rarity lookups read those tables, so Awake must run
 * before any lookup, and icon lookups only work until Dispose. Icon lookups that miss or hit an
 * empty slot fall back to the unknown-item texture, while rarity and soul lookups replace
 * out-of-range inputs with their first entry.
 */
namespace Jalriren.UI {
	using System.Collections.Generic;
	using UnityEngine;
	using Jalriren.VO;

	/// <summary>
	/// Unity serializes public Texture2D fields, so their values come from the Inspector on the
	/// scene or prefab instance. A field left empty is null, and Awake stores it as null in the
	/// lookup tables.
	/// </summary>
	public class ItemIconTextures : MonoBehaviour {
		/// <summary>
		/// In this class the path constants are used only as dictionary keys, so an item's
		/// icon_path must equal one of them character for character. The default string comparer is
		/// ordinal and case-sensitive, so a path with different case or without the leading slash
		/// falls through to the unknown-item texture. Adding an icon takes three steps: a constant
		/// here, a texture field below, and an assignment in Awake.
		/// </summary>
		public const string ICON_PATH_EXTEND_BAG = "/assets/belongings/extend_bag.png";
		public const string ICON_PATH_EXTEND_UNIT = "/assets/belongings/extend_unit.png";
		public const string ICON_PATH_EXTEND_OBJECT = "/assets/belongings/extend_object.png";
		public const string ICON_PATH_EXTEND_WAREHOUSE = "/assets/belongings/extend_warehouse.png";
		public const string ICON_PATH_JUDGE = "/assets/belongings/item_judge.png";
		public const string ICON_PATH_CHARM = "/assets/belongings/item_charm.png";
		public const string ICON_PATH_BOOK = "/assets/belongings/item_book.png";
		public const string ICON_PATH_FINISH_COOKING = "/assets/belongings/finish_cooking.png";
		public const string ICON_PATH_WHISTLE = "/assets/belongings/item_whistle.png";
		public const string ICON_PATH_ENCHANT00 = "/assets/belongings/item_enchant_00.png";
		public const string ICON_PATH_ENCHANT01 = "/assets/belongings/item_enchant_01.png";
		public const string ICON_PATH_ENCHANT02 = "/assets/belongings/item_enchant_02.png";
		public const string ICON_PATH_ENCHANT03 = "/assets/belongings/item_enchant_03.png";
		public const string ICON_PATH_ENCHANT04 = "/assets/belongings/item_enchant_04.png";
		public const string ICON_PATH_ENCHANT05 = "/assets/belongings/item_enchant_05.png";
		public const string ICON_PATH_ENCHANT_MATERIAL = "/assets/belongings/item_enchant_material.png";
		public const string ICON_PATH_LUCKY_BAG01 = "/assets/belongings/item_luckybag_01.png";
		public const string ICON_PATH_LUCKY_BAG02 = "/assets/belongings/item_luckybag_02.png";
		public const string ICON_PATH_LUCKY_BAG03 = "/assets/belongings/item_luckybag_03.png";
		public const string ICON_PATH_KIRI_BOX01 = "/assets/belongings/item_kiribox_01.png";
		public const string ICON_PATH_KIRI_BOX02 = "/assets/belongings/item_kiribox_02.png";
		public const string ICON_PATH_KIRI_BOX03 = "/assets/belongings/item_kiribox_03.png";
		/// <summary>
		/// In Awake each of the six license paths maps to its own field, and the field names are
		/// used exactly as spelled (_lisenseCut, _licenseCrush and so on).
		/// </summary>
		public const string ICON_PATH_LICENSE_CUT = "/assets/belongings/item_license_cut.png";		// 資格診断書（斬）			
		public const string ICON_PATH_LICENSE_PIERCE = "/assets/belongings/item_license_pierce.png";		// 資格診断書（突）			
		public const string ICON_PATH_LICENSE_CRUSH = "/assets/belongings/item_license_crush.png";		// 資格診断書（砕）			
		public const string ICON_PATH_LICENSE_SHOOT = "/assets/belongings/item_license_shoot.png";		// 資格診断書（射）			
		public const string ICON_PATH_LICENSE_MAGIC = "/assets/belongings/item_license_magic.png";		// 資格診断書（魔）			
		public const string ICON_PATH_LICENSE_HEAL = "/assets/belongings/item_license_heal.png";		// 資格診断書（癒）			
		public const string ICON_PATH_CARRIER_ONE = "/assets/belongings/item_carrier_one.png";			// 輸送箱（単一キャラ）
		public const string ICON_PATH_CARRIER_TWO = "/assets/belongings/item_carrier_two.png";			// 輸送箱（複数キャラ）
		public const string ICON_PATH_MED_RAISE_HERB = "/assets/belongings/med_raise_herb.png";			// 強走薬草
		public const string ICON_PATH_MED_RAISEP_PILL = "/assets/belongings/med_raisep_pill.png";			// 强郞丸
		public const string ICON_PATH_MED_ANTIDOTEP_PILL = "/assets/belongings/med_antidotep_pill.png";		// 解毒丸
		public const string ICON_PATH_MED_DEODORANTP_PILL = "/assets/belongings/med_deodorantp_pill.png";	// 虚惘丸
		public const string ICON_PATH_MED_SILENT_PILL = "/assets/belongings/med_silent_pill.png";		// 沈黙丸
		public const string ICON_PATH_MED_HP_PILL01 = "/assets/belongings/med_hp_pill01.png";			// 超回復丸
		public const string ICON_PATH_MED_HP_PILL02 = "/assets/belongings/med_hp_pill02.png";			// 強心丸
		public const string ICON_PATH_MED_HP_HERB = "/assets/belongings/med_hp_herb.png";				// 清心薬草
		public const string ICON_PATH_MED_MP_HERB = "/assets/belongings/med_mp_herb.png";				// 芳香薬草
		public const string ICON_PATH_MED_MP_POWDER = "/assets/belongings/med_mp_powder.png";			// 芳香粉末
		public const string ICON_PATH_MED_MP_ELIXIRL = "/assets/belongings/med_mp_elixirl.png";			// 精神水（デン草の芳香粉末）
		public const string ICON_PATH_MED_POTION_RED = "/assets/belongings/med_potion_red.png";			// 体力回復薬
		public const string ICON_PATH_MED_POTION_BLUE = "/assets/belongings/med_potion_blue.png";			// 気力回復薬
		public const string ICON_PATH_MED_HP_MIST = "/assets/belongings/med_hp_mist.png";				// 体力回復霧
		public const string ICON_PATH_MED_MP_MIST = "/assets/belongings/med_mp_mist.png";				// 気力回復霧
		public const string ICON_PATH_RETURN = "/assets/belongings/item_return.png";					// しおり
		public const string ICON_PATH_BORN = "/assets/belongings/item_born.png";						// 出産
		public const string ICON_PATH_SEED = "/assets/belongings/item_seed.png";						// 種
		public const string ICON_PATH_QUESTION = "/assets/belongings/item_question.png";				// 不明
		public const string ICON_PATH_HONEY = "/assets/belongings/item_honey.png";						// はちみつ
		public const string ICON_PATH_TRASH = "/assets/belongings/item_trash.png";						// ゴミ
		public const string ICON_PATH_JEWEL = "/assets/belongings/item_jewel.png";						// 宝石
		public const string ICON_PATH_ORE = "/assets/belongings/item_ore.png";							// 鉱石
		public const string ICON_PATH_WOOD = "/assets/belongings/item_wood.png";						// 木
		public const string ICON_PATH_CLOTH = "/assets/belongings/item_cloth.png";						// 布
		public const string ICON_PATH_KEY = "/assets/belongings/item_key.png";							// 鍵
		public const string ICON_PATH_HOLY_BOX = "/assets/belongings/item_holybox.png";						// 聖布

		/// <summary>
		/// Awake maps each of the seventeen proof paths to its own numbered field. Nothing derives
		/// the number from the path, so a new proof icon needs its own constant, field and
		/// assignment.
		/// </summary>
		public const string ICON_PATH_PROOF01 = "/assets/belongings/item_proof_01.png";				// しるし
		public const string ICON_PATH_PROOF02 = "/assets/belongings/item_proof_02.png";				// しるし
		public const string ICON_PATH_PROOF03 = "/assets/belongings/item_proof_03.png";				// しるし
		public const string ICON_PATH_PROOF04 = "/assets/belongings/item_proof_04.png";				// しるし
		public const string ICON_PATH_PROOF05 = "/assets/belongings/item_proof_05.png";				// しるし
		public const string ICON_PATH_PROOF06 = "/assets/belongings/item_proof_06.png";				// しるし
		public const string ICON_PATH_PROOF07 = "/assets/belongings/item_proof_07.png";				// しるし
		public const string ICON_PATH_PROOF08 = "/assets/belongings/item_proof_08.png";				// しるし
		public const string ICON_PATH_PROOF09 = "/assets/belongings/item_proof_09.png";				// しるし
		public const string ICON_PATH_PROOF10 = "/assets/belongings/item_proof_10.png";				// しるし
		public const string ICON_PATH_PROOF11 = "/assets/belongings/item_proof_11.png";				// しるし
		public const string ICON_PATH_PROOF12 = "/assets/belongings/item_proof_12.png";				// しるし
		public const string ICON_PATH_PROOF13 = "/assets/belongings/item_proof_13.png";				// しるし
		public const string ICON_PATH_PROOF14 = "/assets/belongings/item_proof_14.png";				// しるし
		public const string ICON_PATH_PROOF15 = "/assets/belongings/item_proof_15.png";				// しるし
		public const string ICON_PATH_PROOF16 = "/assets/belongings/item_proof_16.png";				// しるし
		public const string ICON_PATH_PROOF17 = "/assets/belongings/item_proof_17.png";				// しるし
		public const string ICON_PATH_PROOF_PIECE = "/assets/belongings/item_proofpiece.png";			// しるしかけら

		/// <summary>
		/// Awake maps the four shirube paths one-to-one onto _shirube01 through _shirube04, in the
		/// same way as the proof paths.
		/// </summary>
		public const string ICON_PATH_SHIRUBE01 = "/assets/belongings/item_shirube_01.png";			// しるべ
		public const string ICON_PATH_SHIRUBE02 = "/assets/belongings/item_shirube_02.png";			// しるべ
		public const string ICON_PATH_SHIRUBE03 = "/assets/belongings/item_shirube_03.png";			// しるべ
		public const string ICON_PATH_SHIRUBE04 = "/assets/belongings/item_shirube_04.png";			// しるべ
		public const string ICON_PATH_FISH = "/assets/belongings/fish.png";			// 魚
		public const string ICON_PATH_VEGETABLE = "/assets/belongings/vegetable.png";			// 野菜
		public const string ICON_PATH_SUMMON_NORMAL = "/assets/belongings/summon_normal.png";			// 召喚カード
		public const string ICON_PATH_SUMMON_SILVER = "/assets/belongings/summon_silver.png";			// 召喚カード（白銀）
		public const string ICON_PATH_SUMMON_GOLD = "/assets/belongings/summon_gold.png";			// 召喚カード（黄金）
		public const string ICON_PATH_SUMMON_GOLD_CHIP = "/assets/belongings/summon_gold_chip.png";			// 召喚カードの金貨のかけら
		public const string ICON_PATH_SUMMON_PINK = "/assets/belongings/summon_pink.png";			// きらめく召喚カード
		public const string ICON_PATH_SUMMON_RAINBOW_PIECE = "/assets/belongings/summon_rainbowpiece.png";			// 召喚カード(虹)のかけら
		public const string ICON_PATH_MEMORY_CHIP = "/assets/belongings/memory_chip.png";			// メモリチップ
		public const string ICON_PATH_MIKOSHI01 = "/assets/belongings/mikoshi_01.png";				// 祈願チケット
		public const string ICON_PATH_MIKOSHI02 = "/assets/belongings/mikoshi_02.png";				// 祈願団子
		public const string ICON_PATH_ACQUIRE_SKILL = "/assets/belongings/item_acquire_skill.png";	// スキル取得アイテム
		public const string ICON_PATH_ACQUIRE_MAGIC = "/assets/belongings/item_acquire_magic.png";	// 魔法取得アイテム
		public const string ICON_PATH_REQUEST = "/assets/belongings/item_request.png";				// こらぼチケット

		/// <summary>
		/// The six weapon and magic soul paths have no named fields behind them. Awake maps them to
		/// _souls[0] through _souls[5] in the order sword, spear, axe, bow, magic, heal, so
		/// reordering the Inspector array changes which icon each path shows. The almighty path
		/// uses the separate _alMightySoul field instead.
		/// </summary>
		public const string ICON_PATH_SWORD_SOUL = "/assets/belongings/sword_soul_item.png";			// 戦技強化の魂
		public const string ICON_PATH_SPEAR_SOUL = "/assets/belongings/spear_soul_item.png";			// 戦技強化の魂
		public const string ICON_PATH_AXE_SOUL = "/assets/belongings/axe_soul_item.png";				// 戦技強化の魂
		public const string ICON_PATH_BOW_SOUL = "/assets/belongings/bow_soul_item.png";				// 戦技強化の魂
		public const string ICON_PATH_MAGIC_SOUL = "/assets/belongings/magic_soul_item.png";			// 魔法強化の魂
		public const string ICON_PATH_HEAL_SOUL = "/assets/belongings/heal_soul_item.png";				// 魔法強化の魂
		public const string ICON_PATH_ALMIGHTY_SOUL = "/assets/belongings/almighty_soul_item.png";		// 全知全能の魂
		public const string ICON_PATH_SWORDUP = "/assets/belongings/item_swordup.png";					// 技スキルアップスクロール
		public const string ICON_PATH_SPEARUP = "/assets/belongings/item_spearup.png";					// 技スキルアップスクロール
		public const string ICON_PATH_AXEUP = "/assets/belongings/item_axeup.png";						// 技スキルアップスクロール
		public const string ICON_PATH_ARROWUP = "/assets/belongings/item_arrowup.png";					// 技スキルアップスクロール
		public const string ICON_PATH_FANUP = "/assets/belongings/item_fanup.png";						// 魔法スキルアップスクロール
		public const string ICON_PATH_STATUSUP = "/assets/belongings/item_statusup.png";				// ステータススキルアップスクロール
		public const string ICON_PATH_COIN = "/assets/belongings/item_coin.png";						// マジ天使の資金（コイン）
		public const string ICON_PATH_SPIRITBOOK = "/assets/belongings/item_spiritbook.png";			// 精霊力封入の書
		/// <summary>
		/// ICON_PATH_SOUL is a different key from the six per-weapon soul paths, and Awake maps it
		/// to _item_soul, not to any _souls entry.
		/// </summary>
		public const string ICON_PATH_SOUL = "/assets/belongings/item_soul.png";						// 魂

		// Tex（背景系）

		// <summary>背景・コモン</summary>
		public Texture2D _bgCommon;
		// <summary>背景・アンコモン</summary>
		public Texture2D _bgUnCommon;
		// <summary>背景・レア</summary>
		public Texture2D _bgRare;
		// <summary>背景・スーパーレア</summary>
		public Texture2D _bgSuperRare;
		// <summary>背景・ウルトラレア</summary>
		public Texture2D _bgUltraRare;

		// Tex（アイコン系）

		/// <summary>アイコン・コモン</summary>
		public Texture2D _iconCommon;
		/// <summary>アイコン・アンコモン</summary>
		public Texture2D _iconUnCommon;
		/// <summary>アイコン・レア</summary>
		public Texture2D _iconRare;
		/// <summary>アイコン・スーパーレア</summary>
		public Texture2D _iconSuperRare;
		/// <summary>アイコン・ウルトラレア</summary>
		public Texture2D _iconUltraRare;

		/// <summary>リュックカバンの拡張アイテム画像</summary>
		public Texture2D _extendBag;
		/// <summary>リュックカバンの拡張アイテム画像</summary>
		public Texture2D _extendObject;
		/// <summary>リュックカバンの拡張アイテム画像</summary>
		public Texture2D _extendUnit;
		/// <summary>倉庫</summary>
		public Texture2D _extendWareHouse;
		/// <summary>調理終了アイテム画像</summary>
		public Texture2D _finishCooking;
		/// <summary>魚アイテム画像</summary>
		public Texture2D _fish;
		/// <summary>食材（肉）</summary>
		public Texture2D _food1;
		/// <summary>食材（その他）</summary>
		public Texture2D _food2;
		/// <summary>アイテム図鑑用本アイテム画像</summary>
		public Texture2D _book;
		/// <summary>出産アイテム画像</summary>
		public Texture2D _born;
		/// <summary>守護のお守りアイテム画像</summary>
		public Texture2D _charm;
		/// <summary>布アイテム画像</summary>
		public Texture2D _cloth;
		/// <summary>討伐褒章証アイテム画像</summary>
		public Texture2D _engage;
		/// <summary>放棄褒章証アイテム画像</summary>
		public Texture2D _disengage;
		/// <summary>expエンハンスオーブアイテム画像</summary>
		public Texture2D _enchant00;
		/// <summary>HPエンハンスオーブアイテム画像</summary>
		public Texture2D _enchant01;
		/// <summary>MPエンハンスオーブアイテム画像</summary>
		public Texture2D _enchant02;
		/// <summary>攻撃命中補正エンハンスオーブアイテム画像</summary>
		public Texture2D _enchant03;
		/// <summary>属性攻撃命中補正エンハンスオーブアイテム画像</summary>
		public Texture2D _enchant04;
		/// <summary>撤退補正エンハンスオーブアイテム画像</summary>
		public Texture2D _enchant05;
		/// <summary>エンハンス材料アイテム画像</summary>
		public Texture2D _enchantMaterial;
		/// <summary>聖布</summary>
		public Texture2D _holyBox;
		/// <summary>はちみつアイテム画像</summary>
		public Texture2D _honey;
		/// <summary>宝石アイテム画像</summary>
		public Texture2D _jewel;
		/// <summary>刻印石アイテム画像</summary>
		public Texture2D _judge;
		/// <summary>アイテム図鑑用鍵アイテム画像</summary>
		public Texture2D _key;
		/// <summary>希里ボックスアイテム取得チケット（確定ランク3以下）アイテム画像</summary>
		public Texture2D _kiriBox01;
		/// <summary>希里ボックスアイテム取得チケット（確定ランク4以下）アイテム画像</summary>
		public Texture2D _kiriBox02;
		/// <summary>希里ボックスアイテム取得チケット（確定ランク5以下）アイテム画像</summary>
		public Texture2D _kiriBox03;
		/// <summary>資格診断書（斬）アイテム画像 </summary>
		public Texture2D _lisenseCut;
		/// <summary>資格診断書（突）アイテム画像 </summary>
		public Texture2D _lisensePierce;
		/// <summary>資格診断書（砕）アイテム画像 </summary>
		public Texture2D _licenseCrush;
		/// <summary>資格診断書（射）アイテム画像 </summary>
		public Texture2D _lisenseShoot;
		/// <summary>資格診断書（魔）アイテム画像 </summary>
		public Texture2D _lisenseMagic;
		/// <summary>資格診断書（癒）アイテム画像 </summary>
		public Texture2D _lisenseHeal;
		/// <summary>シン箱アイテム取得チケット（確定ランク3以下）アイテム画像</summary>
		public Texture2D _luckyBag01;
		/// <summary>シン箱アイテム取得チケット（確定ランク4以下）アイテム画像</summary>
		public Texture2D _luckyBag02;
		/// <summary>シン箱アイテム取得チケット（確定ランク5以下）アイテム画像</summary>
		public Texture2D _luckyBag03;
		/// <summary>鉱石アイテム画像</summary>
		public Texture2D _ore;
		/// <summary>しるしアイテム画像</summary>
		public Texture2D _proof01;
		/// <summary>しるしアイテム画像</summary>
		public Texture2D _proof02;
		/// <summary>しるしアイテム画像</summary>
		public Texture2D _proof03;
		/// <summary>しるしアイテム画像</summary>
		public Texture2D _proof04;
		/// <summary>しるしアイテム画像</summary>
		public Texture2D _proof05;
		/// <summary>しるしアイテム画像</summary>
		public Texture2D _proof06;
		/// <summary>しるしアイテム画像</summary>
		public Texture2D _proof07;
		/// <summary>しるしアイテム画像</summary>
		public Texture2D _proof08;
		/// <summary>しるしアイテム画像</summary>
		public Texture2D _proof09;
		/// <summary>しるしアイテム画像</summary>
		public Texture2D _proof10;
		/// <summary>しるしアイテム画像</summary>
		public Texture2D _proof11;
		/// <summary>しるしアイテム画像</summary>
		public Texture2D _proof12;
		/// <summary>しるしアイテム画像</summary>
		public Texture2D _proof13;
		/// <summary>しるしアイテム画像</summary>
		public Texture2D _proof14;
		/// <summary>しるしアイテム画像</summary>
		public Texture2D _proof15;
		/// <summary>しるしアイテム画像</summary>
		public Texture2D _proof16;
		/// <summary>しるしアイテム画像</summary>
		public Texture2D _proof17;
		/// <summary>しるべアイテム画像</summary>
		public Texture2D _shirube01;
		/// <summary>しるべアイテム画像</summary>
		public Texture2D _shirube02;
		/// <summary>しるべアイテム画像</summary>
		public Texture2D _shirube03;
		/// <summary>しるべアイテム画像</summary>
		public Texture2D _shirube04;
		/// <summary>しるしかけらアイテム画像</summary>
		public Texture2D _proofPiece;
		/// <summary>不明なアイテム画像</summary>
		public Texture2D _question;
		/// <summary>しおりアイテム画像</summary>
		public Texture2D _return;
		/// <summary>種アイテム画像</summary>
		public Texture2D _seed;
		/// <summary>ゴミアイテム画像</summary>
		public Texture2D _trash;
		/// <summary>うちのPT笛アイテム画像</summary>
		public Texture2D _whistle;
		/// <summary>木アイテム画像</summary>
		public Texture2D _wood;
		/// <summary>解毒丸アイテム画像</summary>
		public Texture2D _medAntidotepPill;
		/// <summary>虚惘丸アイテム画像</summary>
		public Texture2D _medDeodorantpPill;
		/// <summary>清芯薬草アイテム画像</summary>
		public Texture2D _medHpHerb;
		/// <summary>体力回復用霧吹きアイテム画像</summary>
		public Texture2D _medHpMist;
		/// <summary>救心軟膏アイテム画像</summary>
		public Texture2D _medHpOintment;
		/// <summary>超回復丸アイテム画像</summary>
		public Texture2D _medHpPill01;
		/// <summary>強心丸アイテム画像</summary>
		public Texture2D _medHpPill02;
		/// <summary>精神水アイテム画像</summary>
		public Texture2D _medMpElixirl;
		/// <summary>芳香薬草アイテム画像</summary>
		public Texture2D _medMpHerb;
		/// <summary>気力回復用霧吹きアイテム画像</summary>
		public Texture2D _medMpMist;
		/// <summary>芳香粉末アイテム画像</summary>
		public Texture2D _medMpPowder;
		/// <summary>青玉アイテム画像</summary>
		public Texture2D _medPotionBlue;
		/// <summary>丹頂アイテム画像</summary>
		public Texture2D _medPotionRed;
		/// <summary>強壮薬草アイテム画像</summary>
		public Texture2D _medRaiseHerb;
		/// <summary>強郎丸アイテム画像</summary>
		public Texture2D _medRaisePPill;
		/// <summary>沈黙丸アイテム画像</summary>
		public Texture2D _medSilentPill;
		/// <summary>召喚カードアイテム画像</summary>
		public Texture2D _summonNormal;
		/// <summary>召喚カード（白銀）アイテム画像</summary>
		public Texture2D _summonSilver;
		/// <summary>召喚カード（黄金）アイテム画像</summary>
		public Texture2D _summonGold;
		/// <summary>召喚カードの金貨のかけらアイテム画像</summary>
		public Texture2D _summonGoldChip;
		/// <summary>きらめく召喚カードアイテム画像</summary>
		public Texture2D _summonPink;
		/// <summary>召喚カードの虹のアイテム画像</summary>
		public Texture2D _summonRainbow;
		/// <summary>召喚カードの虹のけからアイテム画像</summary>
		public Texture2D _summonRainbowPiece;
		/// <summary>野菜アイテム画像</summary>
		public Texture2D _vegetable;
		/// <summary>メモリチップ画像</summary>
		public Texture2D _memoryChip;
		/// <summary>祈願チケット画像</summary>
		public Texture2D _mikoshi01;
		/// <summary>祈願団子画像</summary>
		public Texture2D _mikoshi02;
		/// <summary>スキル習得アイテム（技）</summary>
		public Texture2D _acquireSkill;
		/// <summary>スキル習得アイテム（魔法）</summary>
		public Texture2D _acquireMagic;
		/// <summary>こらぼチケット</summary>
		public Texture2D _request;

		// ソウル系
		/// <summary>魂アイテム画像</summary>
		public Texture2D[] _souls = null;
		/// <summary>全知全能の魂</summary>
		public Texture2D _alMightySoul;

		// スキルアップスクロール系

		/// <summary>剣スキルアップスクロールアイテム画像</summary>
		public Texture2D _swordup;
		/// <summary>槍スキルアップスクロールアイテム画像</summary>
		public Texture2D _spearup;
		/// <summary>斧スキルアップスクロールアイテム画像</summary>
		public Texture2D _axeup;
		/// <summary>銃スキルアップスクロールアイテム画像</summary>
		public Texture2D _arrowup;
		/// <summary>魔法スキルアップスクロールアイテム画像</summary>
		public Texture2D _fanup;
		/// <summary>ステータススキルアップスクロールアイテム画像</summary>
		public Texture2D _statusup;

		// コインアイテム
		/// <summary>コインアイテム</summary>
		public Texture2D _coin;

		// 精霊力封入の書
		/// <summary>精霊力封入の書アイテム</summary>
		public Texture2D _spiritbook;

		/// <summary>魂アイテム</summary>
		public Texture2D _item_soul = null;

		/// <summary>
		/// Awake builds this dictionary and Dispose empties it. It is null before Awake and after
		/// Dispose, and GetIconTexture dereferences it without a check, so a call in either window
		/// throws NullReferenceException.
		/// </summary>
		private Dictionary<string, Texture2D> _texDictionary = null;
		/// <summary>
		/// Holds the rarity backgrounds in ascending rarity order, with index = rarity - 1. It has
		/// exactly five entries, and that length is the bound that both GetRarityBackTexture and
		/// GetRarityIconTexture check against.
		/// </summary>
		private Texture2D[] _rairtyBackArray = null;
		/// <summary>
		/// Holds the rarity badge textures in the same order as _rairtyBackArray, so rarity 4 picks
		/// _bgSuperRare there and _iconSuperRare here. Both arrays keep the references the fields
		/// held when Awake ran, so assigning a field later does not change them.
		/// </summary>
		private Texture2D[] _rairtyIconArray = null;

		/// <summary>
		/// Unity calls Awake once when the instance is loaded, before Start on any component, so
		/// lookups made from Start onward see built tables. Each entry copies the field's current
		/// reference, so GetIconTexture never sees a texture assigned after Awake. Indexing _souls
		/// needs the Inspector array to hold at least six entries. A shorter array throws
		/// IndexOutOfRangeException and a null one throws NullReferenceException, either of which
		/// stops Awake before the rarity arrays are built. The indexer overwrites a repeated key
		/// instead of throwing, so two constants with the same text would keep only the later
		/// texture.
		/// </summary>
		public void Awake() {
			// ディクショナリ初期化
			this._texDictionary = new Dictionary<string, Texture2D>();

			// リュックカバンの拡張アイテム画像
			this._texDictionary[ICON_PATH_EXTEND_BAG] = this._extendBag;
			// 仲間の拡張アイテム画像
			this._texDictionary[ICON_PATH_EXTEND_UNIT] = this._extendUnit;
			// オブジェクトの拡張アイテム画像
			this._texDictionary[ICON_PATH_EXTEND_OBJECT] = this._extendObject;
			// 倉庫
			this._texDictionary[ICON_PATH_EXTEND_WAREHOUSE] = this._extendWareHouse;
			// 刻印石アイテム画像
			this._texDictionary[ICON_PATH_JUDGE] = this._judge;
			// 守護のお守りアイテム画像
			this._texDictionary[ICON_PATH_CHARM] = this._charm;
			// アイテム図鑑用本アイテム画像
			this._texDictionary[ICON_PATH_BOOK] = this._book;
			// 調理終了アイテム画像
			this._texDictionary[ICON_PATH_FINISH_COOKING] = this._finishCooking;
			// うちのPT笛アイテム画像
			this._texDictionary[ICON_PATH_WHISTLE] = this._whistle;
			// expエンハンスオーブアイテム画像
			this._texDictionary[ICON_PATH_ENCHANT00] = this._enchant00;
			// HPエンハンスオーブアイテム画像
			this._texDictionary[ICON_PATH_ENCHANT01] = this._enchant01;
			// MPエンハンスオーブアイテム画像
			this._texDictionary[ICON_PATH_ENCHANT02] = this._enchant02;
			// 攻撃命中補正エンハンスオーブアイテム画像
			this._texDictionary[ICON_PATH_ENCHANT03] = this._enchant03;
			// 属性攻撃命中補正エンハンスオーブアイテム画像
			this._texDictionary[ICON_PATH_ENCHANT04] = this._enchant04;
			// 撤退補正エンハンスオーブアイテム画像
			this._texDictionary[ICON_PATH_ENCHANT05] = this._enchant05;
			// エンハンス材料アイテム画像
			this._texDictionary[ICON_PATH_ENCHANT_MATERIAL] = this._enchantMaterial;
			// シン箱アイテム取得チケット（確定ランク3以下）アイテム画像
			this._texDictionary[ICON_PATH_LUCKY_BAG01] = this._luckyBag01;
			// シン箱アイテム取得チケット（確定ランク4以下）アイテム画像
			this._texDictionary[ICON_PATH_LUCKY_BAG02] = this._luckyBag02;
			// シン箱アイテム取得チケット（確定ランク5以下）アイテム画像
			this._texDictionary[ICON_PATH_LUCKY_BAG03] = this._luckyBag03;
			// 希里ボックスアイテム取得チケット（確定ランク3以下）アイテム画像
			this._texDictionary[ICON_PATH_KIRI_BOX01] = this._kiriBox01;
			// 希里ボックスアイテム取得チケット（確定ランク4以下）アイテム画像
			this._texDictionary[ICON_PATH_KIRI_BOX02] = this._kiriBox02;
			// 希里ボックスアイテム取得チケット（確定ランク5以下）アイテム画像
			this._texDictionary[ICON_PATH_KIRI_BOX03] = this._kiriBox03;

			// 資格診断書（斬）アイテム画像
			this._texDictionary[ICON_PATH_LICENSE_CUT] = this._lisenseCut;
			// 資格診断書（突）アイテム画像
			this._texDictionary[ICON_PATH_LICENSE_PIERCE] = this._lisensePierce;
			// 資格診断書（砕）アイテム画像
			this._texDictionary[ICON_PATH_LICENSE_CRUSH] = this._licenseCrush;
			// 資格診断書（射）アイテム画像
			this._texDictionary[ICON_PATH_LICENSE_SHOOT] = this._lisenseShoot;
			// 資格診断書（魔）アイテム画像
			this._texDictionary[ICON_PATH_LICENSE_MAGIC] = this._lisenseMagic;
			// 資格診断書（癒）アイテム画像
			this._texDictionary[ICON_PATH_LICENSE_HEAL] = this._lisenseHeal;

			// 強壮薬草アイテム画像
			this._texDictionary[ICON_PATH_MED_RAISE_HERB] = this._medRaiseHerb;
			// 強郎丸アイテム画像
			this._texDictionary[ICON_PATH_MED_RAISEP_PILL] = this._medRaisePPill;
			// 解毒丸アイテム画像
			this._texDictionary[ICON_PATH_MED_ANTIDOTEP_PILL] = this._medAntidotepPill;
			// 虚惘丸アイテム画像
			this._texDictionary[ICON_PATH_MED_DEODORANTP_PILL] = this._medDeodorantpPill;
			// 沈黙丸アイテム画像
			this._texDictionary[ICON_PATH_MED_SILENT_PILL] = this._medSilentPill;
			// 超回復丸アイテム画像
			this._texDictionary[ICON_PATH_MED_HP_PILL01] = this._medHpPill01;
			// 強心丸アイテム画像
			this._texDictionary[ICON_PATH_MED_HP_PILL02] = this._medHpPill02;
			// 清芯薬草アイテム画像
			this._texDictionary[ICON_PATH_MED_HP_HERB] = this._medHpHerb;
			// 芳香粉末アイテム画像
			this._texDictionary[ICON_PATH_MED_MP_POWDER] = this._medMpPowder;
			// 精神水アイテム画像
			this._texDictionary[ICON_PATH_MED_MP_ELIXIRL] = this._medMpElixirl;
			// 芳香薬草アイテム画像
			this._texDictionary[ICON_PATH_MED_MP_HERB] = this._medMpHerb;
			// 丹頂アイテム画像
			this._texDictionary[ICON_PATH_MED_POTION_RED] = this._medPotionRed;
			// 青玉アイテム画像
			this._texDictionary[ICON_PATH_MED_POTION_BLUE] = this._medPotionBlue;
			// 体力回復用霧吹きアイテム画像
			this._texDictionary[ICON_PATH_MED_HP_MIST] = this._medHpMist;
			// 気力回復用霧吹きアイテム画像
			this._texDictionary[ICON_PATH_MED_MP_MIST] = this._medMpMist;

			// しおりアイテム画像
			this._texDictionary[ICON_PATH_RETURN] = this._return;
			// 出産アイテム画像
			this._texDictionary[ICON_PATH_BORN] = this._born;
			// 種
			this._texDictionary[ICON_PATH_SEED] = this._seed;
			// 不明なアイテム画像
			this._texDictionary[ICON_PATH_QUESTION] = this._question;
			// はちみつアイテム画像
			this._texDictionary[ICON_PATH_HONEY] = this._honey;
			// ゴミアイテム画像
			this._texDictionary[ICON_PATH_TRASH] = this._trash;
			// 宝石アイテム画像
			this._texDictionary[ICON_PATH_JEWEL] = this._jewel;
			// 鉱石アイテム画像
			this._texDictionary[ICON_PATH_ORE] = this._ore;
			// 木アイテム画像
			this._texDictionary[ICON_PATH_WOOD] = this._wood;
			// 布アイテム画像
			this._texDictionary[ICON_PATH_CLOTH] = this._cloth;
			// アイテム図鑑用鍵アイテム画像
			this._texDictionary[ICON_PATH_KEY] = this._key;
			// 聖布
			this._texDictionary[ICON_PATH_HOLY_BOX] = this._holyBox;
			// しるしアイテム画像
			this._texDictionary[ICON_PATH_PROOF01] = this._proof01;
			// しるしアイテム画像
			this._texDictionary[ICON_PATH_PROOF02] = this._proof02;
			// しるしアイテム画像
			this._texDictionary[ICON_PATH_PROOF03] = this._proof03;
			// しるしアイテム画像
			this._texDictionary[ICON_PATH_PROOF04] = this._proof04;
			// しるしアイテム画像
			this._texDictionary[ICON_PATH_PROOF05] = this._proof05;
			// しるしアイテム画像
			this._texDictionary[ICON_PATH_PROOF06] = this._proof06;
			// しるしアイテム画像
			this._texDictionary[ICON_PATH_PROOF07] = this._proof07;
			// しるしアイテム画像
			this._texDictionary[ICON_PATH_PROOF08] = this._proof08;
			// しるしアイテム画像
			this._texDictionary[ICON_PATH_PROOF09] = this._proof09;
			// しるしアイテム画像
			this._texDictionary[ICON_PATH_PROOF10] = this._proof10;
			// しるしアイテム画像
			this._texDictionary[ICON_PATH_PROOF11] = this._proof11;
			// しるしアイテム画像
			this._texDictionary[ICON_PATH_PROOF12] = this._proof12;
			// しるしアイテム画像
			this._texDictionary[ICON_PATH_PROOF13] = this._proof13;
			// しるしアイテム画像
			this._texDictionary[ICON_PATH_PROOF14] = this._proof14;
			// しるしアイテム画像
			this._texDictionary[ICON_PATH_PROOF15] = this._proof15;
			// しるしアイテム画像
			this._texDictionary[ICON_PATH_PROOF16] = this._proof16;
			// しるしアイテム画像
			this._texDictionary[ICON_PATH_PROOF17] = this._proof17;
			// しるべアイテム画像
			this._texDictionary[ICON_PATH_SHIRUBE01] = this._shirube01;
			// しるべアイテム画像
			this._texDictionary[ICON_PATH_SHIRUBE02] = this._shirube02;
			// しるべアイテム画像
			this._texDictionary[ICON_PATH_SHIRUBE03] = this._shirube03;
			// しるべアイテム画像
			this._texDictionary[ICON_PATH_SHIRUBE04] = this._shirube04;
			// しるしかけらアイテム画像
			this._texDictionary[ICON_PATH_PROOF_PIECE] = this._proofPiece;
			// 魚アイテム画像
			this._texDictionary[ICON_PATH_FISH] = this._fish;
			// 野菜アイテム画像
			this._texDictionary[ICON_PATH_VEGETABLE] = this._vegetable;
			// 召喚カードアイテム画像（通常）
			this._texDictionary[ICON_PATH_SUMMON_NORMAL] = this._summonNormal;
			// 召喚カード（白銀）アイテム画像
			this._texDictionary[ICON_PATH_SUMMON_SILVER] = this._summonSilver;
			// 召喚カード（黄金）アイテム画像
			this._texDictionary[ICON_PATH_SUMMON_GOLD] = this._summonGold;
			// 召喚カードの金貨のかけらアイテム画像
			this._texDictionary[ICON_PATH_SUMMON_GOLD_CHIP] = this._summonGoldChip;
			// きらめく召喚カードアイテム画像
			this._texDictionary[ICON_PATH_SUMMON_PINK] = this._summonPink;
			// 召喚カードの虹のけからアイテム画像
			this._texDictionary[ICON_PATH_SUMMON_RAINBOW_PIECE] = this._summonRainbowPiece;
			// スキル取得アイテム（技）
			this._texDictionary[ICON_PATH_ACQUIRE_SKILL] = this._acquireSkill;
			// スキル習得アイテム（魔法）
			this._texDictionary[ICON_PATH_ACQUIRE_MAGIC] = this._acquireMagic;
			// こらぼチケット
			this._texDictionary[ICON_PATH_REQUEST] = this._request;
			// メモリチップ画像
			this._texDictionary[ICON_PATH_MEMORY_CHIP] = this._memoryChip;
			// 祈願チケット画像
			this._texDictionary[ICON_PATH_MIKOSHI01] = this._mikoshi01;
			// 祈願団子画像
			this._texDictionary[ICON_PATH_MIKOSHI02] = this._mikoshi02;

			// 剣
			this._texDictionary[ICON_PATH_SWORD_SOUL] = this._souls[0];
			// 槍
			this._texDictionary[ICON_PATH_SPEAR_SOUL] = this._souls[1];
			// 斧
			this._texDictionary[ICON_PATH_AXE_SOUL] = this._souls[2];
			// 弓
			this._texDictionary[ICON_PATH_BOW_SOUL] = this._souls[3];
			// 攻撃魔法
			this._texDictionary[ICON_PATH_MAGIC_SOUL] = this._souls[4];
			// 治癒魔法
			this._texDictionary[ICON_PATH_HEAL_SOUL] = this._souls[5];
			// 全知全能の魂
			this._texDictionary[ICON_PATH_ALMIGHTY_SOUL] = this._alMightySoul;

			// 剣スキルアップスクロールアイテム画像
			this._texDictionary[ICON_PATH_SWORDUP] = this._swordup;
			// 槍スキルアップスクロールアイテム画像
			this._texDictionary[ICON_PATH_SPEARUP] = this._spearup;
			// 斧スキルアップスクロールアイテム画像
			this._texDictionary[ICON_PATH_AXEUP] = this._axeup;
			// 銃スキルアップスクロールアイテム画像
			this._texDictionary[ICON_PATH_ARROWUP] = this._arrowup;
			// 魔法スキルアップスクロールアイテム画像
			this._texDictionary[ICON_PATH_FANUP] = this._fanup;
			// ステータススキルアップスクロールアイテム画像
			this._texDictionary[ICON_PATH_STATUSUP] = this._statusup;

			// マジ天使の資金（コイン）
			this._texDictionary[ICON_PATH_COIN] = this._coin;

			// 精霊力封入の書
			this._texDictionary[ICON_PATH_SPIRITBOOK] = this._spiritbook;

			// 魂
			this._texDictionary[ICON_PATH_SOUL] = this._item_soul;


			// レア度背景配列
			this._rairtyBackArray = new Texture2D[]{	_bgCommon, _bgUnCommon, _bgRare, _bgSuperRare, _bgUltraRare };
            // レア度アイコン配列
            this._rairtyIconArray = new Texture2D[] { _iconCommon, _iconUnCommon, _iconRare, _iconSuperRare, _iconUltraRare };
		}

		/// <summary>
		/// IconPathからアイテム画像を取得
		/// </summary>
		/// <returns>アイテム画像</returns>
		/// <param name="itemVO">Item vo.</param>
		public Texture2D GetIconTexture(ItemVO itemVO) {
			// Only icon_path is read from the item. A null itemVO throws NullReferenceException
			// here, and a null icon_path reaches TryGetValue, which throws ArgumentNullException
			// for a null key.
			return GetIconTexture (itemVO.icon_path);
		}

		/// <summary>
		/// アイコン名からアイテム画像を取得
		/// </summary>
		/// <returns>アイテム画像</returns>
		/// <param name="iconName">アイコン名</param>
		public Texture2D GetIconTexture(string iconName) {

			// Stays null on a miss, because TryGetValue writes the default value to its out
			// argument when the key is absent.
			Texture2D tmp = null;
			
			// The bool result is not used. A missing key and a present key with an unassigned
			// texture both leave tmp null, and the check below treats them the same way. For
			// example, "/assets/belongings/item_ore.png" returns _ore, while
			// "/assets/belongings/Item_Ore.png" misses.
			this._texDictionary.TryGetValue(iconName, out tmp);
			
			// Unity overloads == so that a destroyed texture also compares equal to null, which
			// sends destroyed textures to the fallback as well.
			if (tmp == null) {
				// If _question is itself unassigned, the caller receives null.
				tmp = _question;
			}

			return tmp;
		}

		/// <summary>
		/// 魂アイコン画像を取得
		/// </summary>
		/// <returns>アイテム画像</returns>
		/// <param name="kind">種別</param>
		public Texture2D GetSoulIconTexture(int kind) {
            
			// 種別より取得
			int idx = kind - 1;
			// kind is 1-based: kind 1 gives index 0, the sword soul that Awake also stores under
			// ICON_PATH_SWORD_SOUL. kind 0, negative values and values past the array all become
			// index 0; with six entries, kind 7 gives index 6, which fails the bound.
			if ((idx >= _souls.Length) || idx < 0)
			{
				// As a result, any unknown kind shows the first soul texture instead of throwing.
				idx = 0;
			}

			// Reads _souls directly instead of the dictionary, so it does not depend on Awake or
			// Dispose. An empty slot returns null with no unknown-item fallback, and an empty
			// array still throws because index 0 does not exist.
			return this._souls[idx];
		}
		/// <summary>
		/// Returns the same texture that Awake stores under ICON_PATH_ALMIGHTY_SOUL, read straight
		/// from the field with no fallback, so the result is null when the Inspector slot is empty.
		/// </summary>
		public Texture2D GetAlmightySoulIconTexture() 
		{
			return this._alMightySoul;
		}

		/// <summary>
		/// 背景画像取得
		/// </summary>
		/// <param name="rarity">レア度</param>
		/// <returns>背景画像</returns>
		public Texture2D GetRarityBackTexture(int rarity) {
			// Every branch below assigns ret, so the null start value never reaches the caller.
			Texture2D ret = null;
			// Rarity is 1-based: rarity 3 gives index 2 and _bgRare, and rarity 5 gives index 4
			// and _bgUltraRare.
			int index = rarity-1;
			// Rarity 0, negative values and anything from 6 up fall outside 0..4 and get the
			// common background. Before Awake the array is null, and reading Length throws
			// NullReferenceException.
			if(index < 0 || index >= _rairtyBackArray.Length){
				// The fallback reads the field directly, so it matches _rairtyBackArray[0] only
				// while that field is unchanged since Awake.
				ret = _bgCommon;
			} else {
				ret = _rairtyBackArray[index];
			}
			return ret;
		}
		
		/// <summary>
		/// レア度アイコン画像取得
		/// </summary>
		/// <param name="rarity">レア度</param>
		/// <returns>画像</returns>
		public Texture2D GetRarityIconTexture(int rarity) {
			Texture2D ret = null;
			// Uses the same 1-based mapping as the background lookup: rarity 2 gives index 1 and
			// _iconUnCommon.
			int index = rarity-1;
			// The bound is the five-entry background array built together with the icon array in
			// Awake, so rarity 9 or 0 gets the common badge.
			if(index < 0 || index >= _rairtyBackArray.Length){
				ret = _iconCommon;
			} else {
				ret = _rairtyIconArray[index];
			}
			return ret;
		}

		/// <summary>
		/// 破棄
		/// </summary>
		public void Dispose() {
			// Dispose is not a Unity message, so it runs only when a caller invokes it. It drops
			// the dictionary but leaves the rarity arrays and texture fields in place, so rarity
			// and soul lookups keep working afterwards while GetIconTexture throws
			// NullReferenceException. A second call also throws, because Clear runs on the
			// already-null field.
			this._texDictionary.Clear();
			this._texDictionary = null;

		}
	}
}
