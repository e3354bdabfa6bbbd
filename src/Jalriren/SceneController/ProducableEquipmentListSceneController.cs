/*
 * Shows the equipment a unit (or no unit) holds now, next to a scrolling list of what it can be
 * produced into. Initialize receives the equipment, its production options and the optional unit.
 * The onBeforeEnter handler then creates the icon texture set, resets the stat view and builds
 * both displays. Each row carries callbacks back into this controller: a tap loads the
 * ProduceEquipmentConfirm scene, and a long tap opens a detail window over the whole list. A
 * status button cycles through three stat views and rebuilds the rows so every item shows the same
 * view.
 */
using Jalriren.Core;
using Jalriren.Sound;
using Jalriren.UI;
using Jalriren.VO;
using System.Collections.Generic;
using Scenes.EquipmentMenu.ProducableEquipmentsList;
using UnityEngine;
using UnityEngine.UI;

namespace Jalriren.SceneController {
	public class ProducableEquipmentListSceneController : SceneControllerBase {

		/***
		 * Inspector
		 */
		[SerializeField]
		GameObject _producableEquipmentDetailWindowPrefab;
		[SerializeField]
		GameObject _equipmentIconTexturesPrefab;
		/// <summary>
		/// Instance created from _equipmentIconTexturesPrefab on each enter and destroyed in
		/// Dispose.
		/// </summary>
		EquipmentIconTextures _equipmentIconTextures;

		UnitVO _unitVO;
		EquipmentVO _equipmentVO;
		List<ProductionInfoVO> _productionInfoVOs = new List<ProductionInfoVO>();
		/// <summary>
		/// Index of the stat view, cycled through 0, 1, 2 by OnClickChangeStatusesButton and copied
		/// into every list item.
		/// </summary>
		int _currentStatusType;

		[SerializeField]
		ProducableEquipmentsListScrollView _scrollView;
		[SerializeField]
		GameObject _statusesChangeButtonGO;
		[SerializeField]
		GameObject _beforeProduceEquipmentGO;
		List<ProducableEquipmentsListItemVO> _producableEquipmentsListItemVOs = new List<ProducableEquipmentsListItemVO>();

		public override string sceneName {
			get {
				return "ProducableEquipmentList";
			}
		}

		public override string explainText {
			get {
			return string.Empty;
		}
	}
		
		protected override void Awake() {
			base.Awake();
			
			onBeforeEnter += () => {
				// Must come before SetBeforeProduceEquipment and UpdateScrollView, which both pass
				// this texture set on.
				_equipmentIconTextures = Instantiate(_equipmentIconTexturesPrefab).GetComponent<EquipmentIconTextures>();

				_currentStatusType = 0; // default StatusType
				SetStatusesChangeButtonLabel("基本能力");
				SetBeforeProduceEquipment();
				UpdateScrollView();
			};

			onReturnButtonClickDefault = () => {
				ProduceEquipmentSelectSceneController.Load();
			};
		}

		//他のScene側から情報を初期化するメソッド
		public void Initialize(EquipmentVO equipmentVO, List<ProductionInfoVO> productionInfoVOs, UnitVO unitVO) {
			// Only stores references; the displays are built later in onBeforeEnter, so this has
			// to run before the scene enters.
			_equipmentVO = equipmentVO;
			_productionInfoVOs = productionInfoVOs;
			_unitVO = unitVO;
		}

		private void SetBeforeProduceEquipment() {
			// With a unit, its face icon is read from assetBundleNameToAssetMap under the same
			// path that BuildLoadAsseBundleNameList adds to loadAssetBundleNameList.
			if (_unitVO != null) {
				_beforeProduceEquipmentGO.GetComponent<EquipmentInfoGameObject>().
					SetData(_equipmentVO, _equipmentIconTextures, (Texture2D)this.assetBundleNameToAssetMap[_unitVO.face_icon_image_path]);
			} else {
				_beforeProduceEquipmentGO.GetComponent<EquipmentInfoGameObject>().
					SetData(_equipmentVO, _equipmentIconTextures);
			}
				
			_beforeProduceEquipmentGO.FindDeep("DetailStatuses").GetComponent<StatusTypeChanger>().SetCurrentStatus((int)_currentStatusType);

			// ロングタップ
			_beforeProduceEquipmentGO.GetComponent<LongTap>().onLongTap = () => {
				ToolTipManager.OpenEquipmentToolTip(_equipmentVO);
			};
		}

		void UpdateScrollView() {
			_producableEquipmentsListItemVOs.Clear();
			// Every item carries _currentStatusType, so a change of stat view needs a full rebuild
			// rather than a refresh.
			_producableEquipmentsListItemVOs = BuildProducableEquipmentsListItemVOs();
			_scrollView.Init(_producableEquipmentsListItemVOs);
		}

		List<ProducableEquipmentsListItemVO> BuildProducableEquipmentsListItemVOs() {
			List<ProducableEquipmentsListItemVO> producableEquipmentsListItemVOs = new List<ProducableEquipmentsListItemVO>();
			int i = 0;
			foreach (var productionInfoVO in _productionInfoVOs) {
				// A copy per iteration: i is declared outside the loop, so a lambda capturing it
				// directly would read its final value (the item count) for every row. With three
				// options, the rows get indexes 0, 1 and 2.
				int tmpIndex = i;
				ProducableEquipmentsListItemVO producableEquipmentsListItemVO = new ProducableEquipmentsListItemVO() {
					productionVO = productionInfoVO,
					preEquipmentVO = _equipmentVO,
					equipmentIconTexture = _equipmentIconTextures,
					equippingUnitVO = _unitVO,
					equippingUnitTexture = ((this._unitVO != null) ? (Texture2D)this.assetBundleNameToAssetMap[_unitVO.face_icon_image_path] : null),
					callback = OnClickProducableEquipmentsListItem,
					longTapCallback = (EquipmentVO argEquipmentVO) => {
						OnLongTapListItemCallback(argEquipmentVO, tmpIndex);
					},
					currentStatusType = _currentStatusType
				};

				producableEquipmentsListItemVOs.Add(producableEquipmentsListItemVO);
				i++;
			}

			return producableEquipmentsListItemVOs;
		}

		void OnClickProducableEquipmentsListItem(ProductionInfoVO productionInfoVO) {
			// The first callback registers the unit's face icon path on the new controller; the
			// second hands over the equipment, the tapped production option and the unit.
			SceneLoader.Instance.LoadSceneAsync("ProduceEquipmentConfirm", (controller) => {
				var _controller = controller as ProduceEquipmentConfirmSceneController;
				if (this._unitVO != null) {
					_controller.BuildLoadAsseBundleNameList(this._unitVO.face_icon_image_path);
				}
			},
			(controller) => {
				var _controller = controller as ProduceEquipmentConfirmSceneController;
				_controller.Initialize(_equipmentVO, productionInfoVO, _unitVO);
			});
		}

		protected void OnLongTapListItemCallback(EquipmentVO equipmentVO, int itemIndex) {
			ProducableEquipmentDetailWindow producableEquipmentDetailWindow = Instantiate(_producableEquipmentDetailWindowPrefab).GetComponent<ProducableEquipmentDetailWindow>();
			// Types 1 through 6 all initialize the window with the full item list and the tapped
			// row's index; the window is opened modally whatever the type.
			if (equipmentVO.type == 1) {
				producableEquipmentDetailWindow.Initialize(_producableEquipmentsListItemVOs, itemIndex);

			} else if (equipmentVO.type == 2) {
				producableEquipmentDetailWindow.Initialize(_producableEquipmentsListItemVOs, itemIndex);

			} else if (equipmentVO.type == 3) {
				producableEquipmentDetailWindow.Initialize(_producableEquipmentsListItemVOs, itemIndex);

			} else if (equipmentVO.type == 4) {
				producableEquipmentDetailWindow.Initialize(_producableEquipmentsListItemVOs, itemIndex);

			} else if (equipmentVO.type == 5) {
				producableEquipmentDetailWindow.Initialize(_producableEquipmentsListItemVOs, itemIndex);

			} else if (equipmentVO.type == 6) {
				producableEquipmentDetailWindow.Initialize(_producableEquipmentsListItemVOs, itemIndex);
			}
			WindowManager.OpenWithModal(producableEquipmentDetailWindow);
		}

		bool IsProducable(ProductionInfoVO productionInfoVO) {
			// True only when the level requirement, the required items and the player's money all
			// pass; money equal to required_money is enough.
			return productionInfoVO.can_produce_level && productionInfoVO.has_require_items && App.core.playerVO.money >= productionInfoVO.required_money;
		}

		public void OnClickChangeStatusesButton() {
			// Increments, then wraps: 0 becomes 1, 1 becomes 2, and 2 becomes 0.
			_currentStatusType = ++_currentStatusType % 3; // basic, attack, deffence

			// update before item
			_beforeProduceEquipmentGO.FindDeep("DetailStatuses").GetComponent<StatusTypeChanger>().SetCurrentStatus((int)this._currentStatusType);

			// update ScrollView
			UpdateScrollView();

			// update button label
			switch (_currentStatusType) {
				// A value matching none of the three constants leaves the label unchanged.
				case UIConstValues.STATUS_TYPE_BASE:
					SetStatusesChangeButtonLabel("基本能力");
					break;
				case UIConstValues.STATUS_TYPE_OFFENSE:
					SetStatusesChangeButtonLabel("攻撃");
					break;
				case UIConstValues.STATUS_TYPE_DEFENSE:
					SetStatusesChangeButtonLabel("防御");
					break;
			}
		}

		void SetStatusesChangeButtonLabel(string text) {
			_statusesChangeButtonGO.FindDeep("Text").GetComponent<Text>().text = text;
		}

		protected override void OnQuitCompleteLocal() {
			this.Dispose();
		}

		public void BuildLoadAsseBundleNameList(string face_icon_image_path) {
			// The same path is used as the key into assetBundleNameToAssetMap when the face icon
			// is read.
			this.loadAssetBundleNameList.Add(face_icon_image_path);
		}

		public override void Dispose() {
			base.Dispose();

			_producableEquipmentsListItemVOs.Clear();

			// The null check and reset keep a second Dispose from destroying the instance again.
			if (_equipmentIconTextures != null) {
				Destroy(_equipmentIconTextures.gameObject);
				_equipmentIconTextures = null;
			}
		}
	}
}
