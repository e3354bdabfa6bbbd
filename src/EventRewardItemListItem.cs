/*
 * Renders one reward row. Initialize stores the reward record and finds the "IconBg" child. It
 * wires that child's button to hand the record back to the caller's handler. It then calls
 * SetReward, which fills the name text and picks an icon by reward_item_type. Dispose removes the
 * click listeners before it destroys the object.
 */
using Jalriren.UI;
using Jalriren.VO;
using Jalriren.SceneController;
using System;
using UnityEngine;
using UnityEngine.UI;

public class EventRewardItemListItem : MonoBehaviour
{
	[SerializeField] Texture2D _powerIcon;
	[SerializeField] Texture2D _moneyIcon;
	[SerializeField] Text _itemName;

	GameObject _iconBg;
	EventRewardItemVO _eventRewardItemVO;

	public void Initialize( EventRewardItemVO vo, Action<EventRewardItemVO> OnClickItemIcon )
	{
		_eventRewardItemVO = vo;
		// Initialize must run before SetReward and Dispose, because both read the _iconBg set
		// here.
		_iconBg = this.FindDeep( "IconBg", false );
		_iconBg.GetComponent<Button>().onClick.AddListener( () =>
		{
			OnClickItemIcon( _eventRewardItemVO );
		} );
		SetReward();
	}
	void SetReward()
	{
		GameObject iconGO = _iconBg.gameObject.FindDeep( "Icon" );
		GameObject rarityIconGO = _iconBg.gameObject.FindDeep( "RarityIcon" );
		GameObject katagamiGO = _iconBg.gameObject.FindDeep( "Katagami", true );

		string rewardCountString = string.Empty;
		// A count of 3 gives "name × 3". A count of 1 or less leaves the bare name.
		if ( _eventRewardItemVO.reward_count > 1 ) { rewardCountString = " × " + _eventRewardItemVO.reward_count; } // 報酬がたくさん出てくるとき
		_itemName.text = _eventRewardItemVO.name + rewardCountString;

		switch ( _eventRewardItemVO.reward_item_type )
		{
			case 1:
			case 2:
			case 3:
			case 4:
			case 5:
			case 6:
				// Types 1 through 6 draw their icon from equipmentVO, and types 7 and 9 draw from
				// itemVO. A type outside 1–11 leaves the icon as the prefab has it.
				_iconBg.GetComponent<ItemIcon>().SetEquipmentIcon( _eventRewardItemVO.equipmentVO.icon_path, _eventRewardItemVO.equipmentVO.rarity );
				break;
			case 7:
			case 9:
				_iconBg.GetComponent<ItemIcon>().SetItemIcon( _eventRewardItemVO.itemVO.icon_path, _eventRewardItemVO.itemVO.rarity );
				break;
			case 8:
				// Type 8 prefers the face texture, hiding the rarity mark and showing the Katagami
				// object. Without a face texture it falls back to the item icon.
				if ( _eventRewardItemVO.face_icon != null )
				{
					iconGO.GetComponent<RawImage>().texture = _eventRewardItemVO.face_icon;
					rarityIconGO.SetActive( false );
					katagamiGO.SetActive( true );
				}
				else { _iconBg.GetComponent<ItemIcon>().SetItemIcon( _eventRewardItemVO.itemVO.icon_path, _eventRewardItemVO.itemVO.rarity ); }
				break;
			case 10:
				iconGO.GetComponent<RawImage>().texture = _powerIcon;
				iconGO.transform.localScale = new Vector3( 0.8f, 0.8f, 1f );
				rarityIconGO.SetActive( false );
				// Types 10 and 11 disable the button, which matches the parent's click handler
				// doing nothing for these types.
				_iconBg.GetComponent<Button>().enabled = false;
				break;
			case 11:
				iconGO.GetComponent<RawImage>().texture = _moneyIcon;
				iconGO.transform.localScale = new Vector3( 0.8f, 0.8f, 1f );
				rarityIconGO.SetActive( false );
				_iconBg.GetComponent<Button>().enabled = false;
				break;
		}
	}

	public void Dispose()
	{
		_iconBg.GetComponent<Button>().onClick.RemoveAllListeners();
		Destroy( gameObject );
	}
}
