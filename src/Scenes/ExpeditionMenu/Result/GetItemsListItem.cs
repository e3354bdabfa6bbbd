/*
 * One cell of the clear effect's item list: it first shows an envelope icon and then pops out the
 * item. SetData fills the icon, the envelope texture chosen by rarity, the name, the count and the
 * bonus marks, and hooks up the button. GetTween returns a flow that shrinks the envelope and pops
 * the item with a sound while the name mask widens at the same time. The button passes the item to
 * its callback only after that flow has completed. Awake binds the mask width property to the
 * mask's RectTransform.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Jalriren.UI;
using Jalriren.VO;
using Jalriren.Core;
using Jalriren.Sound;
using UniRx;

namespace Scenes.ExpeditionMenu.Result
{
	/// <summary>
	/// クリア演出の獲得アイテム一覧のセル
	/// </summary>
	public class GetItemsListItem : MonoBehaviour
	{
		/// <summary>マスクの幅</summary>
		private const float TO_MASK_WIDTH = 210f;

		/// <summary>アイテム名表示テキスト</summary>
		[SerializeField]
		private Text _itemNameText;

		/// <summary>アイテム数表示テキスト</summary>
		[SerializeField]
		private Text _itemNumText;

		/// <summary>アップアイコンのオブジェクト</summary>
		[SerializeField]
		private GameObject _upIconGO;

		/// <summary>曜日補正のオブジェクト</summary>
		[SerializeField]
		private GameObject _weekBonusIconGO;

		/// <summary>アイテム名マスク</summary>
		[SerializeField]
		private RectTransform _itemNameMaskRT;

		///<summary>アイテムアイコン</summary>
		[SerializeField]
		private ItemIcon _itemIcon;

		/// <summary>アイテム封筒アイコン</summary>
		[SerializeField]
		private RectTransform _envelopeItemIconRT;

		/// <summary>アイテムアイコン</summary>
		[SerializeField]
		private RectTransform _itemIconRT;

		/// <summary>ボタン</summary>
		[SerializeField]
		private Button _button;

		/// <summary>自分のVO</summary>
		private ItemVO _itemVO;

		/// <summary>アニメーション終了フラグ</summary>
		private bool _isPopEnd;

		/// <summary>ボーナスフラグ</summary>
		private bool _isBonus;

		/// <summary>リアクティブプロパティ</summary>
		private ReactiveProperty<float> _itemNameMaskWidth = new ReactiveProperty<float>();

		/// <summary>SE再生コンポーネント</summary>
		SEContainer _seContainer;

		/// <summary>ボーナスかどうか</summary>
		public bool isBonus
		{
			get
			{
				return this._isBonus;
			}
		}

		private void Awake()
		{
			this._itemNameMaskWidth.Subscribe(
				(float a)=>
				{
					// Only the width changes; the mask's height is kept.
					this._itemNameMaskRT.sizeDelta = new Vector2(a, this._itemNameMaskRT.sizeDelta.y);
				});
		}

		/// <summary>
		/// アイテムのセットアップ
		/// </summary>
		/// <param name="itemVO">ItemVOの参照</param>
		/// <param name="isBonus">ボーナスかどうか</param>
		/// <param name="onClickCallBack">長押し等の説明ウインドウ表示処理を引き渡す</param>
		public void SetData( ItemVO itemVO, bool isBonus, Action<ItemVO> onClickCallBack)
		{
			this._itemVO = itemVO;
			//アイテムアイコンのセット
			this._itemIcon.SetItemIcon( itemVO );
			this._envelopeItemIconRT.GetComponent<RawImage>().texture = Jalriren.Core.App.Instance.itemIconManager.GetEnvelopeIconTexture(this._itemVO.rarity);
			//アイテム名
			this._itemNameText.text = this._itemVO.name;
			//獲得数
			this._itemNumText.text = "x" + this._itemVO.num;
			//ボーナスかどうか
			this._isBonus = isBonus;
			//ボーナスフラグをもとにアップアイテムアイコンの表示切替
			this._upIconGO.SetActive(isBonus);
			//曜日補正アイテムアイコンの表示切替
			this._weekBonusIconGO.SetActive( itemVO.is_wday_bonus);
			//アップSE再生コンポーネント
			this._seContainer = this.GetComponent<SEContainer>();
			//ボタン処理
			_button.onClick.AddListener(
				()=>
				{
					if( onClickCallBack != null && this._isPopEnd )
					{
						onClickCallBack( this._itemVO );
					}
				}
			);
		}

		/// <summary>
		/// ゲットアイテム封筒からアイテムが出現する演出
		/// </summary>
		/// <returns>演出のFlow(シーンからこれを参照してCallbackを作る)</returns>
		public GoTweenFlow GetTween()
		{
			// 封筒が消えてからアイテムが表示されるアニメーションを作る
			var chain = new GoTweenChain();
			// The envelope scales to 0 over 0.1 s.
			chain.append(this._envelopeItemIconRT.scaleTo(0.1F, 0F));

			// The item grows to 1.5 in 0.25 s, plays the sound at that peak, then settles to 1 in
			// 0.1 s, so the chain lasts 0.45 s. The sound needs an SEContainer on this same
			// object, fetched in SetData.
			var showTween = this._itemIconRT.scaleTo(0.25F, 1.5F);
			showTween.setOnCompleteHandler(
				(tween) =>
				{
					
					this._seContainer.PlaySE();
				}
			);
			
			chain.append(showTween);
			chain.append(this._itemIconRT.scaleTo(0.1F, 1F));

			var flow = new GoTweenFlow();
			// 同時に実行する
			flow.insert(0F, chain);
			// The mask widens from its current width to 210 over 0.3 s, alongside the chain. The
			// flow ends when the longer, 0.45 s chain ends.
			flow.insert(0F, this.GetTextMaskTween(0.3F));
			//アニメーション終了設定
			flow.setOnCompleteHandler(
				(t)=>
				{
					this._isPopEnd = true;
				}
			);
			return flow;
		}

		/// <summary>
		/// テキストマスク用のTween
		/// </summary>
		/// <param name="sec">かかる秒数</param>
		/// <returns></returns>
		private GoTween GetTextMaskTween(float sec)
		{
			GoTweenConfig config = new GoTweenConfig();

			config.floatProp("Value", GetItemsListItem.TO_MASK_WIDTH);
			return Go.to(_itemNameMaskWidth, sec, config);
		}
	}	
}
