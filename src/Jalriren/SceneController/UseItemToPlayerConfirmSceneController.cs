/*
 * Shows one item on a confirmation screen and uses it on the player after a yes/no dialog.
 * Initialize must supply the item before the scene is entered, because the before-enter handler
 * fills the item panel from it. Item packs and ordinary items call different proxy methods and
 * show different result windows. Both paths end by reloading the UseItemList scene.
 */
using UnityEngine;
using Jalriren.Core;

namespace Jalriren.SceneController
{
	public class UseItemToPlayerConfirmSceneController : SceneControllerBase
	{
	
		public override string sceneName { get { return "UseItemToPlayerConfirm"; } }
		public override string explainText { get { return string.Empty; } }
		private Jalriren.VO.ItemVO _itemVO;
	
		[SerializeField]
		public GameObject _useItemToUnitResultWindowPrefab;
		[SerializeField]
		private GameObject _itemPackResultWindowPrefab;
		[SerializeField]
		private GameObject _itemInfoGO;

		protected override void Awake()
		{
			base.Awake();
			// Added with += so it runs alongside any other before-enter handlers; it reads
			// _itemVO, so Initialize must have been called first.
			this.onBeforeEnter += () => {
				SetUseItemData();
			};
			this.onReturnButtonClickDefault = () => {
				Jalriren.Core.SceneLoader.Instance.LoadSceneAsync("UseItemList");
			};
		}

		public void Initialize(Jalriren.VO.ItemVO itemVO)
		{
			_itemVO = itemVO;
		}

		private void SetUseItemData()
		{
			_itemInfoGO.GetComponent<Jalriren.UI.ItemInfoGameObject>().SetData(_itemVO);
		}

		public void OnClickUseButton()
		{
			var itemName = _itemVO.name;
			// The use runs only from the Yes handler; the No handler is null.
			YesNoWindow yesNoWindow = YesNoWindow.Build("確認", itemName + "を使用しますか？",
				delegate() {
					UseItem();
				},
				null, "はい", "いいえ");
			WindowManager.OpenWithModal(yesNoWindow, true);
		}

		private void UseItem()
		{
			//セットアイテムかそうでないかでAPIの挙動が変わる

			//セットアイテム
			if(_itemVO.item_type == Jalriren.VO.ItemType.ITEM_PACK)
			{
				// An item pack's result, the items it gave, is passed to the pack result window;
				// closing that window reloads UseItemList so the list is shown again.
				App.proxy.itemProxy.UseItemPack(_itemVO, (result) => {
					var itemResultWindow = Instantiate(_itemPackResultWindowPrefab).GetComponent<Scenes.ItemMenu.ItemPackResultWindow>();

					var resultMessage = _itemVO.name + "を使用し、\n以下のアイテムを手に入れました。";

					itemResultWindow.Initialize(resultMessage, result, delegate(){

						//NOTE:現在の一覧を再度表示させ直す
						Jalriren.Core.SceneLoader.Instance.LoadSceneAsync("UseItemList");
					});
					WindowManager.OpenWithModal(itemResultWindow, true);

				});
			}
			//通常アイテム
			else
			{
				// Ordinary items get only a completion message, and confirming it also reloads
				// UseItemList.
				App.proxy.itemProxy.UseToPlayer(_itemVO, ()=>{
					var itemName = _itemVO.name;
					WindowManager.OpenWithModal(ConfirmWindow.Build(string.Empty, itemName.ToString() + "を使用しました", delegate() {
						Jalriren.Core.SceneLoader.Instance.LoadSceneAsync("UseItemList");
					}), true);
				});
			}
		}

		public void OnClickCloseButton()
		{
			// Invoking the return button's onClick makes closing act the same as pressing return.
			returnButtonGO.GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
		}
			
		protected override void OnQuitCompleteLocal()
		{
			Dispose();
		}

		public void BuildLoadAsseBundleNameList()
		{
		}

		public override void Dispose ()
		{
			base.Dispose ();
		}
	}
}
