/*
 * Lists every appraisal item the player holds, taken from both the bag and the important items, in
 * a scroll view. Tapping an entry fetches that item's appraisal data and then loads the
 * BeforeAppraise scene, handing it the item and the data. If no such items exist, a confirm window
 * sends the player back to ItemMenu. Icon texture holders are created on each enter and destroyed
 * by Dispose, which runs when quitting completes.
 */
using System.Collections.Generic;
using Jalriren.VO;
using UnityEngine;
using System;
using Jalriren.Core;
using Scenes.ItemMenu.Appraisement;
using Scenes.ItemMenu.ItemsList;
using System.Linq;
using Jalriren.UI;

namespace Jalriren.SceneController {
	public class AppraisementListSceneController : SceneControllerBase {
		public override string sceneName { get { return "AppraisementList"; } }
		public override string explainText { get { return string.Empty; } }

		[SerializeField] ItemsListScrollView _itemsListScrollView;
		[SerializeField] GameObject _itemIconTexturesPrefab;
		ItemIconTextures _itemIconTextures;

		[SerializeField] GameObject _appraisementResultWindowPrefab;
		[SerializeField] GameObject _appraisementEffectPrefab;

		public GameObject _equipmentIconTexturesPrefab;
		EquipmentIconTextures _equipmentIconTextures;

		protected override void Awake () {
			base.Awake();

			onBeforeEnter += () => {
				_equipmentIconTextures = Instantiate (_equipmentIconTexturesPrefab).GetComponent<EquipmentIconTextures> ();
				_itemIconTextures = Instantiate (_itemIconTexturesPrefab).GetComponent<ItemIconTextures> ();
				// Rebuilt on every enter, so the list reflects the bag at that moment.
				UpdateAppraiseItemsScrollView(); 
			};
			
			onReturnButtonClickDefault = () => {
				SceneLoader.Instance.LoadSceneAsync("ItemMenu");
			};
		}

		void UpdateAppraiseItemsScrollView () {
			List<ItemVO> appraisementItemList = GetAppraisementItemList ();
			List<ItemsListItemVO> itemsListItemVOs = BuildItemsListItemVOs (appraisementItemList);
			_itemsListScrollView.Init (itemsListItemVOs);

			// The scroll view is already initialised with the empty list, so the confirm window
			// opens over an empty list.
			if (appraisementItemList.Count <= 0) {
				OpenHaveNoAppraisementItemWindow ();
				return;
			}
		}

		/// <summary>
		/// Called from OnQuitCompleteLocal. The null checks keep a second call from touching
		/// destroyed textures.
		/// </summary>
		public override void Dispose() {
			base.Dispose();

			if (_equipmentIconTextures != null) {
				GameObject.Destroy (_equipmentIconTextures.gameObject);
				_equipmentIconTextures = null;
			}

			if (_itemIconTextures != null) {
				GameObject.Destroy (_itemIconTextures.gameObject);
				_itemIconTextures = null;
			}
		}

		protected override void OnQuitCompleteLocal() {
			Dispose();
		}

		void OnClickAppriseItemsListItem (ItemVO itemVO) {
			// The scene changes only inside the proxy callback, and the closure carries the tapped
			// itemVO so the next scene receives it. The controller is cast with as, so the loaded
			// scene must be BeforeAppraise.
			App.proxy.appraiseProxy.AppraiseItemList (itemVO.code, (AppraisementVO appraisementVO) => {
				SceneLoader.Instance.LoadSceneAsync("BeforeAppraise", (SceneControllerBase controller) => {
					var sceneController = controller as BeforeAppraiseSceneController;
					sceneController.Initialize (itemVO, appraisementVO);
				});
			});
		}

		/// <summary>
		/// Keeps only items with appraisement_item set from both sources, then sorts the combined
		/// list ascending by so. For example, a bag item with so 5 and an important item with so 2
		/// give [2, 5]. OrderBy is stable, so items with equal so keep bag-before-important order.
		/// </summary>
		List<ItemVO> GetAppraisementItemList () {
			List<ItemVO> itemVOs = new List<ItemVO> ();
			itemVOs.AddRange (App.core.bagVO.itemVOs.Where (vo => vo.appraisement_item).ToList ());
			itemVOs.AddRange (App.core.importantItemVOs.Where (vo => vo.appraisement_item).ToList ());
			itemVOs = itemVOs.OrderBy (vo => vo.so).ToList ();
			return itemVOs;
		}

		/// <summary>
		/// Closing the window loads ItemMenu, so the player cannot stay on an empty list.
		/// </summary>
		void OpenHaveNoAppraisementItemWindow () {
			var window = ConfirmWindow.Build ("鑑定アイテムを所持していません",
			  "遠征などで鑑定アイテムを入手しましょう",
			  () => {
				  SceneLoader.Instance.LoadSceneAsync ("ItemMenu");
			  }, "閉じる");
			WindowManager.OpenWithModal (window);
		}

		/// <summary>
		/// Each entry's callback forwards the ItemVO that the scroll view passes back, rather than
		/// the loop variable.
		/// </summary>
		List<ItemsListItemVO> BuildItemsListItemVOs (List<ItemVO> itemVOs) {
			List<ItemsListItemVO> itemsListItemVOs = new List<ItemsListItemVO> ();
			foreach (ItemVO itemVO in itemVOs) {
				ItemsListItemVO itemsListItemVO = new ItemsListItemVO ();
				itemsListItemVO.itemVO = itemVO;
				itemsListItemVO.callback = (_itemVO) => {
					OnClickAppriseItemsListItem(_itemVO);
				};
				itemsListItemVOs.Add (itemsListItemVO);
			}
			return itemsListItemVOs;
		}
	}
}
