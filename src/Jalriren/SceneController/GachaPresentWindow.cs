/*
 * Shows one gacha present: a unit face icon when the item type is 120 and both a unit and its
 * texture are given, otherwise the item icon. It also shows the item name with count and, only
 * when mail_flg is set, the notice about collecting it by mail.
 */
using Jalriren.UI;
using Jalriren.VO;
using UnityEngine;
using UnityEngine.UI;

namespace Jalriren.SceneController
{
    public class GachaPresentWindow : WindowBase
    {
        [SerializeField] private GameObject _itemIconGO;
		[SerializeField] private GameObject _unitIconGO;
        [SerializeField] private Text _itemName;
        [SerializeField] private GameObject _get_mail_textGO;

        public void Initialize(GachaPresentItemVO vo, bool mail_flg, Texture2D texture = null)
        {
			// アイテムまたはユニット情報を表示
			if (vo.itemVO.item_type == 120 && vo.unitVO != null && texture != null) {
                 _itemIconGO.SetActive(false);
                 _unitIconGO.SetActive(true);
				_unitIconGO.GetComponent<UnitFaceIcon>().Initialize(vo.unitVO, texture);
			}
			else {
                 _itemIconGO.SetActive(true);
                 _unitIconGO.SetActive(false);
			 	_itemIconGO.GetComponent<ItemIcon>().SetItemIcon(vo.itemVO);
			}
			_itemName.text = vo.item_name_with_count;

			// 付与できない時のプレゼントメール送付メッセージ
			if (mail_flg) {
				_get_mail_textGO.SetActive(true);
				_get_mail_textGO.GetComponent<Text>().text = vo.item_name_with_count + "は、\n所持上限に達しているため、\n書簡よりお受け取りください。";
			} else {
				_get_mail_textGO.SetActive(false);
			}
        }

        public void OnClickCloseButton()
        {
            AnimationClose();
        }

        protected override void Dispose()
        {
            base.Dispose();
            // Close runs the window's close animation, and after disposal the whole window object
            // is destroyed.
            Destroy(gameObject);
        }
    }
}
