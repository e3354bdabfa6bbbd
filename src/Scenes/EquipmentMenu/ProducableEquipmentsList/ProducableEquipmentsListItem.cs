/*
 * Draws one row of the producable equipment list: the equipment a production yields, compared
 * against the current equipment, with tap and long-tap handlers taken from the row's data. Each
 * time UpdateContent runs, it caches the row data in fields exposed by read-only properties and
 * rewires the handlers.
 */
using Jalriren.UI;
using Jalriren.VO;
using UnityEngine;
using UnityEngine.UI;

namespace Scenes.EquipmentMenu.ProducableEquipmentsList {
	/// <summary>
	/// RequireComponent makes Unity keep a LongTap and an EquipmentInfoGameObject on this
	/// GameObject; UpdateContent reads the latter with GetComponent.
	/// </summary>
	[RequireComponent (typeof(LongTap))]
	[RequireComponent (typeof(EquipmentInfoGameObject))]
	public class ProducableEquipmentsListItem : TableViewCell<ProducableEquipmentsListItemVO> {

		ProducableEquipmentsListItemVO _producableEquipmentsListItemVO;
		UnitVO _unitVO;
		ProductionInfoVO _productionInfoVO;
		EquipmentVO _preEquipmentVO; // 前の装備
		EquipmentVO _afterEquipmentVO; // 生産後のアイテム

		public ProducableEquipmentsListItemVO producableEquipmentsListItemVO {
			get {
				return _producableEquipmentsListItemVO;
			}
		}

		public UnitVO unitVO {
			get {
				return _unitVO;
			}
		}

		public ProductionInfoVO productionInfoVO {
			get {
				return _productionInfoVO;
			}
		}

		public EquipmentVO prequipmentVO {
			get {
				return _preEquipmentVO;
			}
		}

		public EquipmentVO afterequipmentVO {
			get {
				return _afterEquipmentVO;
			}
		}

		[SerializeField]
		protected GameObject _detailStatusesGO;
		[SerializeField]
		protected Button _button;
		[SerializeField]
		protected LongTap _longTap;

		public override void UpdateContent(ProducableEquipmentsListItemVO producableEquipmentsListItemVO) {
			this._producableEquipmentsListItemVO = producableEquipmentsListItemVO;
			this._productionInfoVO = producableEquipmentsListItemVO.productionVO;
			this._preEquipmentVO = producableEquipmentsListItemVO.preEquipmentVO;
			// The shown item is the production's success_master, and its stats are compared with
			// the pre-production equipment.
			this._afterEquipmentVO = producableEquipmentsListItemVO.productionVO.success_master;
			this._unitVO = producableEquipmentsListItemVO.equippingUnitVO;

			var equipmentInfoGameObject = this.transform.GetComponent<EquipmentInfoGameObject>();
			equipmentInfoGameObject.SetData(_afterEquipmentVO, producableEquipmentsListItemVO.equipmentIconTexture, producableEquipmentsListItemVO.equippingUnitTexture);
			equipmentInfoGameObject.CompareDetailStatuses(_preEquipmentVO);

			// Removing old listeners first means a reused cell fires only this row's callback, not
			// those of rows it showed earlier.
			this._button.onClick.RemoveAllListeners();
			this._button.onClick.AddListener(() => {
				producableEquipmentsListItemVO.callback(_productionInfoVO);
			});

			// Assignment replaces any earlier handler, so no removal step is needed here.
			_longTap.onLongTap = () => {
				producableEquipmentsListItemVO.longTapCallback(_afterEquipmentVO);
			};

			this._detailStatusesGO.GetComponent<StatusTypeChanger>().SetCurrentStatus(_producableEquipmentsListItemVO.currentStatusType);
			this.transform.GetComponent<EquipmentInfoGameObject>().SetEquippingUnitIcon(_unitVO, _producableEquipmentsListItemVO.equippingUnitTexture);
		}
	}
}
