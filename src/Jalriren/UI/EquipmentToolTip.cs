/*
 * Shows an equipment item's enchantments as a list with one row per line of enchant_description.
 * Update keeps the content height equal to the list height plus a margin.
 */
using Jalriren.SceneController;
using Jalriren.VO;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

namespace Jalriren.UI
{
	public class EquipmentToolTip : ToolTipBase
	{
		private const float BUFFER_HEIGHT = 90f;
		
		[SerializeField] private LayoutElement _contentLayoutElement;
		
		[SerializeField] private RectTransform _enchantListParent;
		[SerializeField] private GameObject _enchantListItemPrefab;
		
		private EquipmentVO _equipmentVO;
		
		public EquipmentToolTip ()
		{
		}
		
		public static EquipmentToolTip Build (EquipmentVO equipmentVO)
		{
			GameObject prefab = ToolTipManager.equipmentToolTipPrefab;
			
			EquipmentToolTip tooltip = ((GameObject)UnityEngine.Object.Instantiate (prefab)).GetComponent<EquipmentToolTip> ();
			
			tooltip.Initialize (equipmentVO);
			
			return tooltip;
		}
		
		/// <summary>
		/// StringReader splits on line breaks, so "A\nB" gives two rows and an empty description
		/// gives none.
		/// </summary>
		private void Initialize (EquipmentVO equipmentVO)
		{
			_equipmentVO = equipmentVO;
		
			var stringReader = new StringReader(_equipmentVO.enchant_description);
			string line;
			while((line = stringReader.ReadLine()) != null)
			{
				var g = ((GameObject)Instantiate(_enchantListItemPrefab)).transform;
				g.FindDeep("Text").GetComponent<Text>().text = line;
				g.SetParent(_enchantListParent, false);
			}
		}
		
		private void Update ()
		{
			// The height is left alone until Initialize has assigned the item.
			if(_equipmentVO == null) return;
			_contentLayoutElement.preferredHeight = _enchantListParent.sizeDelta.y + BUFFER_HEIGHT;
		}
		
		public override void DisposeToolTip ()
		{
			base.DisposeToolTip ();
			Destroy (gameObject);
		}
	}
}
