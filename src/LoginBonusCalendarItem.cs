/*
 * Fills one cell of the login bonus calendar from a LoginBonusItemVO. Initialize stores the item,
 * finds the IconBg child, wires its button to pass the item back, and then sets the reward count,
 * the day label and the icon. SetStamps marks the cell against the current day, and Dispose drops
 * the button listeners before destroying the cell.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using Jalriren.VO;
using Jalriren.Util;
using Jalriren.UI;

public class LoginBonusCalendarItem : MonoBehaviour {

    [SerializeField]
    private Texture2D _powerIcon = null;
    [SerializeField]
    private Texture2D _moneyIcon = null;
    private GameObject _iconBg = null;

    private LoginBonusItemVO _loginBonusItemVO = null;
    
    public void Initialize(
      LoginBonusItemVO vo, Action<LoginBonusItemVO> OnClickItemIcon
    ) {
      _loginBonusItemVO = vo;

      // ListViewでは名前でFindできないので仕方なく
      _iconBg = gameObject.FindDeep("IconBg");
      _iconBg.GetComponent<Button>().onClick.AddListener(() => OnClickItemIcon(_loginBonusItemVO));

      SetBonus();
    }

    private void SetBonus() {

      gameObject.FindDeep ("Num").GetComponent<Text>().text = "x" + _loginBonusItemVO.reward_count;
      gameObject.FindDeep ("DateText").GetComponent<Text>().text = _loginBonusItemVO.day_count + "日目";

      GameObject _iconGO = GameObjectExtensions.FindDeep(_iconBg, "Icon");
      GameObject _rarityIconGO = GameObjectExtensions.FindDeep(_iconBg, "RarityIcon");
      
      // reward_type picks the icon: 1 to 6 use the equipment icon, 7 and 9 use the item icon, and
      // 8 uses a face texture when one is present, otherwise the item icon. Any other value leaves
      // the icon unset.
      switch (_loginBonusItemVO.reward_type) {
        case 1:
        case 2:
        case 3:
        case 4:
        case 5:
        case 6:
          _iconBg.GetComponent<ItemIcon>().SetEquipmentIcon(
            _loginBonusItemVO.equipmentVO.icon_path,
            _loginBonusItemVO.equipmentVO.rarity);
          break;
        
        case 7:
        case 9:
            _iconBg.GetComponent<ItemIcon>().SetItemIcon(
              _loginBonusItemVO.itemVO.icon_path,
              _loginBonusItemVO.itemVO.rarity);
          break;

        case 8:
            if (_loginBonusItemVO.face_icon != null) {
              _iconGO.GetComponent<RawImage>().texture = _loginBonusItemVO.face_icon;
              _rarityIconGO.SetActive(false);
            } else {
              _iconBg.GetComponent<ItemIcon>().SetItemIcon(
                _loginBonusItemVO.itemVO.icon_path,
                _loginBonusItemVO.itemVO.rarity);
            }
            break;

        // Types 10 and 11 use the textures set in the inspector at 0.8 scale, hide the rarity mark
        // and disable the button, so the cell gives no tap callback.
        case 10:
            _iconGO.GetComponent<RawImage>().texture = _powerIcon;
            _iconGO.transform.localScale = new Vector3(0.8f, 0.8f, 1);
            _rarityIconGO.SetActive(false);
            _iconBg.GetComponent<Button>().enabled = false;
            break;
        
        case 11:
            _iconGO.GetComponent<RawImage>().texture = _moneyIcon;
            _iconGO.transform.localScale = new Vector3(0.8f, 0.8f, 1);
            _rarityIconGO.SetActive(false);
            _iconBg.GetComponent<Button>().enabled = false;
            break;
      }
    }
    
    public void SetStamps(int dayCount) {
      // With dayCount 3, days 1 and 2 show the finish stamp, day 3 shows Today, and later days are
      // left unchanged. Stamps are only turned on here, never off.
      if (_loginBonusItemVO.day_count < dayCount) {
        gameObject.FindDeep("FinishStamp", true).SetActive(true);
      } else if (_loginBonusItemVO.day_count == dayCount) {
        gameObject.FindDeep("Today", true).SetActive(true);
      }
    }

    public void Dispose() {
      _iconBg.GetComponent<Button>().onClick.RemoveAllListeners();
      GameObject.Destroy(gameObject);
    }
}
