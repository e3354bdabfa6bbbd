/*
 * Drives the equipment menu. Each button loads another equipment scene. The list, sell and
 * disenchant scenes first get every unit's face icon queued through their
 * BuildLoadAsseBundleNameList. Before the menu appears, a filter object covers the enchant entry
 * whenever the player cannot enchant.
 */
using Jalriren.Core;
using Jalriren.VO;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Jalriren.SceneController
{
    // 装備メニュー
    public class EquipmentMenuSceneController : SceneControllerBase
    {
        public override string sceneName {
            get { return "EquipmentMenu"; }
        }

        public override string explainText {
            get { return string.Empty; }
        }
		
		[SerializeField] GameObject _disableEnchantFilter;

        protected override void Awake()
        {
            base.Awake();

            onBeforeEnter += () => {
                // The filter is active exactly when IsEnableEnchant returns false. It is rechecked
                // on each enter.
                _disableEnchantFilter.SetActive(!App.core.playerVO.IsEnableEnchant());
            };
        }

        /// <summary>
        /// 製造ボタンを押した
        /// </summary>
        public void OnClickProduceButton()
        {
            // 装備品選択シーンを読み込む
            ProduceEquipmentSelectSceneController.Load();
        }

        /// <summary>
        /// 付与ボタンを押した
        /// </summary>
        public void OnClickEnchantListButton()
        {
            EnchantTargetEquipmentListSceneController.Load();
        }

        public void OnClickDisenchantListButton()
        {
            // The disenchant list also queues all unit face icons before its scene is shown.
            SceneLoader.Instance.LoadSceneAsync("DisenchantTargetEquipmentList", (controller) => {
                var targetController = controller as DisenchantTargetEquipmentListSceneController;
                targetController.BuildLoadAsseBundleNameList();
            }, null);
        }

        public void OnSellButton()
        {
            SceneLoader.Instance.LoadSceneAsync("SellEquipmentList", (controller) => {
                var targetController = controller as SellEquipmentListSceneController;
                targetController.BuildLoadAsseBundleNameList();
            }, (controller) => {
                
            });
        }

		// 装備一覧ボタンを押した
		public void OnClickListButton()
		{
            // This is the same loading path as EquipmentListSceneController.Load, with an empty
            // second callback.
            SceneLoader.Instance.LoadSceneAsync("EquipmentList", (controller) => {
                var targetController = controller as EquipmentListSceneController;
                targetController.BuildLoadAsseBundleNameList();
            }, (controller) => {
                
            });
		}
    }
}
