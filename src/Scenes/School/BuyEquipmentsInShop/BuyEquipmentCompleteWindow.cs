/*
 * Shows the purchase result: the bought equipment's panel and a message with the bought quantity,
 * and destroys itself when disposed.
 */
using UnityEngine;
using UnityEngine.UI;
using Jalriren.Core;
using Jalriren.VO;
using Jalriren.SceneController;
using Jalriren.Proxy;
using Jalriren.UI;

namespace Scenes.School.BuyEquipmentsInShop
{
    public class BuyEquipmentCompleteWindow : WindowBase
    {
        [SerializeField]
        Text _descriptionText = null;
        [SerializeField]
        GameObject _equipmentInfoGO = null;

        public void Initialize(EquipmentVO equipmentVO, int buyNum, EquipmentIconTextures equipmentIconTextures)
        {
            _equipmentInfoGO.GetComponent<EquipmentInfoGameObject>().SetData(equipmentVO, equipmentIconTextures);
            // buyNum is the quantity the compare window passes in; it is concatenated straight
            // into the message.
            _descriptionText.text = "下記装備を" + buyNum + "個購入しました。";
        }

        protected override void Dispose()
        {
            base.Dispose();
            Destroy(gameObject);
        }
    }
}
