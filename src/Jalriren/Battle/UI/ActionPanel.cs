/*
 * Builds the skill area for one unit. Init lays out one ActionButton per slot id under
 * buttonGroup, following a fixed list of twelve ids, using an empty button where the unit has no
 * ability for that slot. This keeps every position filled. Each frame, Update shows a single
 * status indicator, with berserker ranked above stun and stun above silence; silence also marks
 * slots 21 and 22 when they hold magic. The selection flow calls MaskIcons and RemoveMaskIcons to
 * set each button's maskEnable, which the buttons read in their own Update. SlideIn replays a
 * tween prepared in Awake.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Scenes.ExpeditionMenu.Battle;
using Jalriren.UI.Com;
using Jalriren.Core;
using Jalriren.VO;

namespace Jalriren.Battle.UI
{
    /// <summary>
    /// バトルメニューのスキル部分
    /// </summary>
    public class ActionPanel : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
    {
        // スワイプを認識する閾値
        private const float SWIPE_DISTANCE_THRESHOLD = 150f;

        // スキルの最大数
        private const int MAX_SLOT_NUM = 12;

        #region フィールド変数
        /// <summary>
        /// Buttons are parented here in slot order, so creation order decides the on-screen layout.
        /// </summary>
        [SerializeField]
        private GameObject buttonGroup;

        [SerializeField]
        private GameObject silenceGO;

        /// <summary>
        /// Shown only while silence is active and slot 21 holds a magic ability.
        /// </summary>
        [SerializeField]
        private GameObject silence21GO;

        /// <summary>
        /// Shown only while silence is active and slot 22 holds a magic ability.
        /// </summary>
        [SerializeField]
        private GameObject silence22GO;

        [SerializeField]
        private GameObject berserkerGO;

        [SerializeField]
        private GameObject stunGO;

        private PanelManager _panelManager;
        private UnitVO _unitVO;

        /// <summary>
        /// Holds one entry per slot, empty buttons included, so it always has MAX_SLOT_NUM entries
        /// after Init.
        /// </summary>
        private List<ActionButton> _actionButtonList;
        private GoTweenConfig _slideInConfig;
        /// <summary>
        /// These stay null when the slot has no ability; in that case no silence mark is shown for
        /// the slot.
        /// </summary>
        private ActionButton _slot21;
        private ActionButton _slot22;

        // スキルをスロットに入れる際に参照するID番号
        private List<int> slotIdList;

        // スワイプの動いた距離
        private Vector2 moveVec;
        #endregion

        #region プロパティ
        public UnitVO unitVO { get { return _unitVO; } }
        #endregion

        #region 公開メソッド
        /// <summary>
        /// The order of these ids is the order the buttons appear in. Init reads slotIdList[i] for
        /// i below MAX_SLOT_NUM, so the list needs at least twelve entries.
        /// </summary>
        public ActionPanel()
        {
            _actionButtonList = new List<ActionButton>();
            List<int> ids = new List<int>();

            // スキル欄のインデックス番号
            ids.Add(1);
            ids.Add(2);
            ids.Add(3);
            ids.Add(4);
            ids.Add(11);
            ids.Add(12);
            ids.Add(13);
            ids.Add(14);
            ids.Add(21);
            ids.Add(22);
            ids.Add(31);
            ids.Add(32);
            slotIdList = ids;
            moveVec = new Vector2();
        }

        /// <summary>
        /// 起動時にスライドインの設定を行う
        /// </summary>
        private void Awake()
        {
            _slideInConfig = new GoTweenConfig();
            _slideInConfig.setEaseType(GoEaseType.CubicOut);
            // The target is 200 units to the right of the position at Awake. Go.from in SlideIn
            // animates from there back to the current position with a cubic ease-out.
            _slideInConfig.localPosition(new Vector3(this.transform.localPosition.x + 200, this.transform.localPosition.y, this.transform.localPosition.z), false);
        }

        /// <summary>
        /// アクションボタンを表示し、初期化する。
        /// </summary>
        /// <param name="a_battleUIManager">バトルUI</param>
        /// <param name="a_unitVO">ユニット情報</param>
        public void Init(BattleUIManager a_battleUIManager, UnitVO a_unitVO)
        {
            _panelManager = a_battleUIManager.panelManager;
            _unitVO = a_unitVO;

            // A unit without ability data returns here, before any existing buttons are destroyed.
            if (_unitVO.active_abilities == null) { return; }

            //初期化、再度使用した時のTargetError回避
            if (_actionButtonList.Any())
            {
                // On a repeat Init, the old buttons are destroyed before new ones are built, so
                // the list never mixes buttons from two units.
                _actionButtonList.ForEach(button => { Destroy(button.gameObject); });
                _actionButtonList.Clear();
            }
            else
            {
                _actionButtonList.Capacity = MAX_SLOT_NUM;
            }

            // アクションボタン設置
            for (int i = 0; i < MAX_SLOT_NUM; i++)
            {
                int id = slotIdList[i];
                ActiveAbilityVO activeAbility = FindId(id);
                if (activeAbility != null)
                {
                    // An ability that is not set or not usable with the equipment is still shown,
                    // but built with equip false, so it gets the no-weapon mask and is never
                    // targetable.
                    if (activeAbility.is_set && activeAbility.equip_useable)
                    {
                        ActionButton actionButton = BuildActionButton(a_battleUIManager, this, _unitVO, activeAbility, a_battleUIManager.skillIcons, true);
                        _actionButtonList.Add(actionButton);
                    }
                    else
                    {
                        _actionButtonList.Add(BuildActionButton(a_battleUIManager, this, _unitVO, activeAbility, a_battleUIManager.skillIcons, false));
                    }
                }
                else
                {
                    // An empty button keeps the slot's position so the others do not shift.
                    _actionButtonList.Add(BuildEmptyButton(a_battleUIManager, this));
                }
            }

            // Find returns the first button whose ability index matches, or null, and
            // SetSilenceActive relies on this.
            _slot21 = _actionButtonList.Find(a => { return a.activeAbilityVO != null && a.activeAbilityVO.index == 21; });
            _slot22 = _actionButtonList.Find(a => { return a.activeAbilityVO != null && a.activeAbilityVO.index == 22; });
        }

        /// <summary>
        /// 破棄時にスライドインを開放する
        /// </summary>
        private void OnDestroy()
        {

            if (_slideInConfig != null)
            {
                _slideInConfig.clearEvents();
                _slideInConfig = null;
            }
        }
        #endregion

        #region 内部メソッド
        /// <summary>
        /// 毎フレーム出力を呼ぶ
        /// </summary>
        private void Update()
        {
            UpdateStatus(_unitVO);
        }

        /// <summary>
        /// バフの状態を見て、バフアイコンを表示する。
        /// </summary>
        /// <param name="a_unitVO">ユニット情報</param>
        private void UpdateStatus(UnitVO a_unitVO)
        {
            if (a_unitVO == null) { return; }

            // Only one indicator shows at a time. A unit both berserk and stunned shows only
            // berserker, and the early returns stop the lower checks.
            if (a_unitVO.hasBerserker)
            {
                SetActiveGO(berserkerGO, true);
                SetSilenceActive(false);
                SetActiveGO(stunGO, false);
                return;
            }

            if (a_unitVO.hasStun)
            {
                SetActiveGO(berserkerGO, false);
                SetSilenceActive(false);
                SetActiveGO(stunGO, true);
                return;
            }

            if (a_unitVO.hasSilence)
            {
                SetActiveGO(berserkerGO, false);
                SetSilenceActive(true);
                SetActiveGO(stunGO, false);
                return;
            }

            SetActiveGO(berserkerGO, false);
            SetSilenceActive(false);
            SetActiveGO(stunGO, false);
        }

        /// <summary>
        /// 特定のゲームオブジェクトの表示か非表示を明示的にフラグで切り替える
        /// </summary>
        /// <param name="go">表示するゲームオブジェクト</param>
        /// <param name="flag">表示するかどうか</param>
        private void SetActiveGO(GameObject go, bool flag)
        {
            // SetActive is called only on a real change, so calling this every frame does not
            // toggle objects that are already right.
            if (go.activeSelf != flag)
            {
                go.SetActive(flag);
            }
        }

        /// <summary>
        /// 沈黙アイコンの表示か非表示を明示的にフラグで切り替える
        /// </summary>
        /// <param name="flag">表示するかどうか</param>
        private void SetSilenceActive(bool flag)
        {
            SetActiveGO(silenceGO, flag);
            if (flag == false)
            {
                SetActiveGO(silence21GO, false);
                SetActiveGO(silence22GO, false);
            }
            else
            {
                // The per-slot marks follow magic_flg, matching ActionButton, where silence blocks
                // only magic abilities.
                SetActiveGO(silence21GO, _slot21 != null ? _slot21.activeAbilityVO.magic_flg : false);
                SetActiveGO(silence22GO, _slot22 != null ? _slot22.activeAbilityVO.magic_flg : false);
            }
        }

        /// <summary>
        /// スロット番号に対応するアクションアビリティを探す
        /// </summary>
        /// <param name="index">スロット番号</param>
        /// <returns>アクションアビリティ情報</returns>
        private ActiveAbilityVO FindId(int index)
        {
            // A linear search that returns the first ability whose index matches the slot id, or
            // null.
            foreach (var vo in _unitVO.active_abilities)
            {
                if (vo.index == index) { return vo; }
            }

            return null;
        }

        /// <summary>
        /// 未登録状態の戦闘用ボタン(空きスロット)を作成する
        /// </summary>
        /// <param name="manager">バトルUI</param>
        /// <param name="a_actionPanel">アクションボタンが配置されているパネル</param>
        /// <returns>作成したアクションボタン情報</returns>
        private ActionButton BuildEmptyButton(BattleUIManager manager, ActionPanel a_actionPanel)
        {
            // -- UIのインスタンス作製
            GameObject gameObj = Instantiate(manager.panelManager.prefabActionButton);
            ActionButton actionButton = gameObj.GetComponent<ActionButton>();
            actionButton.transform.SetParent(buttonGroup.transform, false);

            // Passing a null ability makes ActionButton.Init take its empty-slot path and return
            // before the other arguments are used.
            actionButton.Init(manager, null, null, null, false);

            return actionButton;
        }

        /// <summary>
        /// 戦闘用ボタンを作成する
        /// </summary>
        /// <param name="manager">バトルUI</param>
        /// <param name="a_actionPanel">アクションボタンが配置されているパネル</param>
        /// <param name="unitVO">ユニット情報</param>
        /// <param name="activeAbilityVO">アクションアビリティ情報</param>
        /// <param name="skillIcons">スキルアイコンアセット</param>
        /// <param name="equip">武器装備してるかどうか</param>
        /// <returns>作成したアクションボタン情報</returns>
        public ActionButton BuildActionButton(
            BattleUIManager manager,
            ActionPanel a_actionPanel,
            UnitVO unitVO,
            ActiveAbilityVO activeAbilityVO,
            SkillIconAsset skillIcons,
            bool equip = true)
        {
            ActionButton actionButton = null;
            // Slots 31 and 32 use the esoterica prefab. Its EsotericaButton component is stored as
            // an ActionButton, so the rest of the panel handles both kinds the same way.
            if (isEsoterica(activeAbilityVO))
            {
                actionButton = Instantiate(manager.panelManager.prefabEsotericaButton).GetComponent<EsotericaButton>();
            }
            else
            {
                actionButton = Instantiate(manager.panelManager.prefabActionButton).GetComponent<ActionButton>();
            }

            actionButton.Init(manager, unitVO, activeAbilityVO, skillIcons, equip);

            actionButton.transform.SetParent(buttonGroup.transform, false);

            return actionButton;
        }

        /// <summary>
        /// アビリティが奥義スキルか
        /// </summary>
        /// <param name="vo">アクションアビリティ情報</param>
        /// <returns>true:奥義スキル, false:通常スキル</returns>
        private bool isEsoterica(ActiveAbilityVO vo)
        {
            return vo.index == 31 || vo.index == 32;
        }

        /// <summary>
        /// 行動
        /// </summary>
        public void Action()
        {

        }

        /// <summary>
        /// 画面表示時にスライドインを行う
        /// </summary>
        public void SlideIn()
        {
            // Runs for 0.2 seconds using the config from Awake, so Awake must run before this is
            // called.
            Go.from(this.transform, 0.2f, _slideInConfig);
        }

        /// <summary>
        /// ボタンを小さくする
        /// </summary>
        public void ShurinkIcons()
        {
            _actionButtonList.ForEach(btn => { btn.ShurinkBtnSize(); });
        }

        /// <summary>
        /// 選択しているアクションボタン以外をマスクする
        /// </summary>
        /// <param name="exceptActionButton">選択しているアクションボタン</param>
        public void MaskIcons(ActionButton exceptActionButton)
        {
            _actionButtonList.ForEach(btn =>
            {
                // Empty buttons are skipped and keep their maskEnable value. exceptActionButton
                // needs a non-null ability, because its code is read for every remaining button.
                if (btn.activeAbilityVO == null) { return; }
                // Buttons are matched by ability code rather than by reference, so every button
                // that shares the selected code stays unmasked.
                if (btn.activeAbilityVO.code == exceptActionButton.activeAbilityVO.code)
                {
                    btn.maskEnable = false;
                }
                else
                {
                    btn.maskEnable = true;
                }
            });
        }

        /// <summary>
        /// マスクを開放して全て使えるようにする
        /// </summary>
        public void RemoveMaskIcons()
        {
            // Clears maskEnable on every button, empty ones included; each button's next Update
            // then redraws its overlays from its own reason.
            _actionButtonList.ForEach(btn =>
            {
                btn.maskEnable = false;
            });
        }
        #endregion

        #region イベント
        /// <summary>
        /// ボタンを離した時
        /// </summary>
        /// <param name="eventData">ポインタイベント情報</param>
        public void OnPointerUp(PointerEventData eventData)
        {
        }

        /// <summary>
        /// ボタン押下時
        /// </summary>
        /// <param name="eventData">ポインタイベント情報</param>
        public void OnPointerDown(PointerEventData eventData)
        {
        }
        #endregion
    }
}
