/*
 * Draws one row of an equipment list from its VO. It fills the equipment info display and rebinds
 * the tap and long-tap handlers to the VO's callbacks. It also switches the status columns to the
 * VO's status type. Because the callbacks come from the VO, a tap reports the index that was fixed
 * when the list was built.
 */
using Jalriren.VO;
using Jalriren.UI;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Scenes.EquipmentMenu.EquipmentsList
{
    [RequireComponent(typeof(Jalriren.UI.EquipmentInfoGameObject))]
    [RequireComponent(typeof(LongTap))]
    public class EquipmentsListItem : Jalriren.UI.TableViewCell<EquipmentsListItemVO>
    {
        [SerializeField] private GameObject _detailStatusesGO;
        [SerializeField] private Button _button;
        [SerializeField] private LongTap _longTap;

        public override void UpdateContent(EquipmentsListItemVO itemData)
        {
            var equipmentVO = itemData.equipmentVO;
            var equipmentIconTextures = itemData.equipmentIconTexture;
            var equippingUnitTexture = itemData.equippingUnitTexture;

            GetComponent<EquipmentInfoGameObject>().SetData(equipmentVO, equipmentIconTextures, equippingUnitTexture);

            // UpdateContent can run again on the same cell with new data. Removing old listeners
            // stops one tap from firing earlier rows' callbacks. The long tap needs no such step,
            // since assigning onLongTap replaces the previous handler.
            _button.onClick.RemoveAllListeners();
            _button.onClick.AddListener(() => {
                itemData.callback(equipmentVO);
            });

            _longTap.onLongTap = () => {
                itemData.longTapCallback(equipmentVO);
            };

            _detailStatusesGO.GetComponent<Jalriren.UI.StatusTypeChanger>().SetCurrentStatus(itemData.currentStatusType);
        }
    }
}
