/*
 * Lists the player's units so one can be picked as the base for a compose. Tapping an icon first
 * asks the compose proxy for the secret book count. It then loads the BeforeCompose scene with the
 * tapped unit. Icons for traveling units or the player unit get a blocking overlay label.
 */
using UnityEngine;
using UnityEngine.UI;
using Jalriren.VO;
using Jalriren.Core;
using UniLinq;
using System.Diagnostics.CodeAnalysis;

namespace Jalriren.SceneController
{
    [SuppressMessage("Microsoft.Naming", "CA1708:IdentifiersShouldDifferByMoreThanCase", Justification = "iOS ONLY project.")]
    [SuppressMessage("Microsoft.Naming", "CA1706:ShortAcronymsShouldBeUppercase", Justification = "iOS ONLY project.")]
    public class ComposeBaseUnitSelectSceneController : UnitListSceneController
    {
        private GameObject _unitListScrollViewGO;
        private GameObject _scrollViewContentGO;
        private GameObject _unitFaceIconPrefab;

        public override string sceneName
        {
            get { return "ComposeBaseUnitSelect"; }
        }
        public override string explainText
        {
            get { return string.Empty; }
        }

        protected override void Awake()
        {
            base.Awake();
        }

        protected override void SetOnClickEvent(UnitFaceIcon unitFaceIcon)
        {
            // The scene load waits for the Info callback, so the secret book count is already
            // known when the next scene is set up.
            unitFaceIcon.onClick += () =>
            {
                App.proxy.composeProxy.Info((secretBookNum) =>
                {
                    SceneLoader.Instance.LoadSceneAsync(
                        "BeforeCompose",
                        (controller) =>
                        {
                            var beforeComposeSceneController = controller as BeforeComposeSceneController;
                            // The first callback runs before the scene loads and registers the
                            // unit's asset bundles; the two nulls mean no material list and no
                            // estimate yet.
                            beforeComposeSceneController.BuildLoadAsseBundleNameList(unitFaceIcon.unitVO, null, null);
                        },
                        (controller) =>
                        {
                            var beforeComposeSceneController = controller as BeforeComposeSceneController;
                            // The book count is assigned before Initialize, so it is already in
                            // place while Initialize runs.
                            beforeComposeSceneController.secretBookNum = secretBookNum;
                            beforeComposeSceneController.Initialize(unitFaceIcon.unitVO);
                        }
                    );                    
                });
            };
        }

        protected override void CheckAndSetIconDisable(UnitFaceIcon unitFaceIcon)
        {
            // The overlay is cleared first so a label left from an earlier state is dropped. If a
            // unit is both traveling and the player unit, the player label is set last.
            unitFaceIcon.SetOverTextActive(string.Empty, false, true);
            if (unitFaceIcon.unitVO.traveling) unitFaceIcon.SetOverTextActive("修行中", true, false);
            if (unitFaceIcon.unitVO.player_unit_flg) unitFaceIcon.SetOverTextActive("主人公", true, false);
        }
    }
}
