/*
 * A Button whose child Text outline colour follows interactable. The original colour is captured
 * on first access and restored on enable; disable sets a fixed colour.
 */
using UnityEngine;
using UnityEngine.UI;
using Jalriren.Util;

namespace Jalriren.UI
{
	public class ColorOutlinedTextButton : Button
	{
		/// <summary>
		/// テキストのOutlineコンポーネント
		/// </summary>
		private Outline _outline = null;

		/// <summary>
		/// 通常状態テキストのOutline色
		/// </summary>
		private Color _outlineColor;

		/// <summary>
		/// Outlineコンポーネント
		/// </summary>
		Outline outline
		{
			get {
				if( _outline == null )
				{
					// The first access records the current outline colour as the normal one, so it
					// should happen before the colour is changed.
					var textChild = transform.FindDeep("Text", true);
					_outline = textChild.GetComponent<Outline>();

					_outlineColor = _outline.effectColor;
				}
				return _outline;
			}
		}

		/// <summary>
		/// インタラクティブ
		/// </summary>
		public new bool interactable
		{
			set {
				// Because this hides the base property with new, only assignments made through a
				// ColorOutlinedTextButton reference run this setter.
				base.interactable = value;
				if( value )
				{
					outline.effectColor = _outlineColor;
				}
				else
				{
					outline.effectColor = Utils.ConvertHexToColor( 0x4C4C4CFF );
				}
			}
		}
	}
}
