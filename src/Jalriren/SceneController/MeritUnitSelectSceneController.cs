/*
 * Lists units for merit changes and decides where a tap on a unit's face icon leads, building on
 * UnitListSceneController for the list itself. Player units go to the merit type choice, where
 * both status and ability changes are offered. Other units go straight to status changes.
 */
using UnityEngine;
using UnityEngine.UI;
using Jalriren.Core;
using Jalriren.Util;
using Jalriren.VO;
using Jalriren.UI;

namespace Jalriren.SceneController
{
    public class MeritUnitSelectSceneController : UnitListSceneController
    {
        private GameObject _unitListScrollViewGO;
        private GameObject _scrollViewContentGO;
        private GameObject _unitFaceIconPrefab;

        public override string sceneName
        {
            get
            {
                return "MeritUnitSelect";
            }
        }

        public override string explainText
        {
            get
            {
                return string.Empty;
            }
        }

        // ----------------------------------------
        // Method for overwrite

        protected override void Awake()
        {
            base.Awake();
        }

        protected override void SetOnClickEvent(UnitFaceIcon unitFaceIcon)
        {
            unitFaceIcon.onClick += () =>
            {
                // Only the player unit is routed through MeritTypeSelect. Its face icon path is
                // listed before loading because that scene's SetUnitInfo reads it from the loaded
                // assets.
                if (unitFaceIcon.unitVO.player_unit_flg)
                {
                    SceneLoader.Instance.LoadSceneAsync("MeritTypeSelect", (controller) =>
                    {
                        var c = controller as MeritTypeSelectSceneController;
                        c.BuildLoadAsseBundleNameList(unitFaceIcon.unitVO);
                    }, (controller) =>
                    {
                        var c = controller as MeritTypeSelectSceneController;
                        c.Initialize(unitFaceIcon.unitVO);
                    }, true);
                }
                else
                {
                    // For other units, the unit is first reloaded by id and then its merit bonus
                    // is fetched. Only after that is the status change scene loaded and
                    // initialized with that data, and each step starts inside the previous one's
                    // callback.
                    App.proxy.unitProxy.LoadUnitSelf(unitFaceIcon.unitVO.id, () =>
                    {
                        App.proxy.unitProxy.MeritBonus(unitFaceIcon.unitVO, (meritBonusVO) =>
                        {
                            SceneLoader.Instance.LoadSceneAsync("MeritStatusesChange", (controller) =>
                            {
                                var c = controller as MeritStatusesChangeSceneController;
                                c.BuildLoadAsseBundleNameList(unitFaceIcon.unitVO);
                            }, (controller) =>
                            {
                                var c = controller as MeritStatusesChangeSceneController;
                                c.Initialize(unitFaceIcon.unitVO, meritBonusVO);
                            }, true);
                        });
                    });
                }
            };
        }
    }
}
