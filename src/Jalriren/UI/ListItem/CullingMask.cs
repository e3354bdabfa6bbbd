/*
 * Culls list items by activating or deactivating each item's children as the item leaves or enters
 * the masked area. Awake finds the Content child. Every Update walks its children, skips those
 * without ListItemBase, and flips an item only when its current children state disagrees with
 * OutScrollRect.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Jalriren.UI.ListItem
{
	[RequireComponent(typeof(Mask))]
	[RequireComponent(typeof(Image))]
	public class CullingMask : MonoBehaviour
	{
		private const float BUFFER_Y = 10f; // 上下10自身をデフォルトで有効にするバッファ

		private Transform _listContent;

		private void Awake()
		{
			// 一つ下に存在するリストのコンテンツを取得
			_listContent = transform.FindChild("Content");
		}

		private void Update()
		{
			// 子供の一覧を取得
			foreach (Transform listItemTransform in _listContent)
			{
				// ListItemを参照
				var itemComp = listItemTransform.GetComponent<ListItemBase>();
				if (itemComp == null)
				{
					// そもそもListItemを持っていない場合
					continue;
				}
				// 子要素のアクティブとアイテムの表示位置から
				if (itemComp.isChildrenActive)
				{
					// 現在アクティブになっているアイテムは表示範囲外になったかどうか判定する
					if (OutScrollRect(listItemTransform))
					{
						// アクティブ状態を切り替えて、レイアウトを更新
						itemComp.SetChildrenActive(false);
					}
				}
				else
				{
					// 現在非アクティブになっているアイテムは表示範囲内になったかどうか判定する
					if (!OutScrollRect(listItemTransform))
					{
						// アクティブ状態を切り替えて、レイアウトを更新
						itemComp.SetChildrenActive(true);
					}
				}
			}
		}

		/// <summary>
		/// With BUFFER_Y at 10, an item 100 tall in a mask 400 tall is out above at a relative Y of
		/// 110 or more, and out below at -410 or less. Anything in between counts as visible.
		/// </summary>
		private bool OutScrollRect(Transform itemTransform)
		{
			// 上に外れているかどうか
			if (GetPosYRelativeMask(itemTransform) >= (itemTransform as RectTransform).sizeDelta.y + BUFFER_Y)
			{
				return true;
			}
			// 下に外れているかどうか
			if (GetPosYRelativeMask(itemTransform) <= -(transform as RectTransform).sizeDelta.y - BUFFER_Y)
			{
				return true;
			}
			// 外れていない
			return false;
		}

		/// <summary>
		/// マスクオブジェクトとの相対的なアイテムのローカル座標を取得する
		/// </summary>
		private float GetPosYRelativeMask(Transform itemTransform)
		{
			// マスクの中心位置座標とアイテムのポジション座標で計算
			var maskPos = (_listContent as RectTransform).localPosition;
			return maskPos.y + (itemTransform as RectTransform).localPosition.y;
		}
	}
}
