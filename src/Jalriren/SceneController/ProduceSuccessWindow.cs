/*
 * Announces a successful upgrade, showing the old equipment's name and the new equipment's info.
 * It keeps both equipment objects, the icon textures and the unit face texture so that the detail
 * button can open a diff window with the same data. Closing it clears effects and continues the
 * flow. If the new equipment can be upgraded again, the proxy fetches its options and the
 * producable list scene opens. Otherwise the selection scene opens on the tab for the new
 * equipment's type.
 */
using System;
using Jalriren.Core;
using Jalriren.Effect;
using Jalriren.UI;
using Jalriren.Util;
using Jalriren.VO;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace Jalriren.SceneController
{
    public class ProduceSuccessWindow : WindowBase
    {
        private EquipmentVO _beforeEquipmentVO;
        private EquipmentVO _afterEquipmentVO;
        /// <summary>
        /// Null when no unit equips the equipment. It is passed on to the detail window.
        /// </summary>
        private Texture2D _equippingUnitTexture;
        /// <summary>
        /// Lent by the confirm scene, which destroys it in its own Dispose. This window does not
        /// destroy it.
        /// </summary>
        private Jalriren.UI.EquipmentIconTextures _equipmentIconTextures;

        [SerializeField]
        private GameObject _produceSuccessDetailWindowPrefab;

        public void Initialize(EquipmentVO beforeEquipmentVO, EquipmentVO afterEquipmentVO, Jalriren.UI.EquipmentIconTextures equipmentIconTextures, Texture2D equippingUnitTexture = null)
        {
            _beforeEquipmentVO = beforeEquipmentVO;
            _afterEquipmentVO = afterEquipmentVO;
            _equippingUnitTexture = equippingUnitTexture;
            _equipmentIconTextures = equipmentIconTextures;

            var descriptionText = transform.FindDeep("DescriptionText").GetComponent<Text>();
            descriptionText.text = beforeEquipmentVO.name + "から\n\n下記装備へ強化が成功しました。";

            var afterEquipmentGO = transform.FindDeep("AfterEquipment").GetComponent<EquipmentInfoGameObject>();
            afterEquipmentGO.SetData(afterEquipmentVO, equipmentIconTextures, equippingUnitTexture);
        }

        public void OnClickDetailButton()
        {
            var window = Object.Instantiate(_produceSuccessDetailWindowPrefab).GetComponent<ProduceSuccessDetailWindow>();
            window.Initialize(_beforeEquipmentVO, _afterEquipmentVO, _equipmentIconTextures, _equippingUnitTexture);
            WindowManager.OpenWithModal(window);
        }

        public void OnClickCloseButton()
        {
            // Clears all effects, including the production effect the confirm scene played before
            // opening this window.
            EffectManager.ClearAllEffects();

            AnimationClose();

            // Membership in production_equipment_codes decides the branch. This is the same list
            // the selection scene filters by.
            if (App.core.gameInfoVO.production_equipment_codes.Contains(_afterEquipmentVO.code))
            {
                App.proxy.productionProxy.Show(_afterEquipmentVO, (productionInfoVOs) =>
                {
                    // The equipping unit is looked up by the new equipment's unit_id. A null
                    // result skips queueing the icon.
                    var unitVO = UnitVO.FindBy(_afterEquipmentVO.unit_id);
                    SceneLoader.Instance.LoadSceneAsync("ProducableEquipmentList", (controller) =>
                    {
                        var sceneController = controller as ProducableEquipmentListSceneController;
                        if (unitVO != null)
                        {
                            sceneController.BuildLoadAsseBundleNameList(unitVO.face_icon_image_path);
                        }
                    }, (controller) =>
                    {
                        var sceneController = controller as ProducableEquipmentListSceneController;
                        sceneController.Initialize(_afterEquipmentVO, productionInfoVOs, unitVO);
                    });
                });
            }
            else
            {
                SceneLoader.Instance.LoadSceneAsync("ProduceEquipmentSelect", (controller) =>
                {
                    var sceneController = controller as ProduceEquipmentSelectSceneController;
                    sceneController.BuildLoadAsseBundleNameList();
                },
                (controller) =>
                {
                    var sceneController = controller as ProduceEquipmentSelectSceneController;
                    // Converts the type to a tab index. Type 1 maps to tab 0, and type 6 maps to
                    // tab 5.
                    sceneController.Initialize(_afterEquipmentVO.type - 1);
                });
            }
        }

        protected override void Dispose()
        {
            base.Dispose();
            Object.Destroy(gameObject);
        }
    }
}
