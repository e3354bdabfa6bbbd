/*
 * Shows the outcome of a raid. A caller passes an expedition result and the participating units to
 * Initialize, which keeps the per-unit take, give and heal totals, splits the units into the local
 * player's party and the other parties, sorts each total into a ranking of unit ids, and then
 * fills three top-unit panels and a scrolling list of party items. Textures are read from the base
 * class's assetBundleNameToAssetMap by face and ability icon path, the same paths
 * BuildLoadAssetBundleNameList queues. The top panels and the party rows both open detail windows
 * through OpenUnitDetailWindow, which loads unit data before showing anything. A carousel switches
 * between the top panels and the full list, and the next button moves on to the drop scene.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Linq;
using Jalriren.Core;
using Jalriren.UI;
using Jalriren.VO;
using Jalriren.Sound;
using Jalriren.Util;
using Scenes.ExpeditionMenu.Result;

namespace Jalriren.SceneController
{
    public class RaidResultSceneController : SceneControllerBase
    {
        /// <summary>
        /// Defaults to -1 when Initialize is called without it; it is only read when passing it on
        /// to the drop scene.
        /// </summary>
        protected int _matchingId;

        [SerializeField] Text _regionNameText;
        [SerializeField] Text _mapNameText;

        /// <summary>
        /// Index 0 is the top-units view; both the toggle handler and the button label branch on
        /// whether the current index is 0.
        /// </summary>
        [SerializeField] CarouselRect _carouselRect;
        [SerializeField] GameObject _toggleButton;

        /// <summary>
        /// Each top panel has a dummy counterpart that SetTopUnitsInfo shows instead when the
        /// matching ranking is null.
        /// </summary>
        [SerializeField] GameObject _topAttackUnitGO;
        [SerializeField] GameObject _topDefenceUnitGO;
        [SerializeField] GameObject _topHealUnitGO;
        [SerializeField] GameObject _topAttackDummyGO;
        [SerializeField] GameObject _topDefenceDummyGO;
        [SerializeField] GameObject _topHealDummyGO;

        [SerializeField] GameObject _allUnitListGO;
        [SerializeField] GameObject _partyItemPrefab;

        [SerializeField] GameObject _nextButtonGO;

        [SerializeField] GameObject _raidResultUnitDetailWindowPrefab;

        [SerializeField] Scenes.ExpeditionMenu.Battle.SkillIconAsset _skillIconAsset;

        protected ExpeditionResultVO _expeditionResultVO;

        /// <summary>
        /// Replaced by the caller's list in Initialize. _myParty stays empty if no unit belongs to
        /// the local player.
        /// </summary>
        List<UnitVO> _unitVOs = new List<UnitVO>();
        List<UnitVO> _myParty = new List<UnitVO>();
        List<List<UnitVO>> _otherParties = new List<List<UnitVO>>();

        /// <summary>
        /// Map a unit id to that unit's total from the result. Any of them may be null, which
        /// leaves the matching ranking null.
        /// </summary>
        Dictionary<int, int> _take;
        Dictionary<int, int> _give;
        Dictionary<int, int> _heal;

        /// <summary>
        /// Unit ids ordered by their value in the matching dictionary, highest first, so element 0
        /// is the top unit.
        /// </summary>
        List<int> _take_ranking;
        List<int> _give_ranking;
        List<int> _heal_ranking;

        public override string sceneName { get { return "RaidResult"; } }
        public override string bgmName { get { return bgmContinued; } }
        public override DisplayType displayType { get { return DisplayType.Fullscreen; } }

        protected override void Awake()
        {
            base.Awake();

            // The names are written when the scene is entered, so Initialize must have set
            // _expeditionResultVO before then.
            onBeforeEnter += () =>
            {

                _regionNameText.text = _expeditionResultVO.region_name;
                _mapNameText.text = _expeditionResultVO.map_name;

            };
        }
        /// <summary>
        /// エクスペディション結果画面初期化
        /// </summary>
        public void Initialize(ExpeditionResultVO expeditionResultVO, List<UnitVO> unitVOs, int matchingId = -1)
        {
            _expeditionResultVO = expeditionResultVO;

            _take = expeditionResultVO.take;
            _give = expeditionResultVO.give;
            _heal = expeditionResultVO.heal;

            _matchingId = matchingId;

            _unitVOs = unitVOs;

            // Resets the carousel so the top-units view is shown first.
            _carouselRect.SetForceIndexPosition(0);

            // Order matters: rankings need the dictionaries set above, the top panels need the
            // rankings, and the full list needs both the party grouping and the rankings.
            SetPartyList();
            SetRanking();
            SetTopUnitsInfo();
            SetAllUnitsInfo();
        }
        /// <summary>
        /// パーティごとにユニットを整理する
        /// </summary>
        public void SetPartyList()
        {
            // The group whose key is the local player's id becomes _myParty; every other group is
            // appended to _otherParties in the order GroupBy yields them, which is first
            // appearance in _unitVOs. For units of players 5, 7, 5 with local player 7, _myParty
            // holds one unit and _otherParties one list of two.
            var _units = _unitVOs.GroupBy(a => a.player_id);
            foreach (var _unit in _units)
            {
                if(_unit.Key == App.core.playerVO.id)
                {
                    _myParty = _unit.ToList();
                }else
                {
                    _otherParties.Add(_unit.ToList());
                }
            }
        }
        /// <summary>
        /// （与ダメ・被ダメ・回復など）ランキングの上位を抽出
        /// </summary>
        void SetRanking()
        {
            // A null dictionary gives a null ranking through the null-conditional operator. Take
            // totals {10:300, 11:500} give the ranking [11, 10]; equal values keep the
            // dictionary's enumeration order because OrderByDescending is stable.
            _take_ranking = _take?.OrderByDescending((a) => a.Value).Select((a) => a.Key).ToList();
            _give_ranking = _give?.OrderByDescending((a) => a.Value).Select((a) => a.Key).ToList();
            _heal_ranking = _heal?.OrderByDescending((a) => a.Value).Select((a) => a.Key).ToList();
        }
        /// <summary>
        /// （与ダメ・被ダメ・回復など）ランキングの上位者情報を画面に設定
        /// </summary>
        void SetTopUnitsInfo()
        {
            // Each leading id must match a unit in _unitVOs, since First throws when nothing
            // matches.
            UnitVO attack_top_unit = _take_ranking == null ? null : _unitVOs.First((a) => a.id == _take_ranking[0]);
            UnitVO defence_top_unit = _give_ranking == null ? null : _unitVOs.First((a) => a.id == _give_ranking[0]);
            UnitVO heal_top_unit = _heal_ranking == null ? null : _unitVOs.First((a) => a.id == _heal_ranking[0]);

            // The attack panel shows the take ranking's leader with its take total; the defence
            // panel below uses give and the heal panel uses heal.
            if (attack_top_unit != null)
            {
                _topAttackDummyGO.SetActive(false);
                _topAttackUnitGO.FindDeep("UnitBg").GetComponent<UnitInfoGameObject>().SetData(attack_top_unit, (Texture2D)assetBundleNameToAssetMap[attack_top_unit.face_icon_image_path]);
                _topAttackUnitGO.FindDeep("ResultTextGroup").FindDeep("Value").GetComponent<Text>().text = _take[_take_ranking[0]].ToString();
                _topAttackUnitGO.FindDeep("PlayerName").GetComponent<Text>().text = attack_top_unit.player_name;
                // A listener is added on every run; Dispose removes them all.
                _topAttackUnitGO.FindDeep("DetailButton").GetComponent<Button>().onClick.AddListener(
                    () => OpenUnitDetailWindow(attack_top_unit)
                );
            }
            else
            {
                _topAttackDummyGO.SetActive(true);
            }
            if (defence_top_unit != null)
            {
                _topDefenceDummyGO.SetActive(false);
                _topDefenceUnitGO.FindDeep("UnitBg").GetComponent<UnitInfoGameObject>().SetData(defence_top_unit, (Texture2D)assetBundleNameToAssetMap[defence_top_unit.face_icon_image_path]);
                _topDefenceUnitGO.FindDeep("ResultTextGroup").FindDeep("Value").GetComponent<Text>().text = _give[_give_ranking[0]].ToString();
                _topDefenceUnitGO.FindDeep("PlayerName").GetComponent<Text>().text = defence_top_unit.player_name;
                _topDefenceUnitGO.FindDeep("DetailButton").GetComponent<Button>().onClick.AddListener(
                    () => OpenUnitDetailWindow(defence_top_unit)
                );
            }
            else
            {
                _topDefenceDummyGO.SetActive(true);
            }
            if (heal_top_unit != null)
            {
                _topHealDummyGO.SetActive(false);
                _topHealUnitGO.FindDeep("UnitBg").GetComponent<UnitInfoGameObject>().SetData(heal_top_unit, (Texture2D)assetBundleNameToAssetMap[heal_top_unit.face_icon_image_path]);
                _topHealUnitGO.FindDeep("ResultTextGroup").FindDeep("Value").GetComponent<Text>().text = _heal[_heal_ranking[0]].ToString();
                _topHealUnitGO.FindDeep("PlayerName").GetComponent<Text>().text = heal_top_unit.player_name;
                _topHealUnitGO.FindDeep("DetailButton").GetComponent<Button>().onClick.AddListener(
                    () => OpenUnitDetailWindow(heal_top_unit)
                );
            }
            else
            {
                _topHealDummyGO.SetActive(true);
            }
        }
        /// <summary>
        /// 全ユニットの情報を画面に設定
        /// </summary>
        void SetAllUnitsInfo()
        {
            // Runs once per other party plus once more; index 0 is the local party and later
            // indexes map to _otherParties[i - 1].
            for(int i = 0; i < _otherParties.Count + 1; i++)
            {
                Transform newPartyItem = Instantiate<GameObject>(_partyItemPrefab).transform;
                // Scale is reset after parenting because SetParent keeps the world transform by
                // default, which can leave the item resized under the scroll content.
                newPartyItem.SetParent(_allUnitListGO.GetComponent<ScrollRect>().content);
                newPartyItem.localScale = Vector3.one;
                // プレイヤーパーティか判定
                List<UnitVO> party;
                Color _plryaerColor;
                if (i == 0)
                {
                    party = _myParty;
                    // Local and other parties get different background colours, applied to the
                    // item's Image after its data is set.
                    _plryaerColor = Jalriren.Util.Utils.ConvertHexToColor(0xEBA4FDFF);
                }
                else
                {
                    party = _otherParties[i - 1];
                    _plryaerColor = Jalriren.Util.Utils.ConvertHexToColor(0xCE8D62FF);
                }
                // マップにユニット画像ファイル名を突っ込む
                var unitViewStructTexture2dTable = new Dictionary<string, Texture2D>();
                // A face-icon lookup for just this party, keyed by image path, so units sharing an
                // icon share one entry.
                foreach (var unit in party)
                {
                    unitViewStructTexture2dTable[unit.face_icon_image_path] =
                        (Texture2D)assetBundleNameToAssetMap[unit.face_icon_image_path];
                }
                // Passed in take, give, heal order; entries are null where the result had no such
                // dictionary.
                List<List<int>> rankings = new List<List<int>>();
                rankings.Add(_take_ranking);
                rankings.Add(_give_ranking);
                rankings.Add(_heal_ranking);
                // Handing over OpenUnitDetailWindow lets list rows open the same detail window as
                // the top panels.
                newPartyItem.GetComponent<RaidResultPartyItem>().SetPartyUnitDate(party, unitViewStructTexture2dTable, _expeditionResultVO, rankings,OpenUnitDetailWindow);
                newPartyItem.GetComponent<Image>().color = _plryaerColor;
            }
        }
        protected override void OnQuitCompleteLocal()
        {
            // Leaving the scene runs Dispose, which clears the top panels' button listeners.
            Dispose();
        }
        /// <summary>
        /// 切り替えボタンを押されたら表示切り替え処理を呼ぶ
        /// </summary>
        public void OnClickToggleButton()
        {
            // With a first and a last item this acts as a plain two-way toggle.
            if (_carouselRect.currentItemIndex == 0)
            {
                _carouselRect.MoveToLast();
            }
            else
            {
                _carouselRect.MoveToFirst();
            }
        }
        /// <summary>
        /// 最高功績の切り替えボタンの表示を変更
        /// </summary>
        public void ChangeButtonText()
        {
            // The label depends on currentItemIndex at call time, so it has to be refreshed after
            // each carousel move.
            Text _buttonText = _toggleButton.FindDeep("Text").GetComponent<Text>();
            if (_carouselRect.currentItemIndex == 0)
            {
                _buttonText.text = "功績一覧";
            }
            else
            {
                _buttonText.text = "最大功績";
            }
        }
        /// <summary> 詳細画面を立ち上げ </summary>
        public void OpenUnitDetailWindow(UnitVO unitVO)
        {
            // Plays the click sound first, then gathers the ability icons and the face icon from
            // the asset map, keyed by path, for the window.
            GetComponent<SEContainer>().PlaySE();
            var textures = new Dictionary<string, Texture2D>();

            foreach (var activeAbilityVO in unitVO.active_abilities)
                textures[activeAbilityVO.icon_image_path] =
                    (Texture2D)assetBundleNameToAssetMap[activeAbilityVO.icon_image_path];

            textures[unitVO.face_icon_image_path] =
                (Texture2D)assetBundleNameToAssetMap[unitVO.face_icon_image_path];

            // 自ユニットの場合
            if (unitVO.isOwn)
            {
                // 詳細情報取得で通信する
                App.proxy.unitProxy.LoadUnitSelf(unitVO.id, () =>
                {
                    // Built only after LoadUnitSelf calls back, and shows the same UnitVO that was
                    // passed in.
                    var controller = Instantiate(_raidResultUnitDetailWindowPrefab).GetComponent<RaidResultUnitDetailWindow>();
                    controller.Initialize(unitVO, textures, _skillIconAsset);
                    WindowManager.OpenWithModal(controller, true);
                });
            }
            // 他ユニットの場合
            else
            {
                // For another player's unit the VO returned by the load is shown, while the
                // textures still come from the passed unit's icon paths.
                App.proxy.unitProxy.LoadOthersSelf(unitVO.id, (vo) =>
                {
                    var controller = Instantiate(_raidResultUnitDetailWindowPrefab).GetComponent<RaidResultUnitDetailWindow>();
                    controller.Initialize(vo, textures, _skillIconAsset);
                    WindowManager.OpenWithModal(controller, true);
                });
            }
        }
        /// <summary>
        /// 遷移先の結果ドロップシーンに渡す情報が多岐にわたるため直接処理を書いた
        /// </summary>
        public void OnClickNextButton()
        {
            // 参加している(誰かの出発を待っている状態確定)
            var isJoin = App.core.currentBattleVO.owner_id != App.core.playerVO.id;

            // isJoin is true when the current battle's owner is not the local player; it is worked
            // out before the load and passed with the result and matching id once the drop scene
            // is ready.
            SceneLoader.Instance.LoadSceneAsync("ExpeditionResultDrop", (scene) =>
            {
                var c = scene as ExpeditionResultDropSceneController;
                c.Initialize(_expeditionResultVO, _matchingId,isJoin);
            });
        }
            /// <summary>
            /// 自動生成された破棄処理
            /// </summary>
            public override void Dispose()
        {
            // Base disposal runs first, then every listener added in SetTopUnitsInfo is removed
            // from the three detail buttons.
            base.Dispose();

            _topAttackUnitGO.FindDeep("DetailButton").GetComponent<Button>().onClick.RemoveAllListeners();
            _topDefenceUnitGO.FindDeep("DetailButton").GetComponent<Button>().onClick.RemoveAllListeners();
            _topHealUnitGO.FindDeep("DetailButton").GetComponent<Button>().onClick.RemoveAllListeners();
        }

        /// <summary>
        /// アイコン読み込みのためのリスト作成
        /// </summary>
        public void BuildLoadAssetBundleNameList(List<UnitVO> unitVOs)
        {
            foreach (var unitVO in unitVOs)
            {
                // Both face icons and ability icons are queued because the top panels, the party
                // list and the detail window read both kinds from assetBundleNameToAssetMap.
                loadAssetBundleNameList.Add(unitVO.face_icon_image_path);
                foreach (var activeAbilityVO in unitVO.active_abilities)
                    loadAssetBundleNameList.Add(activeAbilityVO.icon_image_path);
            }
        }

    }
}
