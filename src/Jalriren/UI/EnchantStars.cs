/*
 * Rebuilds a row of star images for one piece of equipment, with one star per possible enchantment
 * and the used ones highlighted.
 */
using UnityEngine;
using UnityEngine.UI;
using Jalriren.VO;
using Jalriren.Util;

namespace Jalriren.UI
{
    public class EnchantStars : MonoBehaviour
    {
        public Transform _enchantStarPrefab; //StarのPrefab

        //改造回数分、星を生成する
        public void InstantiateEnchantStars(EquipmentVO equipmentVO)
        {
            //以前生成したEnchantStarを消す
            foreach (Transform child in transform)
            {
                // Destroy takes effect at the end of the frame, so the old stars still exist until
                // then; a null equipmentVO just leaves the row empty.
                GameObject.Destroy(child.gameObject);
            }

            if (equipmentVO == null)
            {
                return;
            }
            
            for (int i = 0; i < equipmentVO.max_enchant_count; i++)
            {
                //星を生成する
                Transform enchantStar = (Transform)GameObject.Instantiate(_enchantStarPrefab);

                //EnchantArea内に配置する
                enchantStar.SetParent(transform, false);

                // Example: max_enchant_count 5 and enchant_count 2 give two white stars followed
                // by three in the other fixed color.
                if (i < equipmentVO.enchant_count)
                {
                    enchantStar.GetComponent<Image>().color = Color.white;
                }
                else
                {
                    enchantStar.GetComponent<Image>().color = Utils.ConvertHexToColor(0x4C4C4CFF);
                }
            }
        }
    }
}
