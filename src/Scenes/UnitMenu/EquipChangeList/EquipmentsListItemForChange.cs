/*
 * Shows one equipment entry in a change list. SetData stores the equipment, its index in its type
 * list and an optional icon for the equipping unit, then hands them to the EquipmentInfoGameObject
 * on the same object. A button click reports the stored equipment and index through OnClick.
 */
using Jalriren.UI.ListItem;
using Jalriren.VO;
using Jalriren.UI;
using UnityEngine;
using UnityEngine.UI;

namespace Scenes.UnitMenu.EquipChangeList
{
    [RequireComponent(typeof(EquipmentInfoGameObject))]
    public class EquipmentsListItemForChange : ListItemBase
    {
        EquipmentVO _equipmentVO;
        public EquipmentVO equipmentVO
        {
            get { return _equipmentVO; }
        }

        int _typeListIndex = 0;
        public int typeListIndex
        {
            get { return _typeListIndex; }
        }

        Texture2D _equippingUnitIconTexture = null;
        public Texture2D equippingUnitIconTexture
        {
            get { return _equippingUnitIconTexture; }
        }

        [SerializeField]
        Button _button = null;

        public System.Action<EquipmentVO, int> OnClick;

        void Awake()
        {
            // The listener reads the fields when the click happens, so a later SetData call
            // changes what is reported without registering the listener again.
            _button.onClick.AddListener(() =>
            {
                // OnClick is called without a null check, so a handler must be assigned before any
                // click.
                OnClick(_equipmentVO, _typeListIndex);
            });
        }

        public void SetData(EquipmentVO equipmentVO, int typeListIndex, EquipmentIconTextures equipmentIconTextures, UnitVO unitVO = null, Texture2D equippingUnitIconTexture = null)
        {
            _equipmentVO = equipmentVO;
            _typeListIndex = typeListIndex;
            _equippingUnitIconTexture = equippingUnitIconTexture;
            transform.GetComponent<EquipmentInfoGameObject>().SetData(_equipmentVO, equipmentIconTextures, equippingUnitIconTexture);
        }
    }
}
