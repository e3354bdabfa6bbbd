/*
 * Shows the pre-appraisal screen: the chosen item, the money cost compared with the player's
 * money, and one row per possible outcome. Initialize must supply the item and the AppraisementVO
 * before onBeforeEnter runs, because all three setup methods read them. The appraise button asks
 * for confirmation, sends the appraisal, plays the effect and opens a result window. From that
 * window, Retry repeats the same server, effect and window sequence with an inventory reload in
 * between. Dispose, run when quitting completes, removes the rows and the icon texture holders.
 */
using Jalriren.Core;
using Jalriren.Effect;
using Jalriren.VO;
using UnityEngine;
using Scenes.ItemMenu.Appraisement;
using Jalriren.UI;
using Jalriren.Util;
using UnityEngine.UI;

namespace Jalriren.SceneController {
	public class BeforeAppraiseSceneController : SceneControllerBase {
		public override string sceneName { get { return "BeforeAppraise"; } }
		public override string explainText { get { return string.Empty; } }

		[SerializeField] GameObject _appraisementResultWindowPrefab;
		[SerializeField] GameObject _appraisementEffectPrefab;

		public GameObject _equipmentIconTexturesPrefab;
		EquipmentIconTextures _equipmentIconTextures;

		public GameObject _itemIconTexturesPrefab;
		ItemIconTextures _itemIconTextures;

		public GameObject _appraiseEstimateItemsListItemPrefab;

		AppraisementVO _appraisementVO;
		ItemVO _itemVO;

		GameObject _listContentGO;
		GameObject _beforeAppraisementItemGO;
		GameObject _requireMonGO;
		CherryButton _appraiseButton;

		protected override void Awake () {
			base.Awake ();

			// Child objects are looked up once in Awake, so they exist before any enter handler
			// uses them. Content is searched only under AppraiseEstimate, so another object named
			// Content elsewhere cannot be picked up.
			var appraiseEstimate = transform.FindDeep ("AppraiseEstimate");
			_listContentGO = appraiseEstimate.FindDeep ("Content");
			_beforeAppraisementItemGO = transform.FindDeep ("BeforeAppraisementItem");
			_requireMonGO = transform.FindDeep ("RequireMon");
			var cherryButton = transform.FindDeep ("CherryButton");
			_appraiseButton = cherryButton.GetComponent<CherryButton> ();

			// The texture holders are created before the estimate rows, because each row receives
			// them for its icon.
			onBeforeEnter += () => {
				_equipmentIconTextures = Instantiate (_equipmentIconTexturesPrefab).GetComponent<EquipmentIconTextures> ();
				_itemIconTextures = Instantiate (_itemIconTexturesPrefab).GetComponent<ItemIconTextures> ();
				SetBeforeAppraisementItem ();
				SetRequireMon ();
				InstantiateAppraiseEstimateItemsListItem ();
			};

			onReturnButtonClickDefault = () => {
				SceneLoader.Instance.LoadSceneAsync("AppraisementList");
			};
		}

		public void Initialize (ItemVO itemVO, AppraisementVO appraisementVO) {
			_itemVO = itemVO;
			_appraisementVO = appraisementVO;
		}

		void SetBeforeAppraisementItem () {
			_beforeAppraisementItemGO.GetComponent<ItemInfoGameObject> ().SetData (_itemVO);
		}

		void SetRequireMon () {
			var requireMonValueText = _requireMonGO.FindDeep ("RequireMonValue").GetComponent<Text> ();
			requireMonValueText.text = Utils.ConvertIntegerToCommaString(_appraisementVO.required_money);
			// A cost equal to the player's money counts as affordable: a cost of 1000 with 1000
			// money enables the button. A cost of 1001 disables it, shows LackMonLogo and turns
			// the value text red.
			if (_appraisementVO.required_money <= App.core.playerVO.money) {
				_appraiseButton.SetInterActive(true);
				_requireMonGO.FindDeep ("LackMonLogo", true).SetActive (false);
				requireMonValueText.color = Color.white;
			} else {
				_appraiseButton.SetInterActive(false);
				_requireMonGO.FindDeep ("LackMonLogo", true).SetActive (true);
				requireMonValueText.color = Color.red;
			}
		}

		void InstantiateAppraiseEstimateItemsListItem () {
			// Adds one row per result item, in list order. Passing false to SetParent keeps the
			// prefab's local layout instead of its world position.
			for (int i = 0; i < _appraisementVO.resultItemVOs.Count; i++) {
				AppraisementResultItemVO appraisementResultItemVO = _appraisementVO.resultItemVOs [i];
				var appraiseEstimateGameObject = Instantiate (_appraiseEstimateItemsListItemPrefab).transform;
				appraiseEstimateGameObject.SetParent (_listContentGO.transform, false);
				appraiseEstimateGameObject.GetComponent<AppriseEstimateItemsListItem> ().SetDate (appraisementResultItemVO, _equipmentIconTextures, _itemIconTextures);
			}
		}

		/// <summary>
		/// The appraisal runs only if the player chooses yes in the confirmation.
		/// </summary>
		public void OnClickAppraiseButton () {
			var window = YesNoWindow.Build("確認",
				"鑑定を実行しますか？",
				() => {
					Appraise();
				});
			WindowManager.OpenWithModal (window);
		}

		void Appraise () {
			// Without Initialize there is no item code to send, so nothing is requested.
			if (_itemVO == null) {
				return;
			}

			App.proxy.appraiseProxy.Appraise (_itemVO.code, true, 
				(AppraisementResultVO appraisementResultVO) => {
					EffectManager.PlayEffect(_appraisementEffectPrefab, () => {
						// The window is kept only in a local variable, so this controller holds no
						// reference to it.
						var appraisementResultWindow = Instantiate (_appraisementResultWindowPrefab).GetComponent<AppraisementResultWindow> ();
						appraisementResultWindow.Initialize (
							appraisementResultVO, 
							_appraisementVO,
							(int newAppraisementResultVO_id) => {
								Retry(newAppraisementResultVO_id);
							},
							_equipmentIconTextures,
							_itemIconTextures
						);
						WindowManager.OpenWithModal (appraisementResultWindow);
					});
				}
			);
		}

		/// <summary>
		/// Every retry window is given the original _appraisementVO, so it carries the estimate
		/// data fetched before the first appraisal.
		/// </summary>
		void Retry (int appraisementResultVO_id) {
			App.proxy.appraiseProxy.Retry (appraisementResultVO_id, 
				(AppraisementResultVO appraisementResultVO) => {
					App.proxy.inventoryProxy.LoadInventory(() => {
						EffectManager.PlayEffect(_appraisementEffectPrefab, () => {
							var appraisementResultWindow = Instantiate (_appraisementResultWindowPrefab).GetComponent<AppraisementResultWindow> ();
							appraisementResultWindow.Initialize (
								appraisementResultVO, 
								_appraisementVO,
								(int newAppraisementResultVO_id) => {
									Retry(newAppraisementResultVO_id);
								},
								_equipmentIconTextures,
								_itemIconTextures
							);
							WindowManager.OpenWithModal (appraisementResultWindow);
						});
					});
				}
			);
		}

		public override void Dispose() {
			// Rows are added on every enter, so removing them here stops rows from a later enter
			// piling up under Content. Unity defers Destroy to the end of the frame, so iterating
			// the children while destroying them is fine.
			foreach (Transform t in _listContentGO.transform) {
				Destroy (t.gameObject);
			}

			if (_equipmentIconTextures != null) {
				GameObject.Destroy (_equipmentIconTextures.gameObject);
				_equipmentIconTextures = null;
			}

			if (_itemIconTextures != null) {
				GameObject.Destroy (_itemIconTextures.gameObject);
				_itemIconTextures = null;
			}

			base.Dispose();
		}

		protected override void OnQuitCompleteLocal() {
			Dispose();
		}
	}
}
