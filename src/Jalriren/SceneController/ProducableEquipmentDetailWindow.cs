/*
 * Shows one production candidate picked from a list, compares the equipment it would produce with
 * the equipment it replaces, and hands off to the confirm scene. Initialize must run first. It
 * keeps the list and the chosen index, fills the view from the candidate's success_master, sets
 * the equipping unit's icon, and then draws the stat diff. OnClickProduceButton reads the same
 * list entry again, closes the window, and loads the confirm scene with the data that scene needs.
 */
using System.Collections.Generic;
using Jalriren.Core;
using Jalriren.UI;
using Jalriren.VO;
using UnityEngine;

namespace Jalriren.SceneController
{
    public class ProducableEquipmentDetailWindow : EquipmentDetailWindowBase
    {
        protected int _selectedIndex;

        private UnitVO _unitVO;
        private EquipmentVO _beforeEquipmentVO;

        private List<ProducableEquipmentsListItemVO> _producableEquipmentsListItemVO = new List<ProducableEquipmentsListItemVO>();

        /// <summary>
        /// Write-only. Initialize overwrites it, and the diff is drawn only inside Initialize, so a
        /// value set later reaches the confirm scene but is not shown here.
        /// </summary>
        public EquipmentVO beforeEquipmentVO
        {
            set
            {
                _beforeEquipmentVO = value;
            }
        }

        public void Initialize(List<ProducableEquipmentsListItemVO> producableEquipmentsListItemVO, int selectedIndex)
        {
            _producableEquipmentsListItemVO = producableEquipmentsListItemVO;
            SetData(producableEquipmentsListItemVO[selectedIndex].productionVO.success_master,
                producableEquipmentsListItemVO[selectedIndex].equipmentIconTexture);
            _equipmentInfoGO.GetComponent<EquipmentInfoGameObject>().SetEquippingUnitIcon(
                producableEquipmentsListItemVO[selectedIndex].equippingUnitVO,
                producableEquipmentsListItemVO[selectedIndex].equippingUnitTexture);
            _selectedIndex = selectedIndex;
            _beforeEquipmentVO = producableEquipmentsListItemVO[selectedIndex].preEquipmentVO;
            _unitVO = producableEquipmentsListItemVO[selectedIndex].equippingUnitVO;

            // Runs last so that _beforeEquipmentVO has already been taken from the selected entry.
            SetDiffStatuses();
        }

        private void SetDiffStatuses()
        {
            var diffDetailStatuses = _equipmentInfoGO.FindDeep("DiffDetailStatuses").GetComponent<DiffDetailStatuses>();
            diffDetailStatuses.SetDiffTwoEquipmentVOs(_equipmentVO, _beforeEquipmentVO);
        }

        public void OnClickProduceButton()
        {
            AnimationClose();
            var productionInfoVO = _producableEquipmentsListItemVO[_selectedIndex].productionVO;
            var unitVO = _producableEquipmentsListItemVO[_selectedIndex].equippingUnitVO;
            // The first callback queues the unit's face icon bundle. The confirm scene casts
            // assetBundleNameToAssetMap[face_icon_image_path] to a texture whenever a unit is
            // given. The second callback passes the before equipment, the production info and the
            // unit. Both values are captured here, at click time.
            SceneLoader.Instance.LoadSceneAsync("ProduceEquipmentConfirm", (controller) => {
                var sceneController = controller as ProduceEquipmentConfirmSceneController;
                if (unitVO != null)
                {
                    sceneController.BuildLoadAsseBundleNameList(unitVO.face_icon_image_path);
                }
            }, (controller) => {
                var sceneController = controller as ProduceEquipmentConfirmSceneController;
                sceneController.Initialize(_beforeEquipmentVO, productionInfoVO, unitVO);
            });
        }
    }
}
