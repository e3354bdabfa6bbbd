/*
 * Plays the chain summon sequence: Initialize builds a fresh chain animation, and callbacks from
 * the animator's ObservableStateMachineTrigger move it from the falling chain to the unit reveal.
 * Units are then revealed one at a time through _playIndex, from assets whose names
 * BuildLoadAsseBundleNameList registered. A unit flagged is_summon_new whose face has not yet
 * appeared stops and waits for a tap on the result area, while any other unit advances on a
 * half-second timer. After the last unit, or a second skip press, the SummonResult scene loads
 * with the same gacha result, and Dispose, run on quit, tears down objects, tweens and listeners.
 */
using System;
using System.Collections.Generic;
using Jalriren.Core;
using Jalriren.UI;
using Jalriren.VO;
using UniLinq;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using UnityEngine.UI;

namespace Jalriren.SceneController
{
    public class ChainSummonSceneController : SceneControllerBase
    {
        /// <summary>
        /// Members used below are turned into animator state names with ToString(), so renaming one
        /// breaks the match with the chain animation's states.
        /// </summary>
        public enum State
        {
            IdleChain,
            Falling,
            FlashEnd,
            RarityPoint,
            PopShikihime,
            ChainPoint,
        }

        public enum StateLot
        {
            Idle,
            Playing,
            Flashing,
        }

        /*
         *@brief チェーンアニメーションのプレハブ
         */
        [SerializeField] private GameObject _chainAnimationPrefab;

        /*
         *@brief 召喚演出の背景のプレハブ、レアリティ分一致
         */
        [SerializeField] private GameObject[] _resultBackGroundAnimationPrefab;

        /*
         *@brief 召喚演出、ユニット情報のプレハブ
         */
        [SerializeField] private GameObject _summonUnitInfoPrefab;

        /*
         *@brief SE
         */
        [SerializeField] private Sound.SEContainer _seContainer;
        /// <summary>
        /// Played for units that do not stop the reveal; _seContainer instead plays a rarity-named
        /// clip for units that do.
        /// </summary>
        [SerializeField] private Sound.SEContainer _getItemSeContainer;

        private GameObject _summonAnimation;
        private GameObject _chainAnimationArea;
        private GameObject _unitFaceSceneGO;
        private GameObject _summonUnitInfoGO;
        private GameObject _resultUnitGO;
        private GameObject _backGroundAnimationGO;
        private GameObject _lotteryAnimationGO;
        private GameObject _skipButtonGO;
        private Animator _animator;
        private Animator _lotteryAnimator;
        private List<UnitVO> _unitVOs;
        private GachaResultVO _gachaResultVO;
        private GameObject _summonChainAnimationGO;
        /// <summary>
        /// Index of the next unit to reveal; PlayUnitEnterAnimation advances it after each reveal,
        /// so it is one past the unit on screen.
        /// </summary>
        private int _playIndex;
        /// <summary>
        /// Highest rarity in the current result; it picks the background prefab at index _maxRarity
        /// - 1 and is sent to the animator as chain_rarity.
        /// </summary>
        private int _maxRarity = 1;
        /// <summary>
        /// Set once units start appearing; it switches the skip button from jumping ahead to
        /// leaving for the result scene.
        /// </summary>
        private bool _isPopingUnits;
        /// <summary>
        /// Face names already revealed in this run; a later unit with the same face does not stop
        /// the reveal. Only Dispose clears it.
        /// </summary>
        private List<string> _displayedUnitFaceNames = new List<string>();
        /// <summary>
        /// Running enter and exit tweens, kept so Dispose can complete and destroy any still
        /// playing.
        /// </summary>
        private List<GoTweenChain> _enterChains = new List<GoTweenChain>();
        private List<GoTweenFlow> _exitChains = new List<GoTweenFlow>();

        public override string sceneName
        {
            get { return "ChainSummon"; }
        }

        public override string bgmName
        {
            get { return "summon"; }
        }

        public override DisplayType displayType
        {
            get { return DisplayType.Fullscreen; }
        }

        protected override void Awake()
        {
            base.Awake();

            _chainAnimationArea = this.transform.FindDeep("ChainAnimation");
            _summonAnimation = this.transform.FindDeep("SummonAnimation");

            _summonAnimation.SetActive(true);
            
            _unitFaceSceneGO = this.transform.FindDeep("UnitFaceScene");
            _resultUnitGO = this.transform.FindDeep("ResultUnit");
            _skipButtonGO = this.transform.FindDeep("SkipButton");
            
        }

        /// <summary>
        /// Expects rarities of 1 or higher, with the highest within the background prefab array,
        /// since that rarity minus one is used as an index.
        /// </summary>
        public void Initialize(GachaResultVO gachaResultVO)
        {
            _playIndex = 0;
            _isPopingUnits = false;

            // The start listener is added on every call and removed in Dispose, so Dispose must
            // run between two Initialize calls or OnClickStart would be attached twice.
            _chainAnimationArea.GetComponent<Button>().onClick.AddListener(OnClickStart);

            _summonChainAnimationGO = Instantiate(_chainAnimationPrefab); // チェーンアニメーションオブジェクトは毎回作る。
            _summonChainAnimationGO.transform.SetParent(_chainAnimationArea.transform, false);
            _animator = _summonChainAnimationGO.GetComponent<Animator>();
            
            _skipButtonGO.SetActive(true);

            _gachaResultVO = gachaResultVO;
            _unitVOs = gachaResultVO.receiveUnitVOList;
            
            _resultUnitGO.SetActive(false);
            // Example: rarities 2, 5 and 3 give 5, so background prefab index 4 is used.
            _maxRarity = _unitVOs.Select(unitVO => unitVO.rarity).Max();
            
            PlayAnimation();
        }

        public void onClickSkipButton()
        {
			// Once units are popping, a second press silences all SE and goes straight to the
			// result scene; the first press instead jumps the animator to ChainPoint and takes the
			// same steps as the PopShikihime callback.
			if (_isPopingUnits)
			{
                SoundManager.Instance.sePlayer.StopAll();
                loadResult();
            }
            else
			{
                _animator.Play(State.ChainPoint.ToString());
                _isPopingUnits = true;
                setPlayChain(false);
                setPlayRarity();
                PlayUnitEnterAnimation();
            }
        }
        
        /// <summary>
        /// These are the same face_scene_image_path keys PlayUnitEnterAnimation reads from
        /// assetBundleNameToAssetMap, so every unit's path must be registered here first.
        /// </summary>
        public void BuildLoadAsseBundleNameList(List<UnitVO> unitVOs)
        {
            foreach (var unitVO in unitVOs)
            {
                loadAssetBundleNameList.Add(unitVO.face_scene_image_path);
            }
        }
        
        private void PlayAnimation()
        {   
            // Both subscriptions listen to the state machine behaviour on the chain animator
            // created in Initialize.
            ObservableStateMachineTrigger trigger = _animator.GetBehaviour<ObservableStateMachineTrigger>();

            // Fires once: when Falling passes 30% of its normalized time, it waits one second and
            // then passes the max rarity to the animator.
            trigger.OnStateUpdateAsObservable()
                .Where(info => info.StateInfo.IsName(State.Falling.ToString()))
                .Where(info => info.StateInfo.normalizedTime >= 0.3f)
                .First()
                .Delay(TimeSpan.FromSeconds(1))
                .Subscribe(info => { 
                    setPlayRarity(); 
                });
            
            // Starts the reveal when PopShikihime passes 10%; ThrottleFirst drops further updates
            // within one second, so a frame-by-frame state update does not reveal a unit each
            // frame.
            trigger.OnStateUpdateAsObservable()
                .Where(info => info.StateInfo.IsName(State.PopShikihime.ToString()))
                .Where(info => info.StateInfo.normalizedTime >= 0.1f)
                .ThrottleFirst(TimeSpan.FromSeconds(1))
                .Subscribe(info => { 
                    _isPopingUnits = true; 
                    setPlayChain(false); 
                    setPlayRarity();
                    PlayUnitEnterAnimation(); 
                });
        }
        
        private void setPlayRarity()
        {
            _animator.SetInteger("chain_rarity", _maxRarity);
        }
        
        private void setPlayChain(bool isChain)
        {
            _animator.SetBool("is_chain", isChain);
        }
        
        public void PlayUnitEnterAnimation()
        {
            // Rarities are 1-based, so rank 0 is rarity 1.
            var maxRank = _maxRarity - 1;
            var rank = _unitVOs[_playIndex].rarity - 1;

            // The background is created only with the first unit and follows the highest rarity of
            // the whole result, not this unit's.
            if (_playIndex == 0)
            {
                _backGroundAnimationGO = Instantiate(_resultBackGroundAnimationPrefab[maxRank]);
                _backGroundAnimationGO.transform.SetParent(_summonAnimation.transform, false);
            }
            
            // The asset must already be loaded under this unit's path, or the dictionary lookup
            // fails.
            var unitGO = (GameObject)Instantiate(assetBundleNameToAssetMap[_unitVOs[_playIndex].face_scene_image_path]);

            unitGO.transform.SetParent(_unitFaceSceneGO.transform, false);
            PlayUnitEnter(unitGO, IsStopPopUnit(_unitVOs[_playIndex]));
            // Only stopping units get the info panel, which onClickResultUnit destroys before the
            // next unit enters.
            if (IsStopPopUnit(_unitVOs[_playIndex]))
            {				
                _summonUnitInfoGO = Instantiate(_summonUnitInfoPrefab);
				_summonUnitInfoGO.transform.SetParent(_resultUnitGO.transform, false);
                _summonUnitInfoGO.GetComponent<SummonUnitInfo>().SetData(_unitVOs[_playIndex], IsStopPopUnit(_unitVOs[_playIndex]));
            }
            _resultUnitGO.SetActive(true);
           
            // Picks the SE clip by rank: rarity 1 gives summon_bg_c, 2 and 3 give uc, 4 gives r, 5
            // gives sr, and any other value, including out-of-range ones, falls to ur.
            string colorRank = "summon_bg_";
            switch (rank)
            {
                case 0:
                    colorRank += "c";
                    break;
                case 1:
                case 2:
                    colorRank += "uc";
                    break;
                case 3:
                    colorRank += "r";
                    break;
                case 4:
                    colorRank += "sr";
                    break;
                case 5:                      
                case 6:
                case 7:
                case 8:
                case 9:
                case 10:
                case 11:
                    colorRank += "ur";
                    break;
                default:
                    colorRank += "ur";
                    break;
            }
            
            if(IsStopPopUnit(_unitVOs[_playIndex]))
            {
                SoundManager.Instance.StopSE();
                _seContainer.PlaySEByName(colorRank);
            }
            else
            {
                _getItemSeContainer.PlaySE();
            }
			
			// Recorded only after every IsStopPopUnit check above; adding it earlier would make
			// this unit look already shown, so no unit would stop.
			_displayedUnitFaceNames.Add(_unitVOs[_playIndex].face_name);

            _playIndex += 1;
        }

        private bool IsStopPopUnit(UnitVO unitVO)
        {
            // Example: two new copies of one face in one result stop the reveal only on the first.
            return unitVO.is_summon_new && _displayedUnitFaceNames.Contains(unitVO.face_name) == false;
        }

        
        /// <summary>
        /// Advances the reveal: the result button calls it for stopping units and a timer calls it
        /// for all others.
        /// </summary>
        void onClickResultUnit(GameObject unitGO)
        {
            if(unitGO == null)
            {
                return;
            }

            var maxResultNum = _unitVOs.Count - 1;
            
            // _playIndex already points past the unit on screen, so with 3 units: after the first,
            // 2 >= 1 shows the next; after the third, 2 >= 3 fails and the result scene loads.
            if (maxResultNum >= _playIndex)
            {
                if (_summonUnitInfoGO != null)
                {
                    Destroy(_summonUnitInfoGO);
                    _summonUnitInfoGO = null;
                }
                PlayUnitExit(unitGO);
                _chainAnimationArea.GetComponent<Button>().onClick.RemoveListener(OnClickStart);
                // Clearing the result button keeps a tap from acting for a unit that has left;
                // PlayUnitEnter adds a fresh listener for the next stopping unit.
                _resultUnitGO.GetComponent<Button>().onClick.RemoveAllListeners();
                PlayUnitEnterAnimation();
            }
            else
            {
                _chainAnimationArea.GetComponent<Button>().onClick.RemoveListener(OnClickStart);
                _resultUnitGO.GetComponent<Button>().onClick.RemoveAllListeners();
                loadResult();
            }
        }

        public void loadResult()
        {
            // The first callback gives the result controller the unit list to register asset
            // names, and the second passes the full gacha result to its Initialize, the same pair
            // this class exposes.
            SceneLoader.Instance.LoadSceneAsync("SummonResult", (SceneControllerBase controller) =>
            {
                SummonResultSceneController summonResultSceneController = controller as SummonResultSceneController;  
                summonResultSceneController.BuildLoadAsseBundleNameList(_unitVOs);
                
            }, (SceneControllerBase controller) =>
            {
                SummonResultSceneController summonResultSceneController = controller as SummonResultSceneController;
                summonResultSceneController.Initialize(_gachaResultVO);
            }, true);
        }
        
        public void PlayUnitExit(GameObject unitGO)
        {
            var backGroundGO = new GoTweenFlow();
            
            if(unitGO == null)
            {
                return;
            }
            
            var imageGO = unitGO.transform.FindDeep("Image");
            var rectTransform = imageGO.GetComponent<RectTransform>();
            var image = imageGO.GetComponent<Image>();
            var currentScale = rectTransform.localScale;
            
            var config1 = new GoTweenConfig();
            // The image scales up by half and fades to clear together, both tweens inserted at
            // time 0 for 0.4 s, and the unit object is destroyed when the flow completes.
            config1.vector3Prop("localScale", new Vector3(currentScale.x * 1.5f, currentScale.y * 1.5f, 1), false);
            
            var config2 = new GoTweenConfig();
            config2.colorProp("color", Color.clear, false);
            
            backGroundGO.insert(0, Go.to(rectTransform, 0.4f, config1));
            backGroundGO.insert(0, Go.to(image, 0.4f, config2));
            
            backGroundGO.setOnCompleteHandler(t => {
                Destroy(unitGO);
            });
            
            // Kept so Dispose can finish it if the scene closes mid-fade.
            _exitChains.Add(backGroundGO);
            backGroundGO.play();
        }
        
        private void PlayUnitEnter(GameObject unitGO, bool isNew)
        {
			var imageGO = unitGO.transform.FindDeep("Image");
            var rectTransform = imageGO.GetComponent<RectTransform>();
            var scale = rectTransform.rect;
            
            Vector2 targetPosition;
            
            // Stopping units land at their layout position; others scatter by a random offset of
            // -200 to 200 in x and -300 to 200 in y.
            if (isNew)
            {
                targetPosition = rectTransform.anchoredPosition;
            }
            else
            {
                targetPosition = rectTransform.anchoredPosition + new Vector2(UnityEngine.Random.Range(-200.0f, 200.0f), UnityEngine.Random.Range(-300.0f, 200.0f));
            }
            
            // Entry starts at 0.2 scale; tween1 rises 40 above the target and grows to 1.0 for
            // stopping units or 0.75 for others, then tween2 springs down to the target. Example:
            // target (0,0) goes to (0,40) in 0.3 s, then back to (0,0) over 1 s.
            rectTransform.localScale = new Vector3(0.2f, 0.2f, 1);
            
            var config1 = new GoTweenConfig();
            var currentPosition = targetPosition;
            currentPosition.y += 40;
            config1.easeType = GoEaseType.QuadOut;
            config1.anchoredPosition(currentPosition, false);
            if (isNew)
            {
                config1.scale(new Vector3(1.0f, 1.0f, 1), false);
            }
            else
            {
                config1.scale(new Vector3(0.75f, 0.75f, 1), false);
            }
            var tween1 = Go.to(rectTransform, 0.3f, config1);
            
            var config2 = new GoTweenConfig();
            config2.easeType = GoEaseType.ElasticOut;
            config2.anchoredPosition(targetPosition, false);
            var tween2 = Go.to(rectTransform, 1f, config2);

            var unitConfig = new GoTweenCollectionConfig();

            // A stopping unit becomes tappable only after its entry chain completes.
            if (isNew)
            {
                unitConfig.onComplete((tween) =>
                {
                    _resultUnitGO.GetComponent<Button>().onClick.AddListener(() => { onClickResultUnit(unitGO); });
                });
            }
            else
            {
                // Other units advance 0.5 s after entry starts, before the 1.3 s chain ends, so
                // the next unit overlaps them; the closure holds the subscription so the callback
                // can dispose it.
                IDisposable subscription = null;
                subscription = Observable.Timer(TimeSpan.FromSeconds(0.5)).Subscribe(_ =>
                {
                    onClickResultUnit(unitGO);

                    if (subscription != null)
                    {
                        subscription.Dispose();
                        subscription = null;
                    }
                });
            }

            GoTweenChain backGroundGO = new GoTweenChain(unitConfig);
            backGroundGO.append(tween1);
            backGroundGO.append(tween2);
            
            backGroundGO.goToAndPlay(0.01f, true);
            
            _enterChains.Add(backGroundGO);
        }

        private void OnClickStart()
        {
            // Clicks are ignored until Initialize has created the animator; after that the BGM
            // fades over 2 s and is_start is set.
            if (_animator != null)
            {
                SoundManager.Instance.bgmPlayer.FadeOutAll(2.0f);
                _animator.SetBool("is_start", true);
            }
        }

        protected override void OnQuitCompleteLocal()
        {
            Dispose();
        }

        public override void Dispose()
        {
            base.Dispose();
            
            // Emptied so the next BuildLoadAsseBundleNameList call, which only appends, starts
            // from nothing.
            loadAssetBundleNameList.Clear();

            if (_backGroundAnimationGO != null)
            {
                Destroy(_backGroundAnimationGO);
            }

            if (_summonUnitInfoGO != null)
            {
                Destroy(_summonUnitInfoGO);
            }

            if (_summonChainAnimationGO != null)
            {
                Destroy(_summonChainAnimationGO);
            }
            
            // Removes any unit faces still on screen, including ones whose exit tweens are still
            // running.
            foreach (Transform unitGO in _unitFaceSceneGO.transform)
            {
                Destroy(unitGO.gameObject);
            }

            // Each tween is completed before being destroyed, and the lists are emptied for the
            // next run.
            foreach (var tween in _enterChains)
            {
                tween.complete();
                tween.destroy();
            }
            _enterChains.Clear();

            foreach (var tween in _exitChains)
            {
                tween.complete();
                tween.destroy();
            }
            _exitChains.Clear();
            
            _resultUnitGO.GetComponent<Button>().onClick.RemoveAllListeners();
            _chainAnimationArea.GetComponent<Button>().onClick.RemoveListener(OnClickStart);
            // Clearing shown faces lets a repeated face stop the reveal again in the next summon.
            _displayedUnitFaceNames.Clear();
        }
    }
}
