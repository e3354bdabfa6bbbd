/*
 * Lets the player choose how many select summons to run and which soul pays for them: the regular
 * soul named by the SummonVO, or the almighty soul from gameInfoVO. Build instantiates the prefab
 * held by SelectListSceneController and calls Initialize. Initialize stores the VO, resets the
 * count to 1, fills both soul panels and attaches the pay-button listeners, then calls
 * UpdateCounts. Every count button ends in UpdateCounts, which refreshes the required totals, the
 * colors and which buttons can be pressed. A pay button calls StartSelectSummon, which closes the
 * window, sends the summon request and loads the "SelectSummon" scene with the result.
 */
using UnityEngine;
using Jalriren.VO;
using UnityEngine.UI;
using Jalriren.Core;
using Jalriren.UI;
using Jalriren.Util;
using Jalriren.Proxy;

namespace Jalriren.SceneController
{
	public class SelectSummonWindow : WindowBase
	{
		[SerializeField]
		private GameObject _soulInfoGO;
		[SerializeField]
		private GameObject _almightySoulInfoGO;
		[SerializeField]
		private GameObject _useSoulButtonGO;
		[SerializeField]
		private GameObject _useAlmightySoulButtonGO;
		[SerializeField]
		private GameObject _countUpButtonGO;
		[SerializeField]
		private GameObject _countDownButtonGO;
		[SerializeField]
		private GameObject _count10UpButtonGO;
		[SerializeField]
		private GameObject _count10DownButtonGO;
		[SerializeField]
		private Text _countText;

		/// <summary>
		/// The number of summons to request; it starts at 1 and is read by the pay-button listeners
		/// at click time.
		/// </summary>
		private int _count;
		/// <summary>
		/// The upper bound for _count supplied by the caller; the count buttons also respect
		/// SUMMON_LIMIT_COUNT, so the effective maximum is the smaller of the two.
		/// </summary>
		private int _possibleNum;
		private SummonVO _summonVO;

		/// <summary>
		/// The per-request cap on _count, also used as the step size of the ±10 buttons.
		/// </summary>
		const int SUMMON_LIMIT_COUNT = 10;

		#region Unity Method

		protected override void Awake ()
		{
			base.Awake ();
		}

		#endregion

		/// <summary>
		/// The static factory; callers get a window that is already initialized with the VO and the
		/// bound.
		/// </summary>
		public static SelectSummonWindow Build (SummonVO summonVO, int possibleNum)
		{
			var window = Instantiate (SelectListSceneController.selectSummonWindowPrefab).GetComponent<SelectSummonWindow> ();
			window.Initialize (summonVO, possibleNum);
			return window;
		}

		#region Button Event

		public void OnClickCloseButton ()
		{
			AnimationClose ();
		}

		#endregion

		void Initialize (SummonVO summonVO, int possibleNum)
		{
			_summonVO = summonVO;
			_count = 1;
			_possibleNum = possibleNum;

			SetSoulInfos ();
			UpdateCounts ();
		}

		void SetSoulInfos ()
		{
			//所持ソウル情報
			_soulInfoGO.FindDeep ("Icon").GetComponent<RawImage> ().texture = App.Instance.itemIconManager.GetSoulIconTextureFromCode (_summonVO.require_soul_code);
			_soulInfoGO.FindDeep ("Name").GetComponent<Text> ().text = JobVO.getSoulKindName (_summonVO.require_soul_code);
			// This shows the per-summon amount only briefly: Initialize calls UpdateCounts right
			// after, which overwrites it with the total for _count.
			_soulInfoGO.FindDeep ("RequireNum").GetComponent<Text> ().text = _summonVO.require_soul_num.ToString ();
			_soulInfoGO.FindDeep ("HaveSoulInfo").FindDeep ("HaveNum").GetComponent<Text> ().text = InventoryProxy.GetItemNumFromSoul (_summonVO.require_soul_code).ToString ();

			//消費ソウル情報
			_useSoulButtonGO.FindDeep ("Icon").GetComponent<RawImage> ().texture = App.Instance.itemIconManager.GetSoulIconTextureFromCode (_summonVO.require_soul_code);
			_useSoulButtonGO.FindDeep ("Text").GetComponent<Text> ().text = JobVO.getSoulKindName (_summonVO.require_soul_code) + "を使う";

			//オールマイティーソウル所持情報
			_almightySoulInfoGO.FindDeep ("Icon").GetComponent<RawImage> ().texture = App.Instance.itemIconManager.GetSoulIconTextureFromCode (App.core.gameInfoVO.almighty_soul_item_code);
			_almightySoulInfoGO.FindDeep ("Name").GetComponent<Text> ().text = JobVO.getSoulKindName (App.core.gameInfoVO.almighty_soul_item_code);
			_almightySoulInfoGO.FindDeep ("RequireNum").GetComponent<Text> ().text = _summonVO.require_almighty_soul_num.ToString ();
			_almightySoulInfoGO.FindDeep ("HaveSoulInfo").FindDeep ("HaveNum").GetComponent<Text> ().text = InventoryProxy.GetItemNumFromSoul (App.core.gameInfoVO.almighty_soul_item_code).ToString ();

			// HasEnoughSoul is checked against the amount for a single summon; the check against
			// the total for the chosen count happens in UpdateCounts.
			bool haveEnoughAlmightySoul = App.proxy.inventoryProxy.HasEnoughSoul (App.core.gameInfoVO.almighty_soul_item_code, _summonVO.require_almighty_soul_num);
			//通常アイテム
			bool haveEnoughSoul = App.proxy.inventoryProxy.HasEnoughSoul (_summonVO.require_soul_code, _summonVO.require_soul_num);
			ColorOutlinedTextButton button = _useSoulButtonGO.GetComponent<ColorOutlinedTextButton> ();
			if (haveEnoughSoul) {
				button.interactable = true;
				// The lambda reads _count when it is clicked, not when it is added, so the count
				// chosen after opening the window is the one sent.
				button.onClick.AddListener (() => {
					StartSelectSummon (_summonVO.code, _summonVO.require_soul_code, _count);
				});
			} else {
				button.interactable = false;
				// No listener is attached in this branch, so this button can only start a summon
				// when the other branch ran; the held number turns red to show the shortage.
				_soulInfoGO.FindDeep ("HaveSoulInfo").FindDeep ("HaveNum").GetComponent<Text> ().color = Utils.ConvertHexToColor (0xFF4E4EFFu);
			}

			//オールマイティー
			ColorOutlinedTextButton almightyButton = _useAlmightySoulButtonGO.GetComponent<ColorOutlinedTextButton> ();
			if (haveEnoughAlmightySoul) {
				almightyButton.interactable = true;
				almightyButton.onClick.AddListener (() => {
					StartSelectSummon (_summonVO.code, App.core.gameInfoVO.almighty_soul_item_code, _count);
				});
			} else {
				almightyButton.interactable = false;
				_almightySoulInfoGO.FindDeep ("HaveSoulInfo").FindDeep ("HaveNum").GetComponent<Text> ().color = Utils.ConvertHexToColor (0xFF4E4EFFu);
			}

		}

		void StartSelectSummon (int summonCode, int useSoulCode, int count)
		{
			AnimationClose ();

			// The summon code, the chosen soul code and the count go to the server proxy, and the
			// rest runs in its callback with the result.
			App.proxy.summonProxy.Summon (summonCode, useSoulCode, count, (gachaResultVO) => {

				// Two controller callbacks: the first passes the received unit list to
				// BuildLoadAsseBundleNameList, and the second calls Initialize with the whole
				// result.
				SceneLoader.Instance.LoadSceneAsync ("SelectSummon", (controller) => {

					var selectSummonSceneController = (SelectSummonSceneController)controller;
					selectSummonSceneController.BuildLoadAsseBundleNameList (gachaResultVO.receiveUnitVOList);

				}, (controller) => {
					
					var selectSummonSceneController = (SelectSummonSceneController)controller;
					selectSummonSceneController.Initialize (gachaResultVO);

				});

			});
		}

		#region Button Events

		public void OnClickCountUp ()
		{
			// This increases only while _count is below both _possibleNum and the cap of 10, so
			// single steps never pass either limit.
			if (_count < _possibleNum && _count < SUMMON_LIMIT_COUNT) {
				_count++;
				UpdateCounts ();
			}
		}

		public void OnClickCount10Up ()
		{
			// For example, with _possibleNum 25 and _count 3 the count becomes 13 and is then
			// clamped to 10; with _possibleNum 7 and _count 3, 13 is over 7, so the count becomes
			// 7.
			if (_count + SUMMON_LIMIT_COUNT <= _possibleNum) {
				_count += SUMMON_LIMIT_COUNT;
			} else {
				_count = _possibleNum;
			}

			if (_count > SUMMON_LIMIT_COUNT) {
				_count = SUMMON_LIMIT_COUNT;
			}

			UpdateCounts ();
		}

		public void OnClickCountDown ()
		{
			if (_count > 1) {
				_count--;
				UpdateCounts ();
			}
		}

		public void OnClickCount10Down ()
		{
			// Since _count never goes above 10 through these handlers, 10 minus 10 is below 1, so
			// in practice this always lands on 1.
			if (_count - SUMMON_LIMIT_COUNT >= 1) {
				_count -= SUMMON_LIMIT_COUNT;
			} else {
				_count = 1;
			}
			UpdateCounts ();
		}

		#endregion

		#region UI 

		void UpdateCounts ()
		{
			_countText.text = _count.ToString ();
			// Totals are the per-summon requirement times the count, for example 5 per summon × 3
			// = 15.
			_soulInfoGO.FindDeep ("RequireNum").GetComponent<Text> ().text = (_summonVO.require_soul_num * _count).ToString ();
			_almightySoulInfoGO.FindDeep ("RequireNum").GetComponent<Text> ().text = (_summonVO.require_almighty_soul_num * _count).ToString ();

			// Red marks that the count sits at either limit, the caller's bound or 10.
			if (_count == _possibleNum || _count == SUMMON_LIMIT_COUNT) {
				_countText.color = Color.red;
			} else {
				_countText.color = Color.black;
			}

			if (_count == 1) {
				_countDownButtonGO.GetComponent<Button> ().interactable = false;
				_count10DownButtonGO.GetComponent<Button> ().interactable = false;
			} else {
				_countDownButtonGO.GetComponent<Button> ().interactable = true;
				_count10DownButtonGO.GetComponent<Button> ().interactable = true;
			}

			// The up buttons are disabled at the same limits, matching the red count text.
			if (_count == _possibleNum || _count == SUMMON_LIMIT_COUNT) {
				_countUpButtonGO.GetComponent<Button> ().interactable = false;
				_count10UpButtonGO.GetComponent<Button> ().interactable = false;

			} else {
				_countUpButtonGO.GetComponent<Button> ().interactable = true;
				_count10UpButtonGO.GetComponent<Button> ().interactable = true;
			}

			// This compares the total for the current count with the held amount and enables or
			// disables the pay button, overriding the state SetSoulInfos set. For example, 5 × 3 =
			// 15 needed against 12 held disables it.
			if (_summonVO.require_soul_num * _count > InventoryProxy.GetItemNumFromSoul (_summonVO.require_soul_code)) {
				_useSoulButtonGO.GetComponent<Button> ().interactable = false;
			} else {
				_useSoulButtonGO.GetComponent<Button> ().interactable = true;
			}
			if (_summonVO.require_almighty_soul_num * _count > InventoryProxy.GetItemNumFromSoul (App.core.gameInfoVO.almighty_soul_item_code)) {
				_useAlmightySoulButtonGO.GetComponent<Button> ().interactable = false;
			} else {
				_useAlmightySoulButtonGO.GetComponent<Button> ().interactable = true;
			}
		}



		#endregion

		protected override void Dispose ()
		{
			base.Dispose ();
			// After base cleanup the whole window object is destroyed.
			Destroy (gameObject);
		}

	}
}
