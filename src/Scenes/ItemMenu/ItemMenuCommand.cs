/*
 * Stateless singleton that opens the item-use and item-sale scenes. Most methods call
 * SceneLoader.LoadSceneAsync with two callbacks. The first lets the new scene controller build its
 * asset-bundle list. The second initializes the controller with the item and, when given, sets its
 * return-button action. Two methods first fetch data through a proxy and load the scene only in
 * the proxy's callback. Each callback casts the loaded controller to the type expected for that
 * scene name.
 */
using System;
using Jalriren.Core;
using Jalriren.SceneController;
using Jalriren.VO;
using UnityEngine;

namespace Scenes.ItemMenu {
    public sealed class ItemMenuCommand {
        /// <summary>
        /// The private constructor and the eager static field make the single shared instance.
        /// </summary>
        private ItemMenuCommand(){}
        private static ItemMenuCommand instance = new ItemMenuCommand();
        public static ItemMenuCommand Instance {
            get { return instance; }
        }
        public void LoadSelectTarget(ItemVO itemVO, Action afterLoadUnitDetail = null, Action backButtonCallback = null, bool initialize = true) {

            // Unit details are loaded before the target scene, because that scene lists the
            // player's units.
            App.proxy.unitProxy.LoadSelfUnitsDetail(() => {
                if (afterLoadUnitDetail != null) {
                    // Callers use this to close their own window only once loading has finished.
                    afterLoadUnitDetail();
                }
                SceneLoader.Instance.LoadSceneAsync("UseItemTargetSelect",
                    baseC => {
                        var sc = baseC as UseItemTargetSelectSceneController;
                        sc.BuildLoadAsseBundleNameList();
                    },
                    baseC => {
                        // With a null item, the controller gets neither Initialize nor the back
                        // button.
                        if (itemVO == null) { return; }
                        var sc = baseC as UseItemTargetSelectSceneController;
                        // When initialize is false, Initialize is skipped but the back button is
                        // still set.
                        if (initialize) {
                            sc.Initialize(itemVO);
                        }
                        if (backButtonCallback != null) {
                            sc.onReturnButtonClick = backButtonCallback;
                        }
                    }, true);
            });
        }
        public void LoadConfirmUseItemToPlayer(ItemVO itemVO, Action backButtonCallback) {
            SceneLoader.Instance.LoadSceneAsync ("UseItemToPlayerConfirm",
                baseC => {
                    var sc = baseC as UseItemToPlayerConfirmSceneController;
                    sc.BuildLoadAsseBundleNameList();
                },
                baseC => {
                    var sc = baseC as UseItemToPlayerConfirmSceneController;
                    sc.Initialize(itemVO);
                    if (backButtonCallback != null) {
                        sc.onReturnButtonClick = backButtonCallback;
                    }
                }, true);
        }
        public void LoadConfirmToUseItemToUnit(ItemVO _itemVO, UnitVO unitVO, Action backButtonCallback) {
            SceneLoader.Instance.LoadSceneAsync("UseItemToUnitConfirm",
                baseC => {
                    var sc = baseC as UseItemToUnitConfirmSceneController;
                    // Unlike the player-use scene, the unit is passed here so its assets are
                    // included in the bundle list.
                    sc.BuildLoadAsseBundleNameList(unitVO);
                },
                baseC => {
                    var sc = baseC as UseItemToUnitConfirmSceneController;
                    sc.Initialize(_itemVO, unitVO);
                    if (backButtonCallback != null) {
                        sc.onReturnButtonClick = backButtonCallback;
                    }
                }, true);
        }

        public void LoadConfirmUseSkillItemToUnit(ItemVO itemVO, UnitVO unitVO, Action backButtonCallback)
        {
            // 使用前にUnitVOのデータ最新化
            App.proxy.unitProxy.ConfirmAcquireBook(unitVO.id, itemVO.id,
                (masterVO, afterExp, isNew) =>
                {
                    SceneLoader.Instance.LoadSceneAsync
                    (
                        "UseSkillItemToUnitConfirm",
                        baseC =>
                        {
                            var sc = baseC as UseSkillItemToUnitConfirmSceneController;
                            sc.BuildLoadAsseBundleNameList(unitVO, itemVO);
                        },
                        baseC =>
                        {
                            var sc = baseC as UseSkillItemToUnitConfirmSceneController;
                            sc.Initialize(itemVO, unitVO, masterVO, afterExp, isNew);
                            if (backButtonCallback != null)
                            {
                                sc.onReturnButtonClick = backButtonCallback;
                            }
                        }, true
                    );
                });
        }

        public void LoadConfirmSellItem (ItemVO itemVO, Action backButtonCallback) {
            // This overload has no bundle-list step, so the controller is only initialized after
            // loading.
            SceneLoader.Instance.LoadSceneAsync("SellItemConfirm",
                baseC => {
                    var sc = baseC as SellItemConfirmSceneController;
                    sc.Initialize(itemVO);
                    // The back button is assigned even when backButtonCallback is null, unlike the
                    // other methods.
                    sc.onReturnButtonClick = backButtonCallback;
                });
        }
    }
}
