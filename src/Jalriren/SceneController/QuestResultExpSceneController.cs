/*
 * Shows the experience a quest awarded, counting the total up on screen while each party unit's
 * own exp bar fills, and then lets the player open level-up details. LoadScene first queues the
 * units' face images for loading, then passes in the quest and result data through Initialize.
 * Before the scene appears, onBeforeEnter fills in the quest title and the unit panels, and those
 * panels depend on that data and the loaded images. Once entry completes, StartTween plays a
 * chain: the exp label slides in from the right, then every exp counter runs at the same time.
 * After that, the close button appears and a learned-abilities dialog may open. _tweenState
 * records which phase is running, so taps mean different things at different times, and Dispose
 * finishes any running chains so the scene can be reused.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using Scenes.ExpeditionMenu.Result;
using UniRx;
using Jalriren.VO;
using Jalriren.Core;
using Jalriren.Sound;

namespace Jalriren.SceneController
{
    public class QuestResultExpSceneController : SceneControllerBase
    {
        /// <summary>
        /// Phases of the result animation: EXP_CUTIN until the cut-in chain completes, RANK_ADD
        /// while exp counts up, ANIMATION_END once the exp chain completes; only ANIMATION_END lets
        /// a unit tap open the level-up window.
        /// </summary>
        enum TweenState
        {
            EXP_CUTIN,
            RANK_ADD,
            ANIMATION_END
        }

        #region ===== Const =====

        /// <summary>
        /// Anchored X where the exp label waits off to the right; the cut-in tween moves it from
        /// here to 0.
        /// </summary>
        const float RIGHT_EDGE_ANCHORED_POS_X = 640f;

        #endregion

        #region ===== Prefabs =====
        [SerializeField]
        GameObject _levelUpWindowPrefab = null;

        [SerializeField]
        GameObject _learnedAbilitiesDialogPrefab = null;

        [SerializeField]
        GameObject _onLevelUpTextsListItemPrefab = null;
        #endregion

        #region ===== Value =====

        [SerializeField]
        GameObject _onLevelUpScrollViewContentGO = null;

        [SerializeField, HeaderAttribute("Buttons")]
        Button _fullScreenButton = null;

        [SerializeField]
        Text _questNameText = null;

        [SerializeField, HeaderAttribute("Objects")]
        protected GameObject[] _partyUnitGOs = null;

        [SerializeField, HeaderAttribute("Exp")]
        RectTransform _expRT = null;

        [SerializeField]
        Text _expText = null;

        [SerializeField]
        GameObject _closeButton = null;

        [SerializeField, HeaderAttribute("Cutin")]
        protected SEContainer levelUpSE = null;
        #endregion

        QuestVO _questVO = null;
        bool _isEvent = false;

        /// <summary>
        /// One entry per unit placed in a party slot by SetPartyUnitInfo; StartTween adds each
        /// entry's exp tween, and Dispose clears the list so a reused scene does not add the same
        /// items again.
        /// </summary>
        protected List<Scenes.ExpeditionMenu.Result.ExpeditionResultUnitsItem> _expeditionResultUnitsItemList = new List<Scenes.ExpeditionMenu.Result.ExpeditionResultUnitsItem>();

        /// <summary>
        /// Tweening this value moves the exp label, because Awake subscribes it to _expRT's
        /// anchored X.
        /// </summary>
        UniRx.ReactiveProperty<float> _expAnchoredPosX = new UniRx.ReactiveProperty<float>();
        /// <summary>
        /// The number shown in _expText; CreateExpTween counts it up from 0 to the quest's reward
        /// exp.
        /// </summary>
        UniRx.ReactiveProperty<int> _exp = new UniRx.ReactiveProperty<int>(0);

        protected ExpeditionResultVO _expeditionResultVO;

        SEContainer _seContainer = null;


        GoTweenChain _allTweenChain = null;
        GoTweenChain _expCutinTweenChain = null;
        GoTweenChain _expAddTweenChain = null;
        TweenState _tweenState = TweenState.EXP_CUTIN;

        #region ===== Property =====
        public override string sceneName
        {
            get { return "QuestResultExp"; }
        }

        public override string bgmName
        {
            get { return bgmContinued; }
        }

        public override SceneControllerBase.DisplayType displayType
        {
            get
            {
                return SceneControllerBase.DisplayType.Fullscreen;
            }
        }
        #endregion

        #region ===== Static Method =====
        /// <summary>
        /// When playerVO.carrier is non-zero, the other result controller handles the load instead.
        /// Otherwise the first callback fills the asset list before loading, and the second hands
        /// over the data before onBeforeEnter runs.
        /// </summary>
        public static void LoadScene(QuestVO questVO, ExpeditionResultVO resultVO, bool isEvent)
        {
            // キャリアのタイミングだったらキャリアを優先する
            if (App.core.playerVO.carrier != 0)
            {
                QuestResultExpCarrierSceneController.LoadScene(questVO, resultVO, isEvent);
                return;
            }

            SceneLoader.Instance.LoadSceneAsync("QuestResultExp",
                    scene => { (scene as QuestResultExpSceneController).BuildLoadAsseBundleNameList(resultVO); },
                    scene => { (scene as QuestResultExpSceneController).Initialize(questVO, resultVO, isEvent); });
        }
        #endregion

        #region ===== LifeCycle =====
        protected override void Awake()
        {
            base.Awake();
            _seContainer = GetComponent<SEContainer>();
            _fullScreenButton.onClick.AddListener(OnClick);

            // exp の表示位置を値に連動させる
            _expAnchoredPosX.Subscribe(a => { _expRT.anchoredPosition = new Vector2(a, _expRT.anchoredPosition.y); });
            _exp.SubscribeToText(_expText);

            // This runs after Initialize, so _questVO and _expeditionResultVO are already set; the
            // label is reset to the right edge so a reused scene starts off screen.
            onBeforeEnter += () =>
            {
                _closeButton.SetActive(false);

                // 値をリセット
                _expAnchoredPosX.Value = RIGHT_EDGE_ANCHORED_POS_X;

                // クエスト名
                _questNameText.text = _questVO.title;

                // ユーザ情報
                SetPartyUnitInfo();

                App.proxy.passiveProxy.LoadPassives(() => { });
            };

            // 終わって動かせるような時に trigger もらって アニメーション開始
            onEnterComplete += StartTween;
        }

        #endregion

        #region ===== public method =====
        // 呼び出し元から値をセットしてもらえるように初期化
        public void Initialize(QuestVO questVO, ExpeditionResultVO expeditionResultVO, bool isEvent)
        {
            // Only stores the data; all display work waits for onBeforeEnter and onEnterComplete.
            _questVO = questVO;
            _isEvent = isEvent;

            // 遠征結果
            _expeditionResultVO = expeditionResultVO;
        }
        #endregion

        #region ===== protected method =====
        // UnitGO にキャラ詳細を入れる
        protected virtual void SetPartyUnitInfo()
        {
            // 全てのユーザー情報を設定する
            foreach (var levelUpResultUnitVO in _expeditionResultVO.levelUpResultUnitVOs)
            {
                // 所持ユニット(プレイヤー・フレンド)情報
                UnitVO unitVO = levelUpResultUnitVO.unitVO;

                // プレイヤーがパーティーにいない場合
                if (unitVO.current_party_index == 0) continue;

                // current_party_index counts from 1, so index 3 maps to _partyUnitGOs[2]; units
                // with index 0 were skipped above. The face texture comes from the map because
                // BuildLoadAsseBundleNameList queued that path.
                ExpeditionResultUnitsItem expeditionResultUnits = _partyUnitGOs[unitVO.current_party_index - 1].GetComponent<ExpeditionResultUnitsItem>();
                _expeditionResultUnitsItemList.Add(expeditionResultUnits);

                // ユニットの詳細を表示
                expeditionResultUnits.SetVisibleUnitInfoWrapper(true);

                expeditionResultUnits.onClickCallBack = OnClickExpeditionResultUnitItemCallBack;
                expeditionResultUnits.onLevelUpCallBack = OnLevelUpCallBack;

                // 全員初期化
                expeditionResultUnits.Initialize(levelUpResultUnitVO, assetBundleNameToAssetMap[unitVO.face_paper_image_path] as Texture2D);
            }

            // Second pass over every slot: any slot whose item still has no levelUpResultUnitVO
            // gets its info hidden, so empty party slots show nothing.
            var targetUnitGOs = _partyUnitGOs.Select(go => go.GetComponent<ExpeditionResultUnitsItem>());

            // 対象のユーザ表示
            foreach (var expeditionResultUnits in targetUnitGOs)
            {
                // プレイヤー情報がないところは消す
                if (expeditionResultUnits.levelUpResultUnitVO == null)
                {
                    expeditionResultUnits.SetVisibleUnitInfoWrapper(false);
                }
            }
        }

        #endregion

        #region ===== public method =====
        /// <summary>
        /// Queues two images per unit: the paper image used by SetPartyUnitInfo and the icon used
        /// by the level-up window.
        /// </summary>
        public void BuildLoadAsseBundleNameList(ExpeditionResultVO expeditionResultVO)
        {
            // レベルアップの結果のプレイヤー画像を読み込む
            foreach (var levelUpResultUnitVO in expeditionResultVO.levelUpResultUnitVOs)
            {
                loadAssetBundleNameList.Add(levelUpResultUnitVO.unitVO.face_paper_image_path);
                loadAssetBundleNameList.Add(levelUpResultUnitVO.unitVO.face_icon_image_path);
            }
        }

        /// <summary>
        /// Each unit item calls this when it levels up; each call plays the SE and adds one text
        /// row under the scroll content, and rows build up until Dispose destroys them.
        /// </summary>
        public virtual void OnLevelUpCallBack(string msg)
        {
            // SE再生.
            levelUpSE.PlaySE();

            // ScrollViewListを疑似作成
            var go = Transform.Instantiate(_onLevelUpTextsListItemPrefab).transform;

            // テキストだけ挿入する
            go.FindDeep("Text").GetComponent<Text>().text = msg;

            // 親でいれておけばScrollViewとして連動する
            go.SetParent(_onLevelUpScrollViewContentGO.transform, false);
        }
        #endregion

        #region ===== event =====
        // ユニットがクリックされた時に呼び出される
        public void OnClickExpeditionResultUnitItemCallBack(LevelUpResultUnitVO levelUpResultUnitVO)
        {
            // Levelupループ処理中ならOnClick呼出し
            if (_tweenState != TweenState.ANIMATION_END) 
            {
                // While the animation runs, a unit tap acts like a full-screen tap, which can skip
                // the cut-in.
                OnClick();
                return;
            }

            // Levelupループ処理後はレベルアップウィンドウを開く
            var result = Instantiate(_levelUpWindowPrefab).GetComponent<LevelUpWindow>();

            // The face icon was queued in BuildLoadAsseBundleNameList, so it is already in
            // assetBundleNameToAssetMap.
            result.Initialize(levelUpResultUnitVO.unitVO,
                              levelUpResultUnitVO.levelup_times,
                              levelUpResultUnitVO.diffDetailsStatusesVO,
                              levelUpResultUnitVO.learnedActiveAbilityVOs,
                              levelUpResultUnitVO.learnedPassiveAbilityVOs,
                              levelUpResultUnitVO.learnedHeroinePassiveAbilityVOs,
                              assetBundleNameToAssetMap[levelUpResultUnitVO.unitVO.face_icon_image_path] as Texture2D);

            WindowManager.OpenWithModal(result, true);
        }

        /// <summary>
        /// Only the EXP_CUTIN phase reacts: completing the cut-in chain jumps the label into place
        /// and moves on. During RANK_ADD and ANIMATION_END the tap does nothing.
        /// </summary>
        public void OnClick()
        {
            switch (_tweenState)
            {
                case TweenState.EXP_CUTIN: _expCutinTweenChain.complete(); break;
            }
        }

        /// <summary>
        /// Event results return to the event quest scene; otherwise the scene returns to the quest
        /// list of the quest's npc_code, and with no _questVO nothing happens.
        /// </summary>
        public void OnClickCloseButton()
        {
            if (_isEvent)
            {
                EventQuestSceneController.Load(true);
                return;
            }

            if (_questVO != null)
            {
                // クエスト画面に飛ばす
                QuestSceneController.Load(_questVO.npc_code);
            }
        }

        /// <summary>
        /// Only the first unit with player_unit_flg set and levelup_times above 0 is checked; if
        /// there is none, IsLearnedAbilities gets null and no dialog opens.
        /// </summary>
        void OpenLearnedAbilitiesDialog()
        {
            if (_expeditionResultVO == null) return;

            LevelUpResultUnitVO levelUpResultUnitVO = null;
            foreach (var vo in _expeditionResultVO.levelUpResultUnitVOs)
            {
                if (vo.unitVO.player_unit_flg && vo.levelup_times > 0)
                {
                    levelUpResultUnitVO = vo;
                    break;
                }
            }

            if (!IsLearnedAbilities(levelUpResultUnitVO)) return;

            var d = LearnedAbilitiesDialog.Build(_learnedAbilitiesDialogPrefab, levelUpResultUnitVO);

            WindowManager.OpenWithModal(d, true);
        }

        /// <summary>
        /// Counts non-null active and passive abilities, plus heroine passives whose kind appears
        /// in App.core.passiveAbilityVOs. For example, 0 active, 0 passive and one heroine passive
        /// of an unknown kind gives a count of 0, so the result is false.
        /// </summary>
        bool IsLearnedAbilities(LevelUpResultUnitVO unitVO)
        {
            if (unitVO == null) return false;

            var count = 0;

            count += unitVO.learnedActiveAbilityVOs.FindAll(vo => vo != null).Count;
            count += unitVO.learnedPassiveAbilityVOs.FindAll(vo => vo != null).Count;

            var alreadyCounted = new List<int>();

            foreach (var ability in unitVO.learnedHeroinePassiveAbilityVOs)
            {
                if (ability == null) continue;
                if (alreadyCounted.Contains(ability.kind)) continue;

                var targetVO = App.core.passiveAbilityVOs.FirstOrDefault(a => a.kind == ability.kind);
                if (targetVO == null) continue;

                ++count;
            }

            return count != 0 ? true : false;
        }
        #endregion

        #region ===== Override =====
        protected override void OnQuitCompleteLocal()
        {
            // 処理終了時にリセット
            Dispose();
        }

        /// <summary>
        /// Drops the data, resets the counter to 0, completes any chain still running and removes
        /// the level-up rows, so the next entry starts clean.
        /// </summary>
        public override void Dispose()
        {
            _questVO = null;
            _expeditionResultVO = null;
            _exp.Value = 0;

            if (_allTweenChain != null && _allTweenChain.state != GoTweenState.Complete)
            {
                _allTweenChain.complete();
                _allTweenChain = null;
            }
            if (_expCutinTweenChain != null && _expCutinTweenChain.state != GoTweenState.Complete)
            {
                _expCutinTweenChain.complete();
                _expCutinTweenChain = null;
            }
            if (_expAddTweenChain != null && _expAddTweenChain.state != GoTweenState.Complete)
            {
                _expAddTweenChain.complete();
                _expAddTweenChain = null;
            }
            _expeditionResultUnitsItemList.Clear();

            // 表示レベルアップ情報削除する.
            foreach (Transform s in _onLevelUpScrollViewContentGO.transform) Destroy(s.gameObject);


            base.Dispose();
        }
        #endregion


        #region ===== Tween =====
        /// <summary>
        /// The outer chain plays the cut-in chain and then the exp-add chain in order. Each inner
        /// chain's completion handler moves _tweenState forward, and OnClick relies on
        /// _expCutinTweenChain being kept in a field.
        /// </summary>
        void StartTween()
        {
            // チェインつくった
            _allTweenChain = new GoTweenChain()
                            .appendDelay(0f);

            _tweenState = TweenState.EXP_CUTIN;
            // exp演出チェイン
            _expCutinTweenChain = new GoTweenChain();
            // The cut-in tween starts 0.2s into the flow and lasts 0.2s, followed by a 0.25s
            // pause, so without a tap this phase takes about 0.65s.
            _expCutinTweenChain
                .append(new GoTweenFlow()
                        .insert(0.2f, CreateCutInTween(_expAnchoredPosX)))
                .appendDelay(0.25f)
                .setOnCompleteHandler(tween => _tweenState = TweenState.RANK_ADD);

            // チェインに追加
            _allTweenChain.append(_expCutinTweenChain);

            // exp加算チェイン
            _expAddTweenChain = new GoTweenChain();
            // Every tween is inserted at time 0, so the total counter and all unit exp bars run
            // together for 1.0s.
            var expAddTween = new GoTweenFlow()
                                .insert(0f, CreateExpTween(_questVO.reward_exp));

            foreach (var i in _expeditionResultUnitsItemList)
            {
                // Units flagged with showMeritExpText animate their merit exp text instead of the
                // plain exp tween.
                if (i.showMeritExpText)
                {
                    expAddTween.insert(0f, i.GetMeritExpTween(1.0f));
                }
                else
                {
                    expAddTween.insert(0f, i.GetExpTween(1.0f));
                }
            }

            // When counting ends, unit taps open level-up windows, the close button appears and
            // the learned-abilities check runs.
            _expAddTweenChain.append(expAddTween)
                             .setOnCompleteHandler(tween => { _tweenState = TweenState.ANIMATION_END; _closeButton.SetActive(true); OpenLearnedAbilitiesDialog(); });

            // チェインに追加
            _allTweenChain.append(_expAddTweenChain);

            _allTweenChain.autoRemoveOnComplete = true;
            _allTweenChain.play();
        }

        /// <summary>
        /// Sets the value to the right edge first so the tween always starts off screen, then
        /// tweens "Value" to 0 over 0.2s.
        /// </summary>
        GoTween CreateCutInTween(ReactiveProperty<float> targetReactiveProperty)
        {
            targetReactiveProperty.Value = RIGHT_EDGE_ANCHORED_POS_X;

            return new GoTween(targetReactiveProperty, 0.2f, new GoTweenConfig().floatProp("Value", 0));
        }

        GoTween CreateCutOutTween(ReactiveProperty<float> targetReactiveProperty)
        {
            targetReactiveProperty.Value = 0;

            return new GoTween(targetReactiveProperty, 0.2f, new GoTweenConfig().floatProp("Value", -RIGHT_EDGE_ANCHORED_POS_X));
        }

        /// <summary>
        /// Tweens _exp from its current value, 0 after a reset, up to toNum over 1.0s, and plays
        /// the scene's SE once when the tween starts.
        /// </summary>
        GoTween CreateExpTween(int toNum)
        {
            return new GoTween(_exp, 1.0f, new GoTweenConfig()
                .intProp("Value", toNum)
                .onInit(tween =>
                {
                    _seContainer.PlaySE();
                }));
        }
        #endregion
    }
}
