/*
 * Detail window for an owned, upgradable equipment chosen in the selection list. Its produce
 * button asks the production proxy for the possible upgrades and then opens the producable list
 * scene with them.
 */
using System.Collections.Generic;
using Jalriren.Core;
using Jalriren.VO;
using UnityEngine;
using UnityEngine.UI;

namespace Jalriren.SceneController
{
    public class ProduceEquipmentDetailWindow : EquipmentDetailWindowBase
    {
        protected int _selectedIndex;

        public void Initialize(List<EquipmentsListItemVO> equipmentListItemVOs, int selectedIndex)
        {
            SetData(equipmentListItemVOs[selectedIndex].equipmentVO, equipmentListItemVOs[selectedIndex].equipmentIconTexture, equipmentListItemVOs[selectedIndex].equippingUnitTexture);
            _selectedIndex = selectedIndex;
        }

        public void OnClickProduceButton()
        {
            App.proxy.productionProxy.Show(_equipmentVO, (productionInfoVOs) => {
                // The window closes only inside the proxy callback, so it stays open while the
                // request is pending.
                AnimationClose();
                // The equipping unit is looked up by unit_id. A null result skips queueing the
                // face icon.
                var unitVO = UnitVO.FindBy(_equipmentVO.unit_id);

                SceneLoader.Instance.LoadSceneAsync("ProducableEquipmentList", (controller) =>
                {
                    var sceneController = controller as ProducableEquipmentListSceneController;
                    if (unitVO != null)
                    {
                        sceneController.BuildLoadAsseBundleNameList(unitVO.face_icon_image_path);
                    }
                }, (controller) => {
                    var sceneController = controller as ProducableEquipmentListSceneController;
                    sceneController.Initialize(_equipmentVO, productionInfoVOs, unitVO);
                });
            });
        }
    }
}
