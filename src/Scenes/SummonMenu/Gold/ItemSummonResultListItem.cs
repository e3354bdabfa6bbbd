/*
 * Fills one row of the summon result list from a GachaResultItemVO, showing the new marker and
 * item name and passing the row's ItemVO to the callback when its button is tapped.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Jalriren.VO;

namespace Scenes.SummonMenu.Gold {
	public class ItemSummonResultListItem : MonoBehaviour {
		[SerializeField]
		private GameObject _newCherryGO;
		[SerializeField]
		private Text _nameText;
		[SerializeField]
		private GameObject _kindIcon;
		[SerializeField]
		private Button _button;

		public void SetData(GachaResultItemVO gachaResultItemVO, Action<ItemVO> OnClickCallBack) {
			_newCherryGO.SetActive(gachaResultItemVO.is_new);
			_nameText.text = gachaResultItemVO.itemVO.name;
			_button.onClick.AddListener(() => {
				OnClickCallBack(gachaResultItemVO.itemVO);
			});
		}

		/// <summary>
		/// Listeners are removed before the object is destroyed, which drops the closures holding
		/// the result item and callback.
		/// </summary>
		public void Dispose() {
			_button.onClick.RemoveAllListeners();
			Destroy(this.gameObject);
		}
	}
}
