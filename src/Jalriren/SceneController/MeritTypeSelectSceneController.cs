/*
 * Drives the scene where a unit's merit status or merit ability changes are chosen, and wires
 * where each button, the long tap on the face icon and the return button lead. Awake finds the
 * unit info block and routes long taps through OnLongTapUnitIcon to a delegate that is only filled
 * in later. Either Initialize or InitFromHeroineMenu must then set the unit, draw its info and
 * assign the three delegates. The heroine-menu variant also makes the child scenes return here
 * through LoadSceneOfReturnTypeHeroineMenu. Every load of this scene first lists the unit's face
 * icon path with BuildLoadAsseBundleNameList, which SetUnitInfo relies on.
 */
using System;
using Jalriren.Core;
using Jalriren.UI;
using Jalriren.VO;
using UnityEngine;
using UnityEngine.UI;

namespace Jalriren.SceneController
{
    public class MeritTypeSelectSceneController : SceneControllerBase
    {
        private GameObject _unitInfoGO;
        private UnitVO _unitVO;
        /// <summary>
        /// The three delegates stay null until one of the initializers runs. The click and long tap
        /// handlers check for null, so input before that does nothing.
        /// </summary>
        private Action onClickMeritStatus;
        private Action onClickMeritAbility;
        private Action onLongTap;

        public override string sceneName
        {
            get
            {
                return "MeritTypeSelect";
            }
        }

        protected override void Awake()
        {
            base.Awake();

            _unitInfoGO = transform.FindDeep("UnitInfo");
            var unitFaceIconSimpleGO = _unitInfoGO.FindDeep("UnitFaceIconSimple");
            var longTap = unitFaceIconSimpleGO.GetComponent<LongTap>();
            // The handler goes through OnLongTapUnitIcon rather than a fixed action, so the
            // behaviour chosen later by either initializer applies.
            longTap.onLongTap += () => { OnLongTapUnitIcon(); };

            // The default return opens the unit detail for the current unit, passing null for the
            // list and for the return callback.
            onReturnButtonClickDefault = () =>
            {
                UnitDetailSceneController.Load(_unitVO, null, null, false);
            };
        }

        public void Initialize(UnitVO unitVO)
        {
            _unitVO = unitVO;

            SetUnitInfo(_unitVO);

            onClickMeritStatus = () =>
            {
                // Merit bonus data is fetched first, and the status change scene is loaded only
                // inside the fetch callback. The first load callback lists the unit's assets and
                // the second initializes the scene with the fetched data.
                App.proxy.unitProxy.MeritBonus(_unitVO, (meritBonusVO) =>
                {
                    SceneLoader.Instance.LoadSceneAsync("MeritStatusesChange", (controller) =>
                    {
                        var c = controller as MeritStatusesChangeSceneController;
                        c.BuildLoadAsseBundleNameList(_unitVO);
                    }, (controller) =>
                    {
                        var c = controller as MeritStatusesChangeSceneController;
                        c.Initialize(_unitVO, meritBonusVO);
                    }, true);
                });
            };

            onClickMeritAbility = () =>
            {
                App.proxy.unitProxy.MeritActiveAbilities((meritAbilityVO) =>
                {
                    SceneLoader.Instance.LoadSceneAsync("MeritAbilitiesChange", (controller) =>
                    {
                        var c = controller as MeritAbilitiesChangeSceneController;
                        c.BuildLoadAsseBundleNameList(_unitVO, meritAbilityVO);
                    }, (controller) =>
                    {
                        var c = controller as MeritAbilitiesChangeSceneController;
                        c.Initialize(_unitVO, meritAbilityVO);
                    }, true);
                });
            };

            onLongTap = () =>
            {
                if(_unitVO == null)
                {
                    return;
                }

                // Opens the unit detail with the whole unit list. Its callback reloads this scene
                // with the unit's assets listed but passes null as the second callback, so
                // Initialize is not called on the reloaded controller here.
                UnitDetailSceneController.Load(_unitVO, App.core.unitVOs, () =>
                {
                    SceneLoader.Instance.LoadSceneAsync(this.sceneName, (controller) =>
                    {
                        var c = controller as MeritTypeSelectSceneController;
                        c.BuildLoadAsseBundleNameList(_unitVO);
                    }, null, true);
                }, true);
            };
        }

        public void InitFromHeroineMenu(UnitVO unitVO)
        {
            _unitVO = unitVO;

            SetUnitInfo(_unitVO);

            onClickMeritStatus = () =>
            {
                App.proxy.unitProxy.MeritBonus(_unitVO, (meritBonusVO) =>
                {
                    SceneLoader.Instance.LoadSceneAsync("MeritStatusesChange", (c) =>
                    {
                        var c2 = c as MeritStatusesChangeSceneController;
                        c2.BuildLoadAsseBundleNameList(_unitVO);
                    }, (c) =>
                    {
                        var c2 = c as MeritStatusesChangeSceneController;
                        c2.Initialize(_unitVO, meritBonusVO);
                        // Child scenes opened from the heroine menu return by reloading this scene
                        // through LoadSceneOfReturnTypeHeroineMenu instead of using their default
                        // return, so the way back to the heroine menu is kept.
                        c2.onReturnButtonClick = () =>
                        {
                            LoadSceneOfReturnTypeHeroineMenu(_unitVO);
                        };
                    }, true);
                });
            };

            onClickMeritAbility = () =>
            {
                App.proxy.unitProxy.MeritActiveAbilities((meritAbilityVO) =>
                {
                    SceneLoader.Instance.LoadSceneAsync("MeritAbilitiesChange", (c) =>
                    {
                        var c2 = c as MeritAbilitiesChangeSceneController;
                        c2.BuildLoadAsseBundleNameList(_unitVO, meritAbilityVO);
                    }, (c) =>
                    {
                        var c2 = c as MeritAbilitiesChangeSceneController;
                        c2.Initialize(_unitVO, meritAbilityVO);
                        c2.onReturnButtonClick = () =>
                        {
                            LoadSceneOfReturnTypeHeroineMenu(_unitVO);
                        };
                    }, true);
                });
            };

            onLongTap = () =>
            {
                if(_unitVO == null)
                {
                    return;
                }

                UnitDetailSceneController.Load(_unitVO, App.core.unitVOs, () =>
                {
                    LoadSceneOfReturnTypeHeroineMenu(_unitVO);
                }, true);
            };
        }

        /// <summary>
        /// Static so other scenes can reopen this one in heroine-menu mode. The first callback
        /// lists the face icon asset, and the second sets the return button to
        /// HeroineMenuScene.Load and runs InitFromHeroineMenu.
        /// </summary>
        public static void LoadSceneOfReturnTypeHeroineMenu(UnitVO a_unitVO)
        {
            App.sceneLoader.LoadSceneAsync(
                "MeritTypeSelect",
                (s1) =>
                {
                    var cont = s1 as MeritTypeSelectSceneController;
                    cont.BuildLoadAsseBundleNameList(a_unitVO);
                },
                (s2) =>
                {
                    var cont = s2 as MeritTypeSelectSceneController;
                    cont.onReturnButtonClick = HeroineMenuScene.Load;
                    cont.InitFromHeroineMenu(a_unitVO);
                },
                true
            );
        }

        private void SetUnitInfo(UnitVO vo)
        {
            // The face icon is taken from assetBundleNameToAssetMap by its path, so that path must
            // have been added with BuildLoadAsseBundleNameList before this scene was loaded.
            _unitInfoGO.GetComponent<UnitInfoGameObject>().SetData(vo, (Texture2D)assetBundleNameToAssetMap[vo.face_icon_image_path]);

            var textPlayerUnitFlg = _unitInfoGO.FindDeep("Label").FindDeep("Text").GetComponent<Text>();
            if (vo.player_unit_flg)
            {
                textPlayerUnitFlg.text = "主人公";
            }
            else
            {
                textPlayerUnitFlg.text = "式姫";
            }
        }

        public void OnClickMeritStatusesButton()
        {
            if (onClickMeritStatus != null)
            {
                onClickMeritStatus();
            }
        }

        public void OnClickMeritAbilitiesButton()
        {
            if (onClickMeritAbility != null)
            {
                onClickMeritAbility();
            }
        }

        // ----------------------------------------
        // Method for overwrite

        protected override void OnQuitCompleteLocal()
        {
            Dispose();
        }

        // ----------------------------------------
        // Public Method

        public void BuildLoadAsseBundleNameList(UnitVO unitVO)
        {
            loadAssetBundleNameList.Add(unitVO.face_icon_image_path);
        }

        // ----------------------------------------
        // Private Method

        private void OnLongTapUnitIcon()
        {
            if (onLongTap != null)
            {
                onLongTap();
            }
        }
    }
}
