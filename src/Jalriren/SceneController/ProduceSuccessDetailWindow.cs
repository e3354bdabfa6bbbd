/*
 * Shows the newly produced equipment with its stat differences against the equipment it replaced.
 */
using Jalriren.UI;
using Jalriren.VO;
using UnityEngine;

namespace Jalriren.SceneController
{
    public class ProduceSuccessDetailWindow : EquipmentDetailWindowBase
    {
        private EquipmentVO _beforeEquipmentVO;

        /// <summary>
        /// Write-only. The diff is drawn only in Initialize, so a value set afterwards is not
        /// shown.
        /// </summary>
        public EquipmentVO beforeEquipmentVO
        {
            set
            {
                _beforeEquipmentVO = value;
            }
        }

        public void Initialize(EquipmentVO beforeEquipmentVO, EquipmentVO afterEquipmentVO, EquipmentIconTextures equipmentIconTextures, Texture2D equippingUnitTexture = null)
        {
            _beforeEquipmentVO = beforeEquipmentVO;
            SetData(afterEquipmentVO, equipmentIconTextures, equippingUnitTexture);
            // Runs after both the stored before equipment and SetData, so the diff compares the
            // new equipment with the old.
            SetDiffStatuses();
        }

        private void SetDiffStatuses()
        {
            var diffDetailStatuses = _equipmentInfoGO.FindDeep("DiffDetailStatuses").GetComponent<DiffDetailStatuses>();
            diffDetailStatuses.SetDiffTwoEquipmentVOs(_equipmentVO, _beforeEquipmentVO);
        }
    }
}
