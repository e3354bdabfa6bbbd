/*
 * Shows the sold equipment's info after a sale. Closing plays the close animation, and Dispose
 * destroys the window's own GameObject after the base cleanup.
 */
using Jalriren.UI;
using Jalriren.VO;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace Jalriren.SceneController
{
    public class SellEquipmentCompleteWindow : WindowBase
    {
        public void Initialize(EquipmentVO equipmentVO, Jalriren.UI.EquipmentIconTextures equipmentIconTextures)
        {
            // The equipment view is filled with the icon textures object passed in by the caller.
            var equipmentGO = transform.FindDeep("EquipmentInfo").GetComponent<EquipmentInfoGameObject>();
            equipmentGO.SetData(equipmentVO, equipmentIconTextures);
        }

        public void OnClickCloseButton()
        {
            AnimationClose();
        }

        protected override void Dispose()
        {
            base.Dispose();
            Object.Destroy(gameObject);
        }
    }
}
