/*
 * Shows one production facility from a GardenObjectVO as a button with a stack count and a
 * countdown timer. Assigning the VO through the private setter stops any running countdown and
 * reads left_sec. It then starts a one-second coroutine that adds a stack each time the timer runs
 * out, and redraws both texts. A tap selects the button, reports the VO to the callback given to
 * Initialize, and asks the server to produce when stacks exist; a long tap opens the detail
 * window.
 */
using System;
using System.Collections;
using Jalriren.Core;
using Jalriren.UI;
using Jalriren.VO;
using UnityEngine;
using UnityEngine.UI;

namespace Jalriren.SceneController
{
	/// <summary>
	/// 生産施設ボタン
	/// </summary>
	[RequireComponent(typeof(LongTap))]
	[RequireComponent(typeof(Button))]
	public class ProduceableFacilityButton : MonoBehaviour
	{
		/// <summary>
		/// 畑オブジェクトVO
		/// </summary>
		private GardenObjectVO _gardenObjectVO;

		/// <summary>
		/// LocalDispose runs first and nulls the field and the selection itself; the new VO, its
		/// left_sec and the coroutine are applied after it.
		/// </summary>
		public GardenObjectVO gardenObjectVO
		{
			get
			{
				return _gardenObjectVO;
			}
			private set
			{
				LocalDispose();

				_gardenObjectVO = value;

				if(_gardenObjectVO != null)
				{
					_leftSec = _gardenObjectVO.left_sec;
				}
				else
				{
					_leftSec = -1;
				}

				// Any left_sec of 0 or more starts the countdown; a null VO gives -1 and leaves
				// the countdown stopped.
				if(_leftSec > -1)
				{
					_coroutine = StartCoroutine(CoroutineUpdateLeftSec());
				}

				// The button is clickable only while a VO is assigned.
				button.interactable = (_gardenObjectVO != null);
				UpdateStackNumText();
				UpdateTimerText();
			}
		}

		/// <summary>
		/// Button
		/// </summary>
		private Button _button;
		/// <summary>
		/// Components are found on first use and cached; the text getters search children named
		/// "StackCountText" and "TimerText".
		/// </summary>
		private Button button
		{
			get
			{
				if(_button == null)
				{
					_button = GetComponent<Button>();
				}

				return _button;
			}
		}

		private Text _stackCountText;
		private Text stackCountText
		{
			get
			{
				if(_stackCountText == null)
				{
					_stackCountText = this.FindDeep("StackCountText", true).GetComponent<Text>();
				}

				return _stackCountText;
			}
		}

		private Text _timerText;
		private Text timerText
		{
			get
			{
				if(_timerText == null)
				{
					_timerText = this.FindDeep("TimerText", true).GetComponent<Text>();
				}

				return _timerText;
			}
		}

		/// <summary>
		/// Starts as a no-op so OnClick can call it without a null check.
		/// </summary>
		private System.Action<GardenObjectVO> _onSelected 
			= new System.Action<GardenObjectVO>(vo => {});

		/// <summary>
		/// 選択状態
		/// </summary>
		private bool _selected;

		public bool selected
		{
			get
			{
				return _selected;
			}
			// Every change repaints the button, red when selected and white otherwise.
			private set
			{
				_selected = value;
				UpdateButtonColor();
			}
		}

		public void Deselect()
		{
			selected = false;
		}

		/// <summary>
		/// 残り秒数
		/// </summary>
		private int _leftSec = -1;

		private LongTap _longTap;
		private LongTap longTap
		{
			get
			{
				if(_longTap == null)
				{
					_longTap = GetComponent<LongTap>();
				}
				return _longTap;
			}
		}

		private void Awake()
		{
			// A long tap opens the detail window, separately from OnClick.
			longTap.onLongTap = OpenDetailWindow;
		}

        /// <summary>
        /// コルーチン
        /// </summary>
        private Coroutine _coroutine;

		/// <summary>
		/// 初期化
		/// </summary>
		/// <param name="gardenObjectVO"></param>
		public void Initialize(GardenObjectVO gardenObjectVO, Action<GardenObjectVO> onSelected)
		{
			// Dispose resets the old state first, and the new callback is stored only after the
			// new VO is applied.
			Dispose();
			this.gardenObjectVO = gardenObjectVO;
			_onSelected = onSelected;
		}

		/// <summary>
		/// ボタンの色を「選択」、「非選択」に更新
		/// </summary>
		private void UpdateButtonColor()
		{
			ColorBlock colorBlock = button.colors;

			if(selected)
			{
				colorBlock.normalColor = Color.red;
				colorBlock.highlightedColor = Color.red;
			}
			else
			{
				colorBlock.normalColor = Color.white;
				colorBlock.highlightedColor = Color.white;
			}
			button.colors = colorBlock;
		}

		/// <summary>
		/// 畑オブジェクトVOを更新
		/// </summary>
		public void UpdateGardenObjectVO()
		{
			// Reassigns the held VO so left_sec, the timer and the texts are read again; this also
			// clears the selection.
			gardenObjectVO = _gardenObjectVO;
		}

		/// <summary>
		/// 時間経過でstackを+=1をするコルーチン
		/// </summary>
		/// <returns></returns>
		private IEnumerator CoroutineUpdateLeftSec()
		{
			while(true)
			{
				yield return new WaitForSeconds(1);
				// Ticks once a second. With left_sec 2 it goes to 1 and then 0, which adds a stack
				// and resets the timer to produce_min × 60 (5 minutes gives 300).
				_leftSec--;

				if(_leftSec < 1)
				{
					_gardenObjectVO.stack_count++;
					_leftSec = _gardenObjectVO.produce_min * 60;
				}

				// At max_stack the count is clamped, the timer is set to 0 so it hides, and the
				// coroutine is stopped.
				if(_gardenObjectVO.stack_count >= _gardenObjectVO.max_stack)
				{
					_gardenObjectVO.stack_count = _gardenObjectVO.max_stack;
					_leftSec = 0;
					StopCoroutine(_coroutine);
				}

				UpdateStackNumText();
				UpdateTimerText();
			}
		}

		/// <summary>
		/// stack_num表示を更新する
		/// </summary>
		private void UpdateStackNumText()
		{
			if(_gardenObjectVO != null && _gardenObjectVO.active)
			{
				// The count is shown only for an active VO with at least one stack.
				stackCountText.text = _gardenObjectVO.stack_count.ToString();
				// 0のときは非表示にする
				stackCountText.gameObject.SetActive(_gardenObjectVO.stack_count > 0);
			}
			else
			{
				stackCountText.gameObject.SetActive(false);
			}
		}

		/// <summary>
		/// 残り時間表示を更新する（残り時間がなければ非表示にする）
		/// </summary>
		private void UpdateTimerText()
		{
			if(_gardenObjectVO == null || !_gardenObjectVO.active)
			{
				timerText.gameObject.SetActive(false);
				return;
			}

			if(_leftSec > 0)
			{
				TimeSpan t = TimeSpan.FromSeconds(_leftSec);
				// Formats the hours, minutes and seconds components, so 3725 seconds gives
				// "01:02:05".
				var str = string.Format("{0:00}:{1:00}:{2:00}", (object)t.Hours, (object)t.Minutes, (object)t.Seconds);
				timerText.text = str;
				timerText.gameObject.SetActive(true);
			}
			else
			{
				timerText.gameObject.SetActive(false);
			}
		}

		/// <summary>
		/// 生産する
		/// </summary>
		private void Produce()
		{
			App.proxy.produceableFacilityProxy.Produce(_gardenObjectVO, (newGardenObjectVO, gardenProductionResultVOList, broken) => {
				WindowManager.OpenWithModal(
					ConfirmWindow.Build(
						"生産しました",
						"生産しました",
						null,
						"閉じる"), 
					true);

				// After the server replies, the held VO is reapplied, restarting its countdown and
				// redrawing the texts.
				UpdateGardenObjectVO();
			}, null);
		}

		/// <summary>
		/// 生産施設説明画面を開く
		/// </summary>
		public void OpenDetailWindow()
		{
			WindowManager.OpenWithModal(
				ProduceableFacilityDetailWindow.Build (
					_gardenObjectVO.name,
					"【仕様】\n生産施設はActiveにすると時計が進んで一定時間経過で生産できます。\nActiveかつスタックしているときにタップで生産します。\nロングタップでウィンドウが開きます。\nActiveにできる生産施設の最大数は決まっています（今は決め打ちで２）。",
					() => {
					},
					"閉じる"
				),
				true
			);
		}

		/// <summary>
		/// ローカル情報を破棄する
		/// </summary>
		private void LocalDispose()
		{
			// Stops the countdown coroutine together with any other coroutine on this component.
			StopAllCoroutines();
			_coroutine = null;
			_leftSec = -1;
			_gardenObjectVO = null;
			selected = false;
		}

        /// <summary>
        /// 破棄始末
        /// </summary>
        public void Dispose()
        {
			LocalDispose();
			// Replaced with a no-op rather than null so a later OnClick can still call it.
			_onSelected = new System.Action<GardenObjectVO>(vo => {});
        }

		public void OnClick()
		{
			selected = true;
			_onSelected(gardenObjectVO);

			// Produces only when at least one stack has accumulated; otherwise the tap just
			// selects.
			if(_gardenObjectVO.stack_count > 0)
			{
				Produce();
			}
		}
	}
}
