/*
 * Shows one row per skill-learning book item, with its ability name, the unit's level for that
 * ability kind, the owned count and the chosen count. Initialize binds the data, and a click
 * passes the item, the current count and SetCount to the opener's handler, which can report a new
 * selection back through SetCount. SetCount updates the label and the selection frame, then
 * forwards the count and the selected abilities to the scene callback. Initialize must run before
 * a click or SetCount, since both use the fields it sets.
 */
using UnityEngine;
using System.Collections.Generic;
using Jalriren.VO;

/// アイテム習得書用の習得書リストアイテムクラス
public class SkillBookListItem : MonoBehaviour
{
	[SerializeField]
	private GameObject _skillIconGO;

	[SerializeField]
	private GameObject _itemNameGO;

	[SerializeField]
	private GameObject _selectFrameGO;

	[SerializeField]
	private UnityEngine.UI.Text _countText;

	[SerializeField]
	private UnityEngine.UI.Text _isAcquireText;

	// ユニット情報
	private UnitVO _unitVO;

	// アイテム情報
	private ItemVO _itemVO;

	// アイテム習得書情報
	private ActiveAbilityMasterVO _masterVO;

	// 選択数
	private int _count = 0;

	// 現在の所持数
	private int _posession = 0;

	private Texture _texture;

	private System.Action<int, List<ActiveAbilityVO>> _callback;

	public int code
	{
		get
		{
			// Gives 0 before Initialize has supplied an item.
			if (_itemVO != null)
			{
				return _itemVO.code;
			}

			return 0;
		}
	}

	public int count
	{
		get
		{
			return _count;
		}
	}

	/// 初期化
	public void Initialize(UnitVO unitVO, ItemVO itemVO, Texture2D texture, System.Action<int, List<ActiveAbilityVO>> sceneCallback, System.Action<ItemVO, int, System.Action<int, List<ActiveAbilityVO>>> onClickListItem)
	{
		_unitVO = unitVO;
		_itemVO = itemVO;
		_masterVO = _itemVO.GetActiveAbilityMasterVO();
		_count = 0;
		_texture = texture;
		_callback = sceneCallback;

		string abilityName = string.Empty;

		var itemName = _itemVO.name;

		// Strips whichever known book prefix the name contains; a name with neither prefix leaves
		// the label empty.
		if (itemName.Contains("技習得の書・"))
		{
			abilityName = _itemVO.name.Replace("技習得の書・", string.Empty);
		}
		else if (itemName.Contains("術習得の書・"))
		{
			abilityName = _itemVO.name.Replace("術習得の書・", string.Empty);
		}

		_itemNameGO.GetComponent<UnityEngine.UI.Text>().text = abilityName;

		_posession = GetCurrentPosession();

		_countText.text = "消費数 " + _count.ToString() + " / 所持数 " + _posession.ToString();

		ActiveAbilityVO usedAbility = null;

		// The unit's first active ability of the same kind as the book supplies the level label;
		// without one the not-learned label is shown.
		foreach (ActiveAbilityVO work in _unitVO.active_abilities)
		{
			if (work.kind == _masterVO.kind)
			{
				usedAbility = work;
				break;
			}
		}

		if (usedAbility != null)
		{
			_isAcquireText.text = usedAbility.level_label;
		}
		else
		{
			_isAcquireText.text = "未習得";
		}

		transform.GetComponent<UnityEngine.UI.Button>().onClick.AddListener(() =>
			{
				// Hands the opener SetCount so the count it chooses flows back into this row and
				// on to the scene.
				onClickListItem(_itemVO, _count, this.SetCount);
			});

		// An x scale of 0 hides the selection frame until SetCount sets a positive count.
		_selectFrameGO.GetComponent<RectTransform>().localScale = new Vector3(0, 1, 1);

		this.SetSkillIcon();
	}

	private void SetSkillIcon()
	{
		ActiveAbilityMasterVO activeAbilityMasterVO = _itemVO.GetActiveAbilityMasterVO();

		var skillIconAsset = GetComponent<Scenes.ExpeditionMenu.Battle.SkillIconAsset>();

		var skillIconGameObject = _skillIconGO.FindDeep("Icon", true);
		var frameGameObject = _skillIconGO.FindDeep("Frame", true);
		var targetKindIconGameObject = _skillIconGO.FindDeep("TargetKindIcon", true);

		skillIconGameObject.GetComponent<UnityEngine.UI.RawImage>().texture = (Texture)_texture;

		frameGameObject.GetComponent<UnityEngine.UI.RawImage>().texture = (Texture)skillIconAsset.GetFrame(activeAbilityMasterVO.ability_kind, activeAbilityMasterVO.target_kind);

		targetKindIconGameObject.GetComponent<UnityEngine.UI.RawImage>().texture = (Texture)skillIconAsset.GetTargetKind(activeAbilityMasterVO);
	}

	private int GetCurrentPosession()
	{
		ItemVO itemVO = null;

		// The last matching important item is used; with no match the owned count is 0.
		foreach (var item in Jalriren.Core.App.core.importantItemVOs)
		{
			if (item.code == _itemVO.code)
			{
				itemVO = item;
			}
		}

		if (itemVO != null)
		{
			return itemVO.num;
		}

		return 0;
	}

	public void SetCount(int count, List<ActiveAbilityVO> selectedList)
	{
		_count = count;

		_countText.text = "消費数 " + _count.ToString() + " / 所持数 " + _posession.ToString();

		// The frame is shown only for a positive count, and the scene callback is told on every
		// call, including a count of 0.
		if (_count > 0)
		{
			_selectFrameGO.GetComponent<RectTransform>().localScale = new Vector3(1, 1, 1);
		}
		else
		{
			_selectFrameGO.GetComponent<RectTransform>().localScale = new Vector3(0, 1, 1);
		}

		_callback(count, selectedList);
	}
}
