/*
 * Fills one row of the summon rate list from a GachaVO: new and rate-up markers, item name,
 * probability, and a button that reports the row's ItemVO.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Jalriren.VO;

namespace Scenes.SummonMenu.Gold {
	public class ItemSummonListItem : MonoBehaviour {
		[SerializeField]
		private GameObject _newCherryGO;
		[SerializeField]
		private GameObject _rateUpGO;
		[SerializeField]
		private Text _rateValue;
		[SerializeField]
		private Text _nameText;
		[SerializeField]
		private GameObject _kindIcon;
		[SerializeField]
		private Button _button;

		public void SetData(GachaVO gachaVO, Action<ItemVO> OnClickCallBack) {
			_newCherryGO.SetActive(gachaVO.is_new);
			_rateUpGO.SetActive(gachaVO.is_rate_up);
			_nameText.text = gachaVO.itemVO.name;
			// Formatted with three decimals and a percent sign, so 1.5 becomes "1.500%"; the value
			// is shown as given, not multiplied by 100.
			_rateValue.text = gachaVO.probability.ToString("0.000") + "%";
			// AddListener accumulates, so each SetData call on the same row adds another callback;
			// Dispose clears them all.
			_button.onClick.AddListener(() => {
				OnClickCallBack(gachaVO.itemVO);
			});
		}

		public void Dispose() {
			_button.onClick.RemoveAllListeners();
			Destroy(this.gameObject);
		}
	}
}
