/*
 * Draws one row of the training unit list. On each bind it ties the remaining-time text to the
 * item's elapsed-time counter, rewires the button to the item's callback, and switches the state
 * display. Remaining time is left_sec minus elapsed seconds, floored at zero, so left_sec 90 after
 * 30 ticks shows 60 seconds. Cells are reused, so the old subscription and button listeners are
 * dropped before new ones are attached.
 */
using System;
using UnityEngine;
using UniRx;
using Jalriren.VO;
using Jalriren.Core;
using Jalriren.Util;
using Jalriren.UI;

namespace Scenes.UnitMenu.TravelUnitsList
{
    public class TravelUnitsListItem : TableViewCell<UnitsListItemVO>
    {
		private const float UP_AND_DOWN_BASE_ANCHORED_Y = -25f;
		private UnitVO _unitVO;
		[SerializeField] private System.Action _updateAllcallBack;
		[SerializeField] private UnityEngine.UI.Button _button;
		[SerializeField] private UnityEngine.UI.Image _backImage;
		[SerializeField] private GameObject _travelingGO;
		[SerializeField] private GameObject _returnableGO;
		[SerializeField] private GameObject _timeGO;
		[SerializeField] private UnityEngine.UI.Text _leftSecText;
		[SerializeField] private RectTransform _returnableRT;
		private IDisposable _returnableTimerSubscription;

		private void Awake()
		{
		}

		private void SubscribeReturnableTimer(UnitsListItemVO unitsListItemVO)
		{
			// A reused cell would otherwise keep writing the previous unit's time into this text.
			this.DisposeTimerSubscription();
			this._returnableTimerSubscription = unitsListItemVO.leftSecFromAPICalled.Select( (a) => {
				return Utils.ConvertSecToTimeString(Math.Max(unitsListItemVO.unitVO.left_sec - a, 0.0f), true, true);
			}).SubscribeToText(this._leftSecText);
		}

		private void DisposeTimerSubscription()
		{
			if(this._returnableTimerSubscription != null){
				this._returnableTimerSubscription.Dispose();
				this._returnableTimerSubscription = null;
			}
		}

        public override void UpdateContent (UnitsListItemVO unitsListItemVO)
        {
			this._unitVO = unitsListItemVO.unitVO;

			this.SubscribeReturnableTimer(unitsListItemVO);

			var unitInfoUI = base.transform.GetComponent<Jalriren.UI.UnitInfoGameObject>();
			unitInfoUI.SetData(unitsListItemVO.unitVO, unitsListItemVO.texture);

			// Old listeners are cleared so a reused cell invokes only the current item's callback.
			this._button.onClick.RemoveAllListeners();
			this._button.onClick.AddListener(
				() => {
					unitsListItemVO.callback(this._unitVO);
				});

			SetState();
        }

		/// <summary>
		/// 状態ごとで表示を切り替える
		/// </summary>
		private void SetState()
		{
			// Returnable shows the return marker, training shows the marker and the countdown, and
			// idle shows neither, each with its own background color.
			if(this._unitVO.returnable){
				this._travelingGO.SetActive(false);
				this._returnableGO.SetActive(true);
				this._timeGO.SetActive(false);
				this._backImage.color = Utils.ConvertHexToColor(0xffa6ecff);
			}else if(this._unitVO.traveling){
				this._travelingGO.SetActive(true);
				this._returnableGO.SetActive(false);
				this._timeGO.SetActive(true);
				this._backImage.color = Utils.ConvertHexToColor(0x4de070ff);
			}else{
				this._travelingGO.SetActive(false);
				this._returnableGO.SetActive(false);
				this._timeGO.SetActive(false);
				this._backImage.color = Utils.ConvertHexToColor(0xf5e778ff);
			}
		}

		public void DestoryAndDisposeSubscription()
		{
			// The time subscription is disposed before the object is destroyed, so the text is not
			// left subscribed to the shared counter.
			this.DisposeTimerSubscription();
			Destroy(this.gameObject);
		}
    }
}
