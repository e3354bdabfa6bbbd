/*
 * Builds the scrollable list of purchasable items and owns its GameObjects. Load loads the scene
 * and passes the item list and age type to Init. If the list is empty, Init shows a notice that
 * leads back to the shop menu; otherwise it builds the rows with SetList and scrolls to the top.
 * Each item receives this controller, the full list, its own item and the age type, and can
 * disable every item's button through DisableAllButtons. Dispose runs when the scene quits and
 * destroys the items and row containers before the base disposal.
 */
using LitJson;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.Linq;
using Jalriren.UI;
using Jalriren.Core;
using Jalriren.VO;
using Jalriren.Util;
using Prime31;
using Scenes.ShopMenu;


namespace Jalriren.SceneController
{
	public class PowerShopSceneController : SceneControllerBase
	{
        [SerializeField]    // リストのプレハブ
        private GameObject powerListPrefab;
        [SerializeField]    // 通常アイテムのプレハブ
        private GameObject powerListItemPrefab;
		[SerializeField]    // 長期アイテムのプレハブ
		private GameObject powerListItemLongPrefab;

		// 課金用情報
		private List<PowerItemVO> _vos;
		/// <summary>
		/// Row containers created by SetList, each holding up to two slots; ClearList destroys
		/// them.
		/// </summary>
		private List<GameObject> _powerListList;
		/// <summary>
		/// Every instantiated item, in creation order; EnableAllButtons and DisableAllButtons walk
		/// this list.
		/// </summary>
		private List<GameObject> _powerItemList;
        private int _ageType;

		// シーン名
		public override string sceneName
		{
			get
			{
				return "PowerShop";
			}
		}

        // 開始時処理
		public static void Load(List<PowerItemVO> vos, int age_type)
		{
            SceneLoader.Instance.LoadSceneAsync("PowerShop", (c) => {
                ((PowerShopSceneController)c).Init(vos, age_type);
            });
        }
		protected override void Awake()
		{
			base.Awake();
			
			// 戻るボタン押下時の遷移先
			this.onReturnButtonClickDefault = ShopMenuSceneController.Load;
		}

		private void Init(List<PowerItemVO> vos, int age_type)
		{
			// リスト用情報作成
			if (this._powerItemList == null)
			{
				this._powerItemList = new List<GameObject>();
			}
			if (this._powerListList == null)
			{
				this._powerListList = new List<GameObject>();
			}

			this._vos = vos;
			this._ageType = age_type;

			// vo が取得できない場合はショップのトップへ戻る
			if (!this._vos.Any())
			{
				ConfirmWindow confirm = ConfirmWindow.Build("確認", "現在、神力を購入することができません。", ShopMenuSceneController.Load);
				WindowManager.OpenWithModal(confirm);
				return;
			}

			// リスト作成
			SetList();

			// リストの位置を先頭に設定
			ScrollRect sr = this.FindDeep("PowerItemList", false).GetComponent<ScrollRect>();
			// Zeroes the content's vertical offset and sets the normalized position to 1, which is
			// the top. StopMovement then cancels any remaining scroll inertia, so the list stays
			// on the first row.
			sr.content.anchoredPosition = new Vector2(sr.content.anchoredPosition.x, 0);
			sr.verticalNormalizedPosition = 1.0f;
			sr.StopMovement();
		}

		// リスト作成 アイテムを順次追加
		private void SetList()
		{
			// Items are placed in ascending sort_order, but each item still receives the unsorted
			// _vos list.
			var vos = this._vos.OrderBy(vo => vo.sort_order);
            // Slot counter: row n holds slots 2n-2 and 2n-1. Example with kinds 1,1,2,1: slots 0
            // and 1 go to PowerList1, and the long item starts at slot 2 in PowerList2 and moves i
            // to 4. The last item therefore goes to PowerList3.
            int i = 0; //アイテムを作成した枠の数
            foreach (var vo in vos)
            {
				// 通常アイテムは1枠、長期アイテムは2枠を使う
				GameObject powerListItemGO = null;		//生成用
				int listCount = 0;					//使用する枠の数
				if (vo.kind == 1) {
					powerListItemGO = this.powerListItemPrefab;
					listCount = 1;
				} else if (vo.kind == 2) {
					powerListItemGO = this.powerListItemLongPrefab;
					listCount = 2;
				}
					
				//作成
				var listItemGO = Instantiate(powerListItemGO) as GameObject;
				//リストの作成
                var powerListGO = this.FindDeep("PowerList" + (i / 2 + 1), true);    // ２枠ずつ1リスト
				// リストがなければ生成
                if (powerListGO == null)
                {
					powerListGO = Instantiate(this.powerListPrefab) as GameObject;
					powerListGO.name = "PowerList" + (i / 2 + 1);
					powerListGO.transform.SetParent(mainContentGO.FindDeep("PowerItemList", false).GetComponent<ScrollRect>().content, false);
                    this._powerListList.Add(powerListGO);
                }
                // リストの追加および表示情報の設定
                listItemGO.transform.SetParent(powerListGO.transform, false);
                listItemGO.GetComponent<PowerListItem>().Init(this, this._vos, vo, this._ageType);
                this._powerItemList.Add(listItemGO);
				i += listCount;	//リストの個数分だけ増やす
            }
        }
        
		// リスト初期化
		private void ClearList()
		{
			if (this._powerItemList != null)
			{
				// Items are destroyed before the rows that contain them. Both lists are then
				// emptied, so a second ClearList does nothing.
				this._powerItemList.ForEach(item => Destroy(item.gameObject));
				this._powerItemList.Clear();
			}
			if (this._powerListList != null)
			{
				this._powerListList.ForEach(list => Destroy(list.gameObject));
				this._powerListList.Clear();
			}
		}
		
		// 終了時処理
		protected override void OnQuitCompleteLocal()
		{
			this.Dispose();
		}

		public override void Dispose() {
			this.ClearList();
			base.Dispose();
		}

		// ボタン押下無効化/有効化
		public void EnableAllButtons() {
			this._powerItemList.ForEach((listItem) => {
				listItem.GetComponent<PowerListItem>().EnableButton();
			});
		}
		
		public void DisableAllButtons() {
			this._powerItemList.ForEach((listItem) => {
				listItem.GetComponent<PowerListItem>().DisableButton();
			});
		}

        //特定商取引法のWebView表示
        public void OnClickSpecifiedCommercialTransactionsLawButton() {
            App.webView.Show(ServerConfig.Instance.siteHost + "/trade", "特定商取引法", false);
        }

        //利用規約
        public void OnClickTermsOfServiceButton() {
            App.webView.Show(ServerConfig.Instance.siteHost + "/terms", "利用規約", false);
        }
    }
}
