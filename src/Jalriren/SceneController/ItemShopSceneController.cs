/*
 * Drives the shop screen for one NPC code. Load refreshes the inventory, loads the scene and calls
 * Initialize, which stores the code and sets the header. On each entry the onBeforeEnter handler
 * destroys the old rows, filters the shop items by that code and builds one row per item, passing
 * every row ChangePriceText so the shown total is recomputed whenever a row changes.
 * OnClickBuyButton gathers the rows with a positive count into the purchase list and opens a
 * confirmation window. Its Yes callback sends the purchase, reloads the inventory and resets the
 * rows, and the buy button stays disabled while the window is open.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Jalriren.Core;
using Jalriren.VO;
using Jalriren.UI;
using Scenes.School.ItemShop;

namespace Jalriren.SceneController {
	/// <summary>
	/// アイテムショップ画面ラップクラス
	/// </summary>
	public class ItemShopSceneController : SceneControllerBase {


		#region Field

		[SerializeField] GameObject npcChipGO;
		[SerializeField] GameObject npcTextGO;
		[SerializeField] GameObject itemListGO;
		[SerializeField] GameObject buyButtonGO;
		[SerializeField] GameObject sumPriceGO;
		[SerializeField] GameObject itemShopListItemPrefab;
		[SerializeField] Texture[] _npcTexture;			//NPCのイメージ
		[SerializeField] Texture moneyTexture;				//文のアイコンイメージ
		[SerializeField] Texture powerTexture;				//神力アイコンイメージ
		[SerializeField] GameObject itemShopYesNoWindowPrefab;

		/// <summary>
		/// Selects the item filter, header, icon, NPC line and picture; only 201 and 202 have
		/// branches, so any other code leaves an empty line, a null picture and the header and icon
		/// unchanged.
		/// </summary>
		int _npcCode;
		/// <summary>
		/// Last total computed by ChangePriceText; both the confirmation text and BuyMultiple read
		/// it, so it must be current before a purchase.
		/// </summary>
		int _sumPriceCount;
		/// <summary>
		/// Deferred LINQ query: it reads _npcCode when SetListItem enumerates it, not when it is
		/// assigned.
		/// </summary>
		IEnumerable<ItemShopItemVO> _itemShopItemVOs;
		List<ItemShopListItem> _listItemList = new List<ItemShopListItem>();
		/// <summary>
		/// One single-entry map per purchased row, shopItemCode to count, for example [{5:2},{9:1}]
		/// for two selected rows.
		/// </summary>
		List<Dictionary<int, int>> _buyItemInfoList = new List<Dictionary<int, int>>();
		#endregion

		#region Property

		override public string sceneName {
			get {
				return "ItemShop";
			}
		}

		override public string explainText {
			get {
				return string.Empty;
			}
		}

		#endregion

		#region Function

		public static void Load(int npcCode) {
			//所持アイテムリストを先に取得しないと表示がおかしくなってしまう
			App.proxy.inventoryProxy.LoadInventory(() => {
				SceneLoader.Instance.LoadSceneAsync("ItemShop", (SceneControllerBase controller) => {
					ItemShopSceneController itemShopController = controller as ItemShopSceneController;
					itemShopController.Initialize(npcCode);
				});
			});
		}

		protected override void Awake() {
			base.Awake();

			// Runs on every entry, so rows left from an earlier visit are destroyed first and the
			// scroll view returns to the top (1.0 is the top for verticalNormalizedPosition).
			onBeforeEnter += () => {
				foreach (ItemShopListItem itemShopListItem in _listItemList) {
					Destroy(itemShopListItem.gameObject);
				}
				_listItemList.Clear();

				GameObject ss = this.FindDeep("ItemShopScrollView", true);
				ss.GetComponent<ScrollRect>().verticalNormalizedPosition = 1.0f;


				_itemShopItemVOs = App.core.itemShopItemVOs.Where(vo => {
					return vo.npc_code == _npcCode;
				});

				//ボタンのクリックアニメーションがされていない状態で遷移してきた場合に備える
				buyButtonGO.GetComponent<Button>().interactable = true;

				GameObject npcText = npcTextGO.FindDeep("Text");
				npcText.GetComponent<Text>().text = GetNpcSerif();

				npcChipGO.GetComponent<RawImage>().texture = GetNpcTexture();

				if (_npcCode == 201) {	//道具屋の場合
					GameObject sumPriceIcon = sumPriceGO.FindDeep("SumPriceIcon");
					sumPriceIcon.GetComponent<RawImage>().texture = moneyTexture;
				} else if (_npcCode == 202) {	//行商人の場合
					GameObject sumPriceIcon = sumPriceGO.FindDeep("SumPriceIcon");
					sumPriceIcon.GetComponent<RawImage>().texture = powerTexture;
				}

				// Called while the row list is still empty, so the total first shows 0; each row
				// built next can call it again through its callback.
				ChangePriceText();
				SetListItem();
			};

			onReturnButtonClickDefault = () => {
				SchoolSceneController.Load();
			};

			// The NPC speech balloon starts animating only after the enter transition has
			// finished.
			onEnterComplete += npcTextGO.GetComponent<BalloonMove>().StartAnimation;
		}


		/// <summary>
		/// The code must be set before the rows are built, because the item filter and the NPC
		/// line, picture and icon all branch on it.
		/// </summary>
		public void Initialize(int npcCode) {
			_npcCode = npcCode;

			if (_npcCode == 201) {
				transform.FindDeep("HeaderText", true).GetComponent<Text>().text = "道具屋";
			} else if (_npcCode == 202) {
				transform.FindDeep("HeaderText", true).GetComponent<Text>().text = "行商人";
			}
		}

		/// <summary>
		/// ショップに表示するアイテムのリストを組み立てる
		/// </summary>
		private void SetListItem() {
			foreach (ItemShopItemVO vo in _itemShopItemVOs) {
				GameObject obj = GameObject.Instantiate(itemShopListItemPrefab);
				// Each row receives the NPC code, its item data and ChangePriceText as its change
				// callback.
				obj.GetComponent<ItemShopListItem>().Initialize(_npcCode, vo, ChangePriceText);
				// Passing false for worldPositionStays keeps the prefab's local layout under the
				// list container.
				obj.transform.SetParent(itemListGO.transform, false);
				_listItemList.Add(obj.GetComponent<ItemShopListItem>());
			}
		}

		/// <summary>
		/// 合計金額・神力表示変更処理（各ItemShopListItemから呼び出すためにpublicにします）
		/// </summary>
		public void ChangePriceText() {
			// Sums price × count over all rows, for example 100×3 + 250×2 = 800; with no rows or
			// all counts at zero the total is 0.
			int Price = 0;
			foreach (ItemShopListItem itemShopItem in _listItemList) {
				Price += itemShopItem.price * itemShopItem.count;
			}
			_sumPriceCount = Price;
			// Thousands separator with no decimals: 12345 becomes "12,345" and 0 becomes "0".
			string str = string.Format("{0:#,0}", _sumPriceCount);
			sumPriceGO.FindDeep("PriceText").GetComponent<Text>().text = str.ToString();
		}

		/// <summary>
		/// Buyボタンを押した時の処理
		/// </summary>
		public void OnClickBuyButton() {
			// Both the purchase list and the body text are rebuilt from the rows on each press, so
			// a cancelled attempt leaves nothing behind.
			_buyItemInfoList.Clear();
			List<Dictionary<int, int>> tmpBuyItemInfoList = new List<Dictionary<int, int>>();
			string infoString = string.Empty;



			//サーバーへ送信する購入情報を作る処理
			foreach (ItemShopListItem itemShopItem in _listItemList) {
				if (itemShopItem.count > 0) {
					Dictionary<int, int> BuyItemAmount = new Dictionary<int, int>();
					BuyItemAmount.Add(itemShopItem.shopItemCode, itemShopItem.count);
					tmpBuyItemInfoList.Add(BuyItemAmount);
					// Each selected row adds one line, such as "name × 2", to the window body.
					infoString += itemShopItem.itemName + " × " + itemShopItem.count.ToString() + "\n";
				}
			}

			_buyItemInfoList = tmpBuyItemInfoList;

			//買うアイテムが入っていれば確認ウィンドウを呼ぶ
			if (tmpBuyItemInfoList.Count != 0) {
				// With nothing selected no window opens and the button stays enabled; otherwise it
				// stays disabled until Yes or No runs.
				buyButtonGO.GetComponent<Button>().interactable = false;

				string infoTitle = string.Empty;
				string priceSum = string.Format("{0:#,0}", _sumPriceCount);

				// The unit word follows the NPC code, so 1500 with code 201 gives "1,500文"; other
				// codes leave the title prefix empty.
				if (_npcCode == 201) {
					infoTitle = priceSum + "文";
				} else if (_npcCode == 202) {
					infoTitle = priceSum + "神力";
				}

				// A new window is created from the prefab on each press; its Dispose destroys its
				// own object.
				var itemShopYesNoWindow = Instantiate(itemShopYesNoWindowPrefab).GetComponent<ItemShopYesNoWindow>();
				itemShopYesNoWindow.Build(
					"購入確認",
					infoTitle + "を消費して、\n以下のアイテムを購入します。\n",
					infoString,
					OnClickBuyYes,
					OnClickBuyNo,
					"購入",
					"取り消し"
				);
				WindowManager.OpenWithModal(itemShopYesNoWindow);
			}
		}

		/// <summary>
		/// Buyボタンを押した時の「はい」ボタンの処理
		/// </summary>
		public void OnClickBuyYes() {
			// Sends the NPC code, the cached total and the purchase list; the completion callback
			// reloads the inventory, then resets every row and recomputes the total back to 0.
			App.proxy.shopProxy.BuyMultiple(_npcCode, _sumPriceCount, _buyItemInfoList, () => {
				App.proxy.inventoryProxy.LoadInventory(() => {
					WindowManager.OpenWithModal(ConfirmWindow.Build("購入完了", "購入しました。", null, "閉じる"));

					buyButtonGO.GetComponent<Button>().interactable = true;

					//購入した数量を初期化
					foreach (ItemShopListItem itemShopItem in _listItemList) {
						itemShopItem.ResetItemInfo();
					}

					ChangePriceText();
				});
			});
			buyButtonGO.GetComponent<Button>().interactable = true;
		}

		/// <summary>
		/// Buyボタンを押した時の「いいえ」ボタンの処理
		/// </summary>
		public void OnClickBuyNo() {
			//（何もせずにアラートを消す）
			buyButtonGO.GetComponent<Button>().interactable = true;
		}

		/// <summary>
		/// Npc台詞取得処理
		/// </summary>
		/// <returns>台詞</returns>
		string GetNpcSerif() {
			// Codes other than 201 and 202 return the empty string.
			string str = string.Empty;

			switch (_npcCode) {
				case 201:
					str = "いらっしゃい！色々と取り揃えてるよ！";		//道具屋
					break;
				case 202:
					str = "いいものを仕入れてきたよ。\n神力と交換してあげよう。";		//行商人
					break;

			}


			return str;
		}

		/// <summary>
		/// Npcイメージ取得処理
		/// </summary>
		/// <returns>イメージ</returns>
		Texture GetNpcTexture() {
			// _npcTexture needs at least two entries: index 0 for code 201 and index 1 for 202;
			// other codes give null.
			Texture tex = null;

			switch (_npcCode) {
				case 201:
					tex = _npcTexture[0];
					break;
				case 202:
					tex = _npcTexture[1];
					break;
			}


			return tex;
		}

		/// <summary>
		/// 解放処理
		/// </summary>
		protected override void OnQuitCompleteLocal() {
			// Quitting the scene goes through Dispose, the same release path that is used for
			// reuse.
			Dispose();
		}

		/// <summary>
		/// 再利用の為の解放処理
		/// </summary>
		public override void Dispose() {
			base.Dispose();
		}

		#endregion
	}

}// namespace Jalriren.SceneController {
