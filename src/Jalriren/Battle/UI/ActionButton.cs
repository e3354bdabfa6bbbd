/*
 * Drives one skill button in the battle menu. Init binds it to a unit and an ability, or builds an
 * empty slot when the ability is null. Each frame, Update works out a NoUseReason through
 * ConfirmInteractable and uses it to colour the MP text, advance the tap state machine, count down
 * the recast and toggle the mask and flush overlays. The pointer handlers only set TapState and a
 * start time; Update acts on that state later, opening the target selector or the skill
 * explanation once the press lasts 0.2 seconds, or auto-targeting after a quick release. The
 * owning panel masks other buttons through maskEnable.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Scenes.ExpeditionMenu.Battle;
using Jalriren.VO;
using Jalriren.UI.Com;
using Jalriren.Core;
using Jalriren.Battle.Unit;
using Jalriren.Battle.BattleInfo;

namespace Jalriren.Battle.UI
{
    /// <summary>
    /// バトル中に使われるボタン。スキルボタンに使われる
    /// </summary>
    public class ActionButton : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
    {
        // スワイプを認識する閾値
        private const float SWIPE_DISTANCE_THRESHOLD = 150f;

        // アクションボタンがターゲットを決める時間
        private const float TARGET_TIME_THRESHOLD = 0.2f;

        // ドラッグ開始したか? falseの場合、まだドラッグは開始されてない
        private const bool _dragStart = false;

        #region フィールド変数
        public RawImage frame;
        public RawImage icon;
        public Image maskImg;	//つかえない時に暗くする
        public RawImage targetKind;
        public RawImage esoterica;
        public Text mp;

        public RawImage equipImg;
        /// <summary>
        /// Serves as the recast gauge: its fillAmount is remaining time over recast time, so 1 is
        /// fully covered and 0 is ready. It is also forced to full for a button with no weapon.
        /// </summary>
        public Image flushImage;

        private BattleUIManager _battleUIManager;
        private PanelManager _panelManager;
        private UnitVO _unitVO;
        private ActiveAbilityVO _activeAbilityVO;
        /// <summary>
        /// Created only when the weapon is equipped. While it is null, ConfirmInteractable always
        /// answers Disable.
        /// </summary>
        private BattleTarget _battleTarget;

        private Texture2D _iconTexture;

        // 武器を装備しているか
        protected bool hasWeapon = true;

        // 無効な武器スキルか
        protected bool invalidSkill = false;

        // マスクを有効にするか
        public bool maskEnable;

        // 現在の状態
        private TapState _state;

        // 押して開始されたか
        private bool _pointerDown;

        // 押し始めた時間
        private float _startTime;

        // スワイプの動いた距離
        private Vector2 moveVec = new Vector2();
        #endregion

        #region プロパティ
        /// <summary>
        /// Empty-slot buttons have no ability, so Update and both pointer handlers return at once
        /// for them. Dispose also makes this true.
        /// </summary>
        private bool isEmpty { get { return _unitVO == null || _activeAbilityVO == null; } }
        public UnitVO unitVO { get { return _unitVO; } }
        public ActiveAbilityVO activeAbilityVO { get { return _activeAbilityVO; } }
        #endregion

        #region 公開メソッド
        /// <summary>
        /// ボタンの初期化
        /// </summary>
        /// <param name="manager">バトルUI</param>
        /// <param name="a_unitVO">ユニット情報</param>
        /// <param name="a_activeAbilityVO">アクションアビリティ情報</param>
        /// <param name="skillIcons">スキルアイコンアセット</param>
        /// <param name="equip">武器装備してるかどうか</param>
        public void Init(
            BattleUIManager manager,
            UnitVO a_unitVO,
            ActiveAbilityVO a_activeAbilityVO,
            SkillIconAsset skillIcons,
            bool equip)
        {
            // The references are stored before the null check, so even an empty button keeps its
            // manager and panel manager.
            _battleUIManager = manager;
            _panelManager = manager.panelManager;
            _unitVO = a_unitVO;
            _activeAbilityVO = a_activeAbilityVO;

            if (_activeAbilityVO == null)
            {
                InitEmptyButton();
                return;
            }

            _activeAbilityVO.Reset();

            // The flush image starts hidden, but CheckEquipment may show it again right below for
            // a button with no weapon.
            flushImage.gameObject.SetActive(false);

            InitButtonParts();

            // Equipment is checked before the invalid-skill check, and both run before the icon
            // setup. Because of this, an invalid skill on an equipped button ends up showing
            // equipImg as well.
            CheckEquipment(equip);

            CheckInvalidSkill();

            InitActiveButton(skillIcons);
        }

        private void InitActiveButton(SkillIconAsset skillIcons)
        {
            // アイコン
            var icon_path = Core.AssetBundle.AssetBundlePaths.skill_icon_path + _activeAbilityVO.icon_name;
            // The path is skill_icon_path followed by icon_name. If the texture is missing, the
            // error is logged and this method does not activate the GameObject.
            Texture2D icon_texture = BattleAssets.Instance.GetAsset<Texture2D>(icon_path);
            if (icon_texture)
            {
                _iconTexture = icon_texture;
                icon.texture = _iconTexture;
                gameObject.SetActive(true);
            }
            else
            {
                Debug.logger.LogError("Error", "[ActionButton.Init] not found skill icon:" + icon_path);
            }

            // アクションボタン背景の初期化
            frame.texture = skillIcons.GetFrame(_activeAbilityVO);

            // MP消費
            mp.text = _activeAbilityVO.mp.ToString();

            // 対象表示
            targetKind.texture = skillIcons.GetTargetKind(_activeAbilityVO);

            // 奥義表示
            if (esoterica != null)
            {
                esoterica.texture = skillIcons.GetEsotericaIcon(_activeAbilityVO);
            }
        }

        /// <summary>
        /// Hides every part except the icon and equipImg, and clears the gauge to 0, so the slot
        /// shows as a blank.
        /// </summary>
        private void InitEmptyButton()
        {
            frame.gameObject.SetActive(false);

            mp.gameObject.SetActive(false);

            targetKind.gameObject.SetActive(false);

            if (esoterica != null)
            {
                esoterica.gameObject.SetActive(false);
            }

            flushImage.gameObject.SetActive(false);
            flushImage.fillAmount = 0;

            maskImg.gameObject.SetActive(false);
        }

        private void InitButtonParts()
        {
            frame.gameObject.SetActive(true);

            mp.gameObject.SetActive(true);

            targetKind.gameObject.SetActive(true);

            // The esoterica mark is turned on only for abilities flagged esoterica. Otherwise it
            // keeps whatever active state the prefab gave it.
            if (esoterica != null && _activeAbilityVO.esoterica == true)
            {
                esoterica.gameObject.SetActive(true);
            }
        }

        private void CheckEquipment(bool equip)
        {
            if (equip)
            {
                hasWeapon = true;
                // Only an equipped button gets a BattleTarget. Without one, ConfirmInteractable
                // keeps the button at Disable.
                _battleTarget = new BattleTarget(_battleUIManager, _activeAbilityVO, null, _unitVO);
            }
            else
            {
                hasWeapon = false;
                InitNoEquipButton();
            }
        }

        private void CheckInvalidSkill()
        {
            // The skill is invalid only in an EXPEDITION battle with charge_type 2. This matches
            // the InvalidSkill warning text shown on release.
            invalidSkill =
                App.core.currentBattleVO.battleType == BattleVO.BattleType.EXPEDITION
                && _activeAbilityVO.charge_type == 2;
            if (invalidSkill) { equipImg.gameObject.SetActive(true); }
        }

        private void InitNoEquipButton()
        {
            // Mask, full gauge (fillAmount 1) and equipImg together mark the button as unusable
            // from the start.
            maskImg.gameObject.SetActive(true);
            flushImage.gameObject.SetActive(true);

            flushImage.fillAmount = 1f;
            equipImg.gameObject.SetActive(true);
        }

        /// <summary>
        /// 破棄時にいくつか処理を行う
        /// </summary>
        public void Dispose()
        {
            // Once the ability and unit are null, isEmpty turns true, so Update and the pointer
            // handlers stop doing anything for this button.
            _iconTexture = null;
            _activeAbilityVO = null;
            _unitVO = null;
            _battleTarget = null;
            _panelManager = null;
            _battleUIManager = null;
        }
        #endregion

        #region 内部メソッド
        /// <summary>
        /// 毎フレーム出力が呼ばれる。引数に渡された値でステータスを判定し、正しい状態のボタンの更新をする
        /// </summary>
        private void Update()
        {
            if (isEmpty) { return; }

            // The reason is computed once per frame and shared by all four updates, so they always
            // agree on the button's state.
            var reason = ConfirmInteractable(_battleTarget, _unitVO, _activeAbilityVO);

            UpdateMpStatus(reason);

            UpdateTapState(reason);

            UpdateRecastTime(reason, _activeAbilityVO);

            UpdateMaskImg(reason);
        }

        /// <summary>
        /// MPの状態と色を変更
        /// </summary>
        /// <param name="reason">MPの状態</param>
        private void UpdateMpStatus(NoUseReason reason)
        {
            // Red is checked before the reason, so a unit with 5 MP and a 10 MP skill shows red
            // even when it is also stunned. White appears only when the skill is fully usable, and
            // gray for any other block.
            if (_unitVO.real_mp < _activeAbilityVO.mp)
            {
                mp.color = Color.red;
            }
            else if (reason == NoUseReason.Enable)
            {
                mp.color = Color.white;
            }
            else { mp.color = Color.gray; }
        }


        /// <summary>
        /// クリック.タップ状態の更新
        /// </summary>
        /// <param name="reason">アクションの使用状態</param>
        private void UpdateTapState(NoUseReason reason)
        {
            switch (_state)
            {
                case TapState.None:
                    break;

                // OnPointerUp sets AutoTarget after a quick tap. The cast happens on the next
                // frame, and the state then drops back to None.
                case TapState.AutoTarget:
                    AutoTarget();
                    _state = TapState.None;
                    break;

                case TapState.Swiping:
                    break;

                case TapState.SelectTarget:
                    // Fires only while the pointer is still held. For example, a press at 3.00 s
                    // opens the selector on the first frame at or after 3.20 s, then moves to
                    // Selecting so it opens only once.
                    if (_pointerDown && Time.time - _startTime >= TARGET_TIME_THRESHOLD)
                    {
                        Debug.logger.LogWarning("Warning", "SelectTarget");
                        SelectTarget(reason);
                        _state = TapState.Selecting;
                    }
                    break;

                case TapState.Selecting:
                    break;

                case TapState.WaitToShowExp:
                    // The same 0.2 second hold turns a pending explanation into a shown one.
                    // Releasing earlier leaves it at WaitToShowExp, and OnPointerUp then shows a
                    // warning instead.
                    if (_pointerDown && Time.time - _startTime >= TARGET_TIME_THRESHOLD)
                    {
                        ShowExp();
                        _state = TapState.ShowExp;
                    }
                    break;

                case TapState.ShowExp:
                    break;

                case TapState.TurnBack:
                    // Puts the parent RectTransform back at x 0 while keeping its y, then goes
                    // idle.
                    RectTransform rect = transform.parent.GetComponent<RectTransform>();
                    rect.anchoredPosition = new Vector2(0, rect.anchoredPosition.y);
                    _state = TapState.None;
                    break;

                default:
                    Debug.logger.LogError("Error", "[ActionButton.UpdateTapState] _state is unknown");
                    break;
            }
        }

        /// <summary>
        /// ゲージ状態の更新
        /// </summary>
        /// <param name="reason">アクションの使用状態</param>
        /// <param name="a_activeAbilityVO">アクションアビリティのVO</param>
        protected virtual void UpdateRecastTime(NoUseReason reason, ActiveAbilityVO a_activeAbilityVO)
        {
            // There is no gauge update until the player party exists.
            BattlePartyVO party = (BattlePartyVO)App.core.playerBattlePartyVO;
            if (party == null) { return; }
            // A charge_type outside 0 to 2 keeps the full recast_sec, so the gauge stays at 1.
            float recast_second = a_activeAbilityVO.recast_sec;
            // While the party is in battle, types 0 and 1 count down unless the unit is dead and
            // type 2 is frozen. Outside battle, types 0 and 2 count down unless dead and type 1 is
            // frozen.
            if (party.InBattle())
            {
                switch (a_activeAbilityVO.charge_type)
                {
                    case 0:
                    case 1:
                        recast_second = UpdateRecastTimeMSec(a_activeAbilityVO, reason != NoUseReason.Dead);
                        break;
                    case 2:
                        recast_second = UpdateRecastTimeMSec(a_activeAbilityVO, false);
                        break;
                }
            }
            else
            {
                switch (a_activeAbilityVO.charge_type)
                {
                    case 0:
                    case 2:
                        recast_second = UpdateRecastTimeMSec(a_activeAbilityVO, reason != NoUseReason.Dead);
                        break;
                    case 1:
                        recast_second = UpdateRecastTimeMSec(a_activeAbilityVO, false);
                        break;
                }
            }
            // With recast_sec 10 and left_msec 2500, the result is 2.5 / 10, so a quarter of the
            // gauge stays covered.
            flushImage.fillAmount = recast_second / (float)a_activeAbilityVO.recast_sec;
        }

        private float UpdateRecastTimeMSec(ActiveAbilityVO a_activeAbilityVO, bool a_update)
        {
            if (a_update)
            {
                // Subtracts the frame time in whole milliseconds; for example, a deltaTime of
                // 0.0167 removes 16. The result is clamped at 0 so the remaining time never goes
                // negative.
                a_activeAbilityVO.left_msec -= Mathf.FloorToInt(Time.deltaTime * 1000);
                if (a_activeAbilityVO.left_msec < 0) { a_activeAbilityVO.left_msec = 0; }
            }
            // The return value is in seconds, read from left_msec whether or not it was just
            // decreased.
            return a_activeAbilityVO.left_msec / 1000f;
        }

        /// <summary>
        /// アクションアビリティが使用できるかどうか
        /// </summary>
        /// <param name="a_battleTarget">ターゲット情報</param>
        /// <param name="a_unitVO">ユニット情報</param>
        /// <param name="a_activeAbilityVO">アクションアビリティ情報</param>
        /// <returns>使用状態</returns>
        private NoUseReason ConfirmInteractable(BattleTarget a_battleTarget, UnitVO a_unitVO, ActiveAbilityVO a_activeAbilityVO)
        {
            // The order of checks decides which reason wins. For example, a dead unit that is also
            // silenced reports Dead, and a stunned unit short of MP reports HasStun.
            if (a_battleTarget == null) { return NoUseReason.Disable; }
            if (a_unitVO == null) { return NoUseReason.Disable; }
            if (a_activeAbilityVO == null) { return NoUseReason.Disable; }

            if (a_unitVO.real_hp <= 0) { return NoUseReason.Dead; }

            if (!a_battleTarget.IsEnable()) { return NoUseReason.TargetStatus; }

            // 行動選択済み
            if (a_unitVO.action_inquiry) { return NoUseReason.AlreadySelected; }

            // 沈黙
            if (a_unitVO.hasSilence && a_activeAbilityVO.magic_flg) { return NoUseReason.HasSilence; }

            // スタン
            if (a_unitVO.hasStun) { return NoUseReason.HasStun; }

            // 狂戦士
            if (a_unitVO.hasBerserker) { return NoUseReason.HasBerserker; }

            // MPが足りない
            if (a_unitVO.real_mp < a_activeAbilityVO.mp) { return NoUseReason.NotEnoughMp; }

            // リキャスト待ち
            if (a_activeAbilityVO.left_msec > 0) { return NoUseReason.WaitRecast; }

            return NoUseReason.Enable;
        }

        /// <summary>
        /// マスクの更新
        /// </summary>
        /// <param name="reason">アクションの使用状態</param>
        private void UpdateMaskImg(NoUseReason reason)
        {
            // Recast shows only the gauge. NotEnoughMp and Disable reach the default and show only
            // the mask.
            switch (reason)
            {
                case NoUseReason.Enable:
                    flushImage.gameObject.SetActive(false);
                    maskImg.gameObject.SetActive(false);
                    break;

                case NoUseReason.AlreadySelected:
                case NoUseReason.TargetStatus:
                case NoUseReason.HasSilence:
                case NoUseReason.HasStun:
                case NoUseReason.HasBerserker:
                case NoUseReason.Dead:
                    flushImage.gameObject.SetActive(true);
                    maskImg.gameObject.SetActive(true);
                    break;

                case NoUseReason.WaitRecast:
                    flushImage.gameObject.SetActive(true);
                    maskImg.gameObject.SetActive(false);
                    break;

                default:
                    flushImage.gameObject.SetActive(false);
                    maskImg.gameObject.SetActive(true);
                    break;
            }

            // 他のアクションボタンが選択されていたらマスクをかける
            if (maskEnable)
            {
                flushImage.gameObject.SetActive(true);
                maskImg.gameObject.SetActive(true);
            }

            if (!hasWeapon)
            {
                flushImage.gameObject.SetActive(true);
                maskImg.gameObject.SetActive(true);
            }

            if (invalidSkill)
            {
                flushImage.gameObject.SetActive(false);
                maskImg.gameObject.SetActive(true);
            }
        }

        /// <summary>
        /// ボタンを押した時にアイコンを小さくする
        /// </summary>
        public void ShurinkBtnSize()
        {
            // Applied when a press starts target selection or when the panel shrinks all icons.
            // ExpandBtnSize restores it on release.
            transform.localScale = new Vector3(0.9f, 0.9f, 1);
        }

        /// <summary>
        /// ボタンを離した時にアイコンの大きさを元に戻す
        /// </summary>
        public void ExpandBtnSize()
        {
            transform.localScale = new Vector3(1.0f, 1.0f, 1);
        }

        /// <summary>
        /// オートターゲットを選択する
        /// </summary>
        private void AutoTarget()
        {
            if (_panelManager == null) { return; }

            // The selector chooses the target for the ability described by _battleTarget on behalf
            // of _unitVO.
            _panelManager.targetSelector.CastActionToAutoTarget(_battleTarget, _unitVO);
        }

        /// <summary>
        /// アクションの説明画面の表示処理
        /// </summary>
        private void ShowExp()
        {
            if (_panelManager == null) { return; }

            if (_activeAbilityVO == null) { return; }
            
            _panelManager.ShowSKillInfo(_unitVO, _activeAbilityVO, _iconTexture);
        }

        /// <summary>
        /// ターゲットを指定する
        /// </summary>
        /// <param name="reason">アクションの使用状態</param>
        private void SelectTarget(NoUseReason reason)
        {
            if (_panelManager == null) { return; }

            // The selector opens even for an unusable skill; the last argument only tells it
            // whether the skill is usable. The skill info and any warning appear at the same time.
            _panelManager.targetSelector.Show(_battleTarget, this, transform.position, _unitVO, reason == NoUseReason.Enable);
            _panelManager.ShowSKillInfo(_unitVO, _activeAbilityVO, _iconTexture);
            ShowWarning(reason);
        }

        /// <summary>
        /// 使えない時の理由によって煙の警告文を表示する
        /// </summary>
        /// <param name="reason">アクションの使用状態</param>
        private void ShowWarning(NoUseReason reason)
        {
            if (_battleUIManager == null) { return; }

            // The SmokeText is looked up on the UI manager's GameObject. Without one, no warning
            // is shown.
            var smokeText = _battleUIManager.GetComponent<SmokeText>();
            if (smokeText == null)
            {
                return;
            }

            switch (reason)
            {
                case NoUseReason.NotEquipment:
                    smokeText.Show("武器を装備していないため\n技・術が使用できません");
                    break;
                case NoUseReason.HasSilence:
                    smokeText.Show("沈黙状態のため\n術が使用できません");
                    break;
                case NoUseReason.HasStun:
                    smokeText.Show("硬直(スタン)状態のため\n技・術が使用できません");
                    break;
                case NoUseReason.HasBerserker:
                    smokeText.Show("狂戦士発動中のため\n技・術が使用できません");
                    break;
                case NoUseReason.NotEnoughMp:
                    smokeText.Show("MPが足りないため\n技・術が使用できません");
                    break;
                case NoUseReason.InvalidSkill:
                    smokeText.Show("遠征地で奥義[静]は\n使用できません");
                    break;
                // Enable, AlreadySelected, TargetStatus, WaitRecast, Dead and Disable show no
                // text.
                default:
                    break;
            }
        }
        #endregion

        #region イベント
        #region ボタン押下
        /// <summary>
        /// ボタン押下時の処理
        /// </summary>
        /// <param name="eventData">ポインタイベント情報</param>
        public void OnPointerDown(PointerEventData eventData)
        {
            // The branch below is chosen from the overlays as the last Update left them, not by
            // recomputing the reason.
            if (isEmpty) { return; }

            _pointerDown = true;
            _startTime = Time.time;

            // 武器を装備していて、無効な武器スキルでない時
            if (hasWeapon && !invalidSkill)
            {
                // 再使用可能になるまでのゲージ状態が表示されていたとき、説明文表示を開始
                if (flushImage.gameObject.activeSelf)
                {
                    _state = TapState.WaitToShowExp;
                }
                else if (!maskImg.gameObject.activeSelf)
                {
                    // Only a fully clear button shrinks and heads toward target selection after
                    // the hold.
                    _state = TapState.SelectTarget;
                    ShurinkBtnSize();
                }
                else
                {
                    // 押した時にマスクがかかっていた場合、説明文の表示
                    _state = TapState.WaitToShowExp;
                }
            }
            // 武器を装備していない、または無効な武器スキル
            else
            {
                // 説明文の表示
                _state = TapState.WaitToShowExp;
            }
        }
        #endregion

        #region ボタンを離した時
        /// <summary>
        /// ボタンを離した時
        /// </summary>
        /// <param name="eventData">ポインタイベント情報</param>
        public void OnPointerUp(PointerEventData eventData)
        {
            if (isEmpty) { return; }

            // 説明文の表示フェイズ => 武器を装備していないなら、煙の警告表示を行う
            if (_state == TapState.WaitToShowExp)
            {
                // This runs only for a press released before the explanation opened, because
                // Update moves a longer hold on to ShowExp. The missing-weapon and invalid-skill
                // messages take priority over the current reason.
                if (!hasWeapon)
                {
                    ShowWarning(NoUseReason.NotEquipment);
                }
                else if (invalidSkill)
                {
                    ShowWarning(NoUseReason.InvalidSkill);
                }
                else
                {
                    var reason = ConfirmInteractable(_battleTarget, _unitVO, _activeAbilityVO);
                    ShowWarning(reason);
                }
            }

            if (_panelManager != null)
            {
                // The selector receives the state before it is reset below, for example Selecting
                // after a long hold or SelectTarget after a quick tap.
                _panelManager.targetSelector.OnPointerUpActionButton(_state);
            }

            // 縦スワイプ状態だったら何も表示しなくていい
            if (_state == TapState.Swiping) { }
            // 説明文表示フェイズまで行っていたら、説明文を表示しないように変更
            else if (_state == TapState.WaitToShowExp) { _state = TapState.None; }
            // すでに説明文表示フェイズを行っていたら、説明文を表示しないように変更
            else if (_state == TapState.ShowExp) { _state = TapState.None; }
            else if (Time.time - _startTime <= TARGET_TIME_THRESHOLD && moveVec.magnitude <= 50)
            {
                _state = TapState.AutoTarget;
            }
            else { _state = TapState.None; }

            _pointerDown = false;
            // Clearing the press data makes sure a stale start time cannot satisfy the hold checks
            // in Update.
            _startTime = 0;

            ExpandBtnSize();
        }
        #endregion

        #endregion

        #region enum

        /// <summary>
        /// 技術ボタンの各状態
        /// </summary>
        public enum TapState
        {
            // 動作してない
            None = 0,
            // 自動ターゲットを決める
            AutoTarget,
            // 縦スワイプ状態
            Swiping,
            // ターゲットを決める
            SelectTarget,
            // ターゲットを決めてる状態
            Selecting,
            // どのアクションか表示してる状態
            WaitToShowExp,
            // アクション表示してる状態(スワイプで出ている状態)
            ShowExp,
            // アクションの表示状態を戻す
            TurnBack
        }

        /// <summary>
        /// 技術ボタンが使えない理由
        /// </summary>
        protected enum NoUseReason
        {
            // 使用可能
            Enable,
            // 行動選択済み
            AlreadySelected,
            // ターゲットの状態が合致しない
            TargetStatus,
            // 沈黙
            HasSilence,
            // スタン
            HasStun,
            // 狂戦士
            HasBerserker,
            // 必要MPが足りない
            NotEnoughMp,
            // リキャスト待ち
            WaitRecast,
            // 装備してない
            NotEquipment,
            // クリック不可
            Dead,
            //無効な武器スキル
            InvalidSkill,
            // 条件外
            Disable
        }
        #endregion
    }
}
