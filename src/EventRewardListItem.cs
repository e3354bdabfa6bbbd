/*
 * Builds one event reward tier. Initialize records the tier, creates an EquipmentIconTextures
 * instance for detail windows and hides the finish stamp. SetRewardInfo then writes the
 * requirement text and spawns one EventRewardItemListItem child per reward. Clicks on those
 * children come back to OnClickItemIcon, which opens a detail window or forwards a job code,
 * depending on the reward type.
 */
using Jalriren.Core;
using Jalriren.SceneController;
using Jalriren.UI;
using Jalriren.VO;
using UnityEngine;
using UnityEngine.UI;

public class EventRewardListItem : MonoBehaviour
{
	[SerializeField] Text _requireText;
	[SerializeField] GameObject _itemListGO;
	[SerializeField] GameObject _finishStampGO;
	[SerializeField] GameObject _rewardItemListItemPrefab;
	[SerializeField] GameObject _simpleItemDetailWindow;
	[SerializeField] GameObject _simpleEquipmentDetailWindow;
	[SerializeField] GameObject _equipmentIconTexturesPrefab;
	/// <summary>
	/// This instance is created once per tier in Initialize and passed to every equipment detail
	/// window this tier opens.
	/// </summary>
	EquipmentIconTextures _equipmentIconTextures;

	EventRewardVO _eventRewardVO;

	int _kind;
	System.Action<int> _onClickShikihimeIcon;

	public void Initialize( EventRewardVO vo, System.Action<int> OnClickShikihimeIcon )
	{
		_eventRewardVO = vo;
		_kind = vo.kind;
		_equipmentIconTextures = Instantiate( _equipmentIconTexturesPrefab ).GetComponent<EquipmentIconTextures>();

		_onClickShikihimeIcon = OnClickShikihimeIcon;
		_finishStampGO.SetActive( false );
		SetRewardInfo();
	}
	void SetRewardInfo()
	{
		if ( _kind == 1 ) // マラソン型
		{
			// With 500 points required and the player at 600, the stamp shows and the text reads
			// "500P". The stamp stays hidden below the requirement, because Initialize has already
			// turned it off.
			if ( App.core.playerVO.current_event_point >= _eventRewardVO.require_point )
			{
				_finishStampGO.SetActive( true );
			}
			_requireText.text = _eventRewardVO.require_point + "P";
		}
		else if ( _kind == 2 ) // ランキング型
		{
			// Ranks 3 to 3 read "3位", and ranks 4 to 10 read "4位〜10位". Any kind other than 1 or 2
			// leaves the text unchanged.
			if ( _eventRewardVO.require_rank_from == _eventRewardVO.require_rank_to ) { _requireText.text = _eventRewardVO.require_rank_from + "位"; }
			else { _requireText.text = _eventRewardVO.require_rank_from + "位〜" + _eventRewardVO.require_rank_to + "位"; }
		}
		foreach ( EventRewardItemVO vo in _eventRewardVO.reward_list )
		{
			GameObject go = Instantiate( _rewardItemListItemPrefab );
			go.GetComponent<EventRewardItemListItem>().Initialize( vo, OnClickItemIcon );
			// worldPositionStays false keeps the prefab's local layout under the list container.
			go.transform.SetParent( _itemListGO.transform, false );
		}
	}
	public void OnClickItemIcon( EventRewardItemVO vo )
	{
		switch ( vo.reward_item_type )
		{
			case 1:
			case 2:
			case 3:
			case 4:
			case 5:
			case 6:
				EquipmentDetailWindowBase equipmentDetailWindow = Instantiate( _simpleEquipmentDetailWindow ).GetComponent<EquipmentDetailWindowBase>();
				equipmentDetailWindow.SetData( vo.equipmentVO, _equipmentIconTextures, null );
				WindowManager.OpenWithModal( equipmentDetailWindow );
				break;
			case 7:
			case 9:
				ItemDetailWindowBase itemDetailWindow = Instantiate( _simpleItemDetailWindow ).GetComponent<ItemDetailWindowBase>();
				itemDetailWindow.SetData( vo.itemVO );
				WindowManager.OpenWithModal( itemDetailWindow );
				break;
			case 8:
				// A job code of 0 makes no callback. Types 10 and 11 open nothing.
				if ( vo.reward_job_code != 0 ) _onClickShikihimeIcon( vo.reward_job_code );
				break;
			case 10:
				break;
			case 11:
				break;
		}
	}
}
