/*
 * Counts up a labelled soul total in the clear effect. SetData stores the final count and resets
 * the shown value to 0. GetTween returns a tween that counts the shown value up to that count over
 * the given seconds, and Awake binds the value to the text with an "x" prefix.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UniRx;

namespace Scenes.ExpeditionMenu.Result
{
	/// <summary>
	/// クリア演出のマナ獲得用クラス
	/// </summary>
	public class GetSoulsListItem : MonoBehaviour
	{
		/// <summary>ラベル用の部品</summary>
		[SerializeField]
		private Text _labelText;

		/// <summary>マナ数の部品</summary>
		[SerializeField]
		private Text _soulNumText;

		/// <summary>マナのアイコン</summary>
		[SerializeField]
		private RawImage _iconRawImage;

		/// <summary>
		/// マナ数部品のラベルをバインド
		/// </summary>
		private IDisposable _textSubscription;

		/// <summary>マナ数保持用のリアクティブプロパティ</summary>
		private ReactiveProperty<int> _currentSoulNum = new ReactiveProperty<int>();

		/// <summary>実際のマナ数</summary>
		private int _soulNum;

		/// <summary>データのセット</summary>
		/// <param name="soulNum"></param>
		/// <param name="labelText"></param>
		/// <param name="iconTexture2D"></param>
		public void SetData(int soulNum, string labelText, Texture2D iconTexture2D)
		{
			//ラベルのセット
			this._labelText.text = labelText;
			//アイコンのセット
			this._iconRawImage.texture = iconTexture2D;
			//実マナ数の保持
			this._soulNum = soulNum;
			//テキスト上のマナ数を０にリセット
			this._currentSoulNum.Value = 0;
		}

		/// <summary>
		/// マナ出現演出用Tween
		/// </summary>
		/// <returns></returns>
		public GoTween GetTween(float sec)
		{
			GoTweenConfig config = new GoTweenConfig();
			// The target is the absolute count from SetData, reached from whatever value is shown,
			// which is 0 right after SetData.
			config.intProp("Value", this._soulNum);
			
			return Go.to(_currentSoulNum, sec ,config);
		}

		private void Awake()
		{
			this._currentSoulNum.Select(
				(int a)=>
				{
					return "x" + a;
				}
			).SubscribeToText(this._soulNumText);
		}

		/// <summary>
		/// 破棄処理
		/// </summary>
		public void Dispose()
		{
			if (this._textSubscription != null)
			{
				this._textSubscription.Dispose();
				this._textSubscription = null;
			}
		}
	}
}
