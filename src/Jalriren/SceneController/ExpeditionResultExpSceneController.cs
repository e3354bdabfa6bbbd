/*
 * Shows the experience stage of the expedition result screen. Before entry it fills in the region
 * and map names and the party slots; after entry it plays one timed sequence: an optional
 * first-clear cut-in, then the rank-exp and exp panels slide in, then rank exp counts up, then
 * total exp and every unit's exp bar count up together. _tweenState records which stage is
 * running, and the full-screen button and unit clicks read it to skip a stage or, at the end, open
 * a growth window. Initialize must be called before entry, and BuildLoadAsseBundleNameList must
 * have added the face images that are looked up later in assetBundleNameToAssetMap.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Jalriren.Core;
using Jalriren.UI;
using Jalriren.UI.Shader;
using Jalriren.VO;
using Scenes.ExpeditionMenu.Result;
using Jalriren.Sound;
using UniRx;

namespace Jalriren.SceneController
{
	public class ExpeditionResultExpSceneController : SceneControllerBase
	{
		/// <summary>
		/// Off-screen x used for the panels: a cut-in moves anchoredPosition.x from 640 to 0, and a
		/// cut-out moves it from 0 to -640.
		/// </summary>
		private const float RIGHT_EDGE_ANCHORED_POS_X = 640f;
		
		/// <summary>
		/// Stage codes for _tweenState, in playback order. Its default of 0 is FIRST_CLEAR_CUTIN,
		/// so clicks before StartTween runs do nothing.
		/// </summary>
		private const int FIRST_CLEAR_CUTIN = 0;
		private const int EXP_CUTIN = 1;
		private const int RANK_ADD = 2;
		private const int EXP_ADD = 3;
		private const int ANIMATION_END = 4;
		
		/// <summary>
		/// -1 means not a matching expedition, which shows the friend slot. The value is also
		/// handed on to the drop scene.
		/// </summary>
		protected int _matchingId;

		[SerializeField]
		private GameObject _levelUpWindowPrefab;

		[SerializeField]
		private GameObject _learnedAbilitiesDialogPrefab;
		
		[SerializeField]
		private GameObject _onLevelUpTextsListItemPrefab;
		
		[SerializeField]
		private GameObject _onLevelUpScrollViewContentGO;
		
		[SerializeField]
		private Button _fullScreenButton;
		
		[SerializeField]
		private Text _regionNameText;
		
		[SerializeField]
		private Text _mapNameText;
		
		/// <summary>
		/// Indexed by current_party_index - 1. The fourth element is the slot that is shown or
		/// hidden depending on _matchingId.
		/// </summary>
		[SerializeField]
		protected GameObject[] _partyUnitGOs;
		
		[SerializeField]
		protected GameObject _friendUnitGO;
		
		[SerializeField]
		protected GameObject _friendTagGO;
		
		[SerializeField]
		private Text _addedPointText;
		
		[SerializeField]
		private RectTransform _firstClearRT;
		
		[SerializeField]
		private UIBright _firstClearUIBright;
		
		[SerializeField]
		private RectTransform _rankExpRT;
		
		[SerializeField]
		private RectTransform _expRT;
		
		[SerializeField]
		private Text _rankExpText;
		
		[SerializeField]
		private Text _expText;

		[SerializeField]
		private GameObject _nextButtonGO;

		[SerializeField]
		private GameObject _openAreaPrefab;
		
		[SerializeField]
		protected SEContainer levelUpSE;
		
		[SerializeField]
		private SEContainer firstClearSE;
		
		protected ExpeditionResultVO _expeditionResultVO;

		/// <summary>
		/// Filled in SetPartyUnitInfo, animated in StartTween's exp stage and cleared in Dispose.
		/// </summary>
		protected List<ExpeditionResultUnitsItem> _expeditionResultUnitsItemList = new List<ExpeditionResultUnitsItem>();

		private GoTweenChain _allTweenChain;
		
		private GoTweenChain _firstClearCutinTweenChain;
		
		private GoTweenChain _expCutinTweenChain;
		
		private GoTweenChain _rankAddTweenChain;
		
		private GoTweenChain _expAddTweenChain;
		
		/// <summary>
		/// Moved forward by each chain's complete handler, and read by OnClick and the unit click
		/// callback.
		/// </summary>
		private int _tweenState;
		
		/// <summary>
		/// Tweened through their "Value" property, and the Awake subscriptions push each change
		/// into a RectTransform x or a Text.
		/// </summary>
		private ReactiveProperty<float> _firstClearAnchoredPosX = new ReactiveProperty<float>();
		
		private ReactiveProperty<float> _rankExpAnchoredPosX = new ReactiveProperty<float>();
		
		private ReactiveProperty<float> _expAnchoredPosX = new ReactiveProperty<float>();
		
		private ReactiveProperty<int> _rankExp = new ReactiveProperty<int>(0);
		
		private ReactiveProperty<int> _exp = new ReactiveProperty<int>(0);
		
		/// <summary>
		/// The scene's own SE, played when each count-up tween starts.
		/// </summary>
		private SEContainer _seContainer;

		public override string sceneName
		{
			get { return "ExpeditionResultExp"; }
		}

		public override string bgmName
		{
			get { return bgmContinued; }
		}

		public override DisplayType displayType
		{
			get { return DisplayType.Fullscreen; }
		}

		protected override void Awake()
		{
			base.Awake();
			_seContainer = GetComponent<SEContainer>();

			_fullScreenButton.onClick.AddListener(OnClick);
			
			// Only x is driven, and the current y is kept.
			_firstClearAnchoredPosX.Subscribe(a => _firstClearRT.anchoredPosition = new Vector2(a, _firstClearRT.anchoredPosition.y));
			_rankExpAnchoredPosX.Subscribe(a => _rankExpRT.anchoredPosition = new Vector2(a, _rankExpRT.anchoredPosition.y));
			_expAnchoredPosX.Subscribe(a => _expRT.anchoredPosition = new Vector2(a, _expRT.anchoredPosition.y));
			
			_rankExp.SubscribeToText(_rankExpText);
			_exp.SubscribeToText(_expText);
			
			// 共通で入場前に調整すべき部分
			onBeforeEnter += () =>
			{
				_nextButtonGO.SetActive(false);
				// Parks all three panels at the right edge so they are off screen before the first
				// cut-in.
				const float a = RIGHT_EDGE_ANCHORED_POS_X;
				_expAnchoredPosX.Value = a;
				_rankExpAnchoredPosX.Value = a;
				_firstClearAnchoredPosX.Value = a;
			
				_regionNameText.text = _expeditionResultVO.region_name;
				_mapNameText.text = _expeditionResultVO.map_name;
				SetPartyUnitInfo();
				
				// passiveProxyのリストをとっておかないと獲得能力が見れない
				App.proxy.passiveProxy.LoadPassives(() => { });
			};
			
			// The animation starts only after the entry transition has finished.
			onEnterComplete += StartTween;
		}
		
		/// <summary>
		/// Must be called before entry, because onBeforeEnter and SetPartyUnitInfo read
		/// _expeditionResultVO.
		/// </summary>
		public void Initialize(ExpeditionResultVO expeditionResultVO, int matchingId = -1)
		{
			_expeditionResultVO = expeditionResultVO;
			_matchingId = matchingId;
		}
		
		protected virtual void SetPartyUnitInfo()
		{
			foreach(var levelUpResultUnitVO in _expeditionResultVO.levelUpResultUnitVOs)
			{
				var unitVO = levelUpResultUnitVO.unitVO;
				// A unit with index 0 has no party slot and is skipped. Index 1 maps to
				// _partyUnitGOs[0].
				if (unitVO.current_party_index == 0) continue;
				
				var expeditionResultUnitsItem = _partyUnitGOs[unitVO.current_party_index - 1].GetComponent<ExpeditionResultUnitsItem>();
				_expeditionResultUnitsItemList.Add(expeditionResultUnitsItem);
				expeditionResultUnitsItem.SetVisibleUnitInfoWrapper(true);
				expeditionResultUnitsItem.onClickCallBack = OnClickExpeditionResultUnitItemCallBack;
				expeditionResultUnitsItem.onLevelUpCallBack = OnLevelUpCallBack;
				// The face paper image must already be in assetBundleNameToAssetMap, or the lookup
				// throws.
				expeditionResultUnitsItem.Initialize(levelUpResultUnitVO, (Texture2D)assetBundleNameToAssetMap[unitVO.face_paper_image_path]);
			}

			// Slots whose item still has no levelUpResultUnitVO hide their unit info.
			foreach (var unitsItem in _partyUnitGOs.Select(go => go.GetComponent<ExpeditionResultUnitsItem>()))
			{
				if (unitsItem.levelUpResultUnitVO == null)
				{
					unitsItem.SetVisibleUnitInfoWrapper(false);
				}
			}

			// 野良の場合フレンドを表示する
			if (_matchingId == -1)
			{
				// Every non-own field unit is written into the one friend slot, so with several
				// units the last one wins.
				App.core.fieldPartyUnitVOs.Where(unitVO => unitVO.isOwn == false).ForEach(unitVO =>
				{
					_friendUnitGO.GetComponent<PartyUnitInfo>().SetData(unitVO, (Texture2D)assetBundleNameToAssetMap[unitVO.face_paper_image_path]);
				});

				_friendUnitGO.SetActive(true);
				// マッチングの場合、リストの最後にある4人目の表示を消す
				_partyUnitGOs[3].SetActive(true);
				_friendTagGO.SetActive(_expeditionResultVO.rental_owner_is_friend);
			}
			else
			{
				_friendUnitGO.SetActive(false);
				_partyUnitGOs[3].SetActive(false);
			}
		}
		
		/// <summary>
		/// Each level-up message plays the level-up SE and adds one list item. Dispose destroys
		/// these items.
		/// </summary>
		public virtual void OnLevelUpCallBack(string msg)
		{
			levelUpSE.PlaySE();
			var transform = Instantiate(_onLevelUpTextsListItemPrefab).transform;
			transform.FindDeep("Text").GetComponent<Text>().text = msg;
			// Passing false keeps the prefab's local layout under the scroll content.
			transform.SetParent(_onLevelUpScrollViewContentGO.transform, false);
		}
		
		public void OnClickExpeditionResultUnitItemCallBack(LevelUpResultUnitVO levelUpResultUnitVO)
		{
			// Until the animation ends, tapping a unit acts like a full-screen tap and skips the
			// current stage.
			if (_tweenState != ANIMATION_END)
			{
				OnClick();
				return;
			}
			// 成長ウインドウ生成
			var levelUpWindow = Instantiate(_levelUpWindowPrefab).GetComponent<LevelUpWindow>();
			levelUpWindow.Initialize(levelUpResultUnitVO.unitVO, levelUpResultUnitVO.levelup_times, levelUpResultUnitVO.diffDetailsStatusesVO,
                levelUpResultUnitVO.learnedActiveAbilityVOs, levelUpResultUnitVO.learnedPassiveAbilityVOs, levelUpResultUnitVO.learnedHeroinePassiveAbilityVOs,
                (Texture2D)assetBundleNameToAssetMap[levelUpResultUnitVO.unitVO.face_icon_image_path]);
			WindowManager.OpenWithModal(levelUpWindow);
		}
		
		protected override void OnQuitCompleteLocal()
		{
			Dispose();
		}
		
		private void StartTween()
		{
			// A new chain is built on each entry and waits 1 second before anything plays.
			_allTweenChain = new GoTweenChain();
			_allTweenChain.appendDelay(1.0f);
			
			// The first-clear cut-in runs only when the reward was achieved and the bonus is above
			// 0. Otherwise the state jumps straight to EXP_CUTIN.
			if (_expeditionResultVO.is_achieve_reward && _expeditionResultVO.first_achievement_point_bonus > 0)
			{
				firstClearSE.PlaySE();
				_tweenState = FIRST_CLEAR_CUTIN;
				_addedPointText.text = "x" + _expeditionResultVO.first_achievement_point_bonus;
				_firstClearCutinTweenChain = new GoTweenChain();
				// The cut-out tween is created first because creating it sets the value to 0, and
				// CreateCutInTween then resets it to 640. In the other order the panel would sit
				// at 0, on screen, before its cut-in.
				var firstClearCutOutTween = CreateCutOutTween(_firstClearAnchoredPosX);
				_firstClearCutinTweenChain.append(CreateCutInTween(_firstClearAnchoredPosX));
				_firstClearCutinTweenChain.append(_firstClearUIBright.GetBrightTween());
				_firstClearCutinTweenChain.appendDelay(1.0f);
				_firstClearCutinTweenChain.append(firstClearCutOutTween);
				_firstClearCutinTweenChain.setOnCompleteHandler(tween =>
				{
					_tweenState = EXP_CUTIN;
				});
				_allTweenChain.append(_firstClearCutinTweenChain);
			}
			else
			{
				_tweenState = EXP_CUTIN;
			}
			
			// Rank exp slides in at 0s and exp at 0.2s, each taking 0.2s. The flow therefore lasts
			// 0.4s and is followed by a 0.25s pause.
			_expCutinTweenChain = new GoTweenChain();
			var concurrentCutInTweenChain = new GoTweenFlow();
			concurrentCutInTweenChain.insert(0.0f, CreateCutInTween(_rankExpAnchoredPosX));
			concurrentCutInTweenChain.insert(0.2f, CreateCutInTween(_expAnchoredPosX));
			_expCutinTweenChain.append(concurrentCutInTweenChain);
			_expCutinTweenChain.appendDelay(0.25f);
			_expCutinTweenChain.setOnCompleteHandler(tween =>
			{
				_tweenState = RANK_ADD;
			});
			_allTweenChain.append(_expCutinTweenChain);

			_rankAddTweenChain = new GoTweenChain();
			// Counts _rankExp up to rank_exp over 1 second.
			_rankAddTweenChain.append(CreateRankExpTween(_expeditionResultVO.rank_exp));
			_rankAddTweenChain.setOnCompleteHandler(tween =>
			{
				_tweenState = EXP_ADD;
			});
			_allTweenChain.append(_rankAddTweenChain);
			
			_expAddTweenChain = new GoTweenChain();
			var concurrentExpTweenChain = new GoTweenFlow();
			concurrentExpTweenChain.insert(0.0f, CreateExpTween(_expeditionResultVO.exp));
			// Each loop item is a unit item, not a tween. Every unit's bar starts at 0s with a
			// 1-second duration, alongside the total exp count.
			foreach (var tween in _expeditionResultUnitsItemList)
			{
				if (tween.showMeritExpText)
				{
					concurrentExpTweenChain.insert(0.0f, tween.GetMeritExpTween(1.0f));
				}
				else
				{
					concurrentExpTweenChain.insert(0.0f, tween.GetExpTween(1.0f));
				}
			}
				
			_expAddTweenChain.append(concurrentExpTweenChain);
			// The last stage enables further unit clicks, shows the next button and may open the
			// learned-abilities dialog.
			_expAddTweenChain.setOnCompleteHandler(tween =>
			{
				_tweenState = ANIMATION_END;
				_nextButtonGO.SetActive(true);
				OpenLearnedAbilitiesDialog();
			});
			_allTweenChain.append(_expAddTweenChain);
			
			_allTweenChain.play();
		}
		
		public void OnClick()
		{
			// Only the EXP_CUTIN and RANK_ADD stages can be completed early. ANIMATION_END has no
			// case, so taps after the end do nothing.
			switch (_tweenState)
			{
				case FIRST_CLEAR_CUTIN:
					//何もしない。
					break;
				case EXP_CUTIN:
					_expCutinTweenChain.complete();
					break;
				case RANK_ADD:
					_rankAddTweenChain.complete();
					break;
				case EXP_ADD:
					//何もしない。
					break;
			}
		}

		// 次画面へ遷移
		public void OnClickNextButton()
		{
			// The first callback builds the drop scene's asset list from time_attack. The second
			// hands it the result and _matchingId.
			SceneLoader.Instance.LoadSceneAsync("ExpeditionResultDrop", scene =>
			{
				var dropScene = scene as ExpeditionResultDropSceneController;
				dropScene.BuildLoadAsseBundleNameList(_expeditionResultVO.time_attack);
			},
			scene => {
				var dropScene = scene as ExpeditionResultDropSceneController;
				dropScene.Initialize(_expeditionResultVO, _matchingId, false);
			});
		}

		// 獲得能力ウィンドウ表示
		private void OpenLearnedAbilitiesDialog()
		{
			// Only the first player unit that levelled up at least once is considered, and the
			// dialog is built for that unit alone.
			LevelUpResultUnitVO unitVO = null;
			foreach (var unit in _expeditionResultVO.levelUpResultUnitVOs)
			{
				if (unit.unitVO.player_unit_flg && unit.levelup_times > 0)
				{
					unitVO = unit;
					break;
				}
			}
			
			if (!IsLearnedAbilities(unitVO)) return;
			var dialog = LearnedAbilitiesDialog.Build(_learnedAbilitiesDialogPrefab, unitVO);
			WindowManager.OpenWithModal(dialog);
		}

		// 能力習得したかどうか
		private bool IsLearnedAbilities(LevelUpResultUnitVO unitVO)
		{
			// Non-null active and passive abilities count directly. A heroine passive counts only
			// when App.core.passiveAbilityVOs holds a passive of the same kind.
			if (unitVO == null) return false;
			
			var count = 0;
			count += unitVO.learnedActiveAbilityVOs.FindAll(vo => vo != null).Count;
			count += unitVO.learnedPassiveAbilityVOs.FindAll(vo => vo != null).Count;

			var kindList = new List<int>();
			foreach (var ability in unitVO.learnedHeroinePassiveAbilityVOs)
			{
				if (ability == null) continue;
				
				if (kindList.Contains(ability.kind)) continue;
				
				var abilityVO = App.core.passiveAbilityVOs.FirstOrDefault(a => a.kind == ability.kind);
				if (abilityVO == null) continue;
				
				count += 1;
			}
			// True when at least one ability was counted.
			return count != 0;
		}
		
		public override void Dispose()
		{
			// Each chain that is still running is completed and then set to null, so later clicks
			// cannot act on a disposed chain.
			if (_allTweenChain != null && _allTweenChain.state != GoTweenState.Complete)
			{
				_allTweenChain.complete();
				_allTweenChain = null;
			}

			if (_firstClearCutinTweenChain != null && _firstClearCutinTweenChain.state != GoTweenState.Complete)
			{
				_firstClearCutinTweenChain.complete();
				_firstClearCutinTweenChain = null;
			}

			if (_expCutinTweenChain != null && _expCutinTweenChain.state != GoTweenState.Complete)
			{
				_expCutinTweenChain.complete();
				_expCutinTweenChain = null;
			}

			if (_rankAddTweenChain != null && _rankAddTweenChain.state != GoTweenState.Complete)
			{
				_rankAddTweenChain.complete();
				_rankAddTweenChain = null;
			}

			if (_expAddTweenChain != null && _expAddTweenChain.state != GoTweenState.Complete)
			{
				_expAddTweenChain.complete();
				_expAddTweenChain = null;
			}
			
			// Resetting the unit list, level-up texts and counters lets the next entry start empty
			// and count up from 0.
			_expeditionResultUnitsItemList.Clear();
			foreach (Transform child in _onLevelUpScrollViewContentGO.transform)
			{
				Destroy(child.gameObject);
			}
			_rankExp.Value = 0;
			_exp.Value = 0;
			base.Dispose();
		}

		/// <summary>
		/// Adds the paper and icon image of each result unit, plus the paper image of each non-own
		/// field unit used by the friend slot.
		/// </summary>
		public void BuildLoadAsseBundleNameList(ExpeditionResultVO expeditionResultVO)
		{
			foreach (var levelUpResultUnitVO in expeditionResultVO.levelUpResultUnitVOs)
			{
				loadAssetBundleNameList.Add(levelUpResultUnitVO.unitVO.face_paper_image_path);
				loadAssetBundleNameList.Add(levelUpResultUnitVO.unitVO.face_icon_image_path);
			}
		        
			App.core.fieldPartyUnitVOs.Where(unitVO => unitVO.isOwn == false).ForEach(unitVO =>
			{
				loadAssetBundleNameList.Add(unitVO.face_paper_image_path);
			});
		}

		/// <summary>
		/// The start value is set when the tween is created, not when it plays. This is why
		/// StartTween's creation order matters.
		/// </summary>
		private GoTween CreateCutInTween(ReactiveProperty<float> targetReactiveProperty)
		{
			targetReactiveProperty.Value = RIGHT_EDGE_ANCHORED_POS_X;
			var goTweenConfig = new GoTweenConfig();
			goTweenConfig.floatProp("Value", 0.0f);
			return new GoTween(targetReactiveProperty, 0.2f, goTweenConfig);
		}

		private GoTween CreateCutOutTween(ReactiveProperty<float> targetReactiveProperty)
		{
			targetReactiveProperty.Value = 0.0f;
			var goTweenConfig = new GoTweenConfig();
			goTweenConfig.floatProp("Value", -RIGHT_EDGE_ANCHORED_POS_X);
			return new GoTween(targetReactiveProperty, 0.2f, goTweenConfig);
		}
		
		/// <summary>
		/// onInit plays the SE when the tween starts. The tween counts from the current value,
		/// which is 0 after Dispose; for example, toNum 120 shows 0 rising to 120 over 1 second.
		/// </summary>
		private GoTween CreateRankExpTween(int toNum)
		{
			var goTweenConfig = new GoTweenConfig();
			goTweenConfig.intProp("Value", toNum);
			goTweenConfig.onInit(tween => { _seContainer.PlaySE(); });
			return new GoTween(_rankExp, 1.0f, goTweenConfig);
		}
		
		private GoTween CreateExpTween(int toNum)
		{
			var goTweenConfig = new GoTweenConfig();
			goTweenConfig.intProp("Value", toNum);
			goTweenConfig.onInit(tween => { _seContainer.PlaySE(); });
			return new GoTween(_exp, 1.0f, goTweenConfig);
		}
	}
}
