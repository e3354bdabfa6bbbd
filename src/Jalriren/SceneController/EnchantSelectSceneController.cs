/*
 * Runs the screen showing one piece of equipment's enchant slots. There the player can enchant,
 * remove an enchant, open a slot or switch the stats shown. Load fetches the equipment and its
 * disenchant item, loads the scene and calls Initialize; entering the scene draws the equipment
 * and one row per slot. A disenchant goes through a confirm window and a server call. It then
 * opens a result window and redraws the screen from refetched data. The face icon asset is
 * requested in Load and used only when it was actually loaded.
 */
using UnityEngine;
using Jalriren.Core;
using Jalriren.VO;
using Jalriren.UI;
using Scenes.EquipmentMenu.EnchantSelect;
using UnityEngine.UI;
using System.Linq;

namespace Jalriren.SceneController
{
	public class EnchantSelectSceneController : SceneControllerBase
	{
		private EquipmentVO _equipmentVO;

		private ItemVO _disenchantItemVO;

		private UnitVO _unitVO;
		/// <summary>
		/// Index of the stat view shown, cycling 0, 1, 2.
		/// </summary>
		private int _currentStatusType;

		[SerializeField]
		private GameObject _equipmentIconTexturesPrefab;
		private EquipmentIconTextures _equipmentIconTextures;

		[SerializeField]
		private GameObject _confirmDisenchantPrefab;

		[SerializeField]
		private GameObject _disenchantResultWindowPrefab;

		[SerializeField]
		private GameObject _enchantsListItemPrefab;

		[SerializeField]
		private GameObject _listParentGO;

		[SerializeField]
		private EquipmentInfoGameObject _selectedEquipment;

		[SerializeField]
		private GameObject _openEnchantSlotGO;

		[SerializeField]
		private GameObject _statusesChangeButtonGO;

		public override string sceneName
		{
			get { return "EnchantSelect"; }
		}

		protected override void Awake()
		{
			base.Awake();

			// Shows the unit's face icon only when a unit exists and its asset is in the loaded
			// map; otherwise the equipment is drawn without one.
			onBeforeEnter += () =>
			{
				_equipmentIconTextures = GameObject.Instantiate(_equipmentIconTexturesPrefab).GetComponent<EquipmentIconTextures>();

				if (_unitVO != null && assetBundleNameToAssetMap.Keys.Contains(_unitVO.face_icon_image_path))
				{
					_selectedEquipment.SetData(_equipmentVO, _equipmentIconTextures, assetBundleNameToAssetMap[_unitVO.face_icon_image_path] as Texture2D);
				}
				else{
					_selectedEquipment.SetData(_equipmentVO, _equipmentIconTextures);
				}
				InstantiateEnchantsListItems();
			};
		}

		/// <summary>
		/// The unit is looked up from the equipment's unit_id and its face icon queued for loading.
		/// Without a callback, return goes to the enchant target list; otherwise the given callback
		/// is used.
		/// </summary>
		public static void Load(EquipmentVO equipmentVO, System.Action onReturnCallBack = null)
		{
			App.proxy.enchantProxy.EquipInfo(equipmentVO, (EquipmentVO argEquipmentVO, ItemVO argDisenchantItemVO) =>
			{
				var unitVO = UnitVO.FindBy(equipmentVO.unit_id);
				SceneLoader.Instance.LoadSceneAsync("EnchantSelect",
					(SceneControllerBase controller) =>
					{
						if (unitVO != null)
						{
							EnchantSelectSceneController enchantController = controller as EnchantSelectSceneController;
							enchantController.BuildLoadAsseBundleNameList(unitVO.face_icon_image_path);
						}

					},
					(SceneControllerBase controller) =>
					{
						EnchantSelectSceneController enchantController = controller as EnchantSelectSceneController;
						enchantController.Initialize(argEquipmentVO, argDisenchantItemVO, unitVO);
						if (onReturnCallBack == null)
						{
							enchantController.onReturnButtonClickDefault = EnchantTargetEquipmentListSceneController.Load;
						}
						else
						{
							enchantController.onReturnButtonClickDefault = onReturnCallBack;
						}
				    }
				);
			});
		}

		public void Initialize(EquipmentVO equipmentVO, ItemVO disenchantItemVO, UnitVO unitVO = null)
		{
			_equipmentVO = equipmentVO;
			_disenchantItemVO = disenchantItemVO;
			_unitVO = unitVO;
		}

		/// <summary>
		/// Makes one row per unlocked slot. For example, with max_enchant_count 4 and two enchants,
		/// rows 0–1 get their enchant and rows 2–3 get null as empty slots. The open-slot entry
		/// appears only while max is below limit_enchant_count and is moved after the rows.
		/// </summary>
		private void InstantiateEnchantsListItems()
		{
			for (int i = 0; i < _equipmentVO.max_enchant_count; i++)
			{
				var obj = GameObject.Instantiate(_enchantsListItemPrefab) as GameObject;
				Transform child = obj.transform;
				EnchantsListItem enchantsListItem = child.GetComponent<EnchantsListItem>();
				if (i < _equipmentVO.enchant_infoVOs.Count)
				{
					enchantsListItem.SetData(_equipmentVO.enchant_infoVOs[i], i);
				}
				else
				{
					enchantsListItem.SetData(null, i);
				}
				enchantsListItem.onClickDisEnchantButton = OnClickDisenchantButton;
				enchantsListItem.onClickEnchantButton = OnClickEnchantButton;
				child.SetParent(_listParentGO.transform, false);
			}

			_openEnchantSlotGO.SetActive(_equipmentVO.max_enchant_count < _equipmentVO.limit_enchant_count);
			_openEnchantSlotGO.transform.SetAsLastSibling();
		}

		private void OnClickEnchantButton()
		{
			BeforeEnchantSceneController.Load(_equipmentVO, _unitVO);
		}

		/// <summary>
		/// Confirming the window runs the disenchant for that enchant; the slot index is not needed
		/// past here.
		/// </summary>
		public void OnClickDisenchantButton(EnchantInfoVO enchantInfoVO, int index)
		{
			ConfirmDisenchantWindow confirmDisenchantWindow = GameObject.Instantiate(_confirmDisenchantPrefab).GetComponent<ConfirmDisenchantWindow>();
			confirmDisenchantWindow.Initialize(enchantInfoVO, _disenchantItemVO, () =>
				{
					DisEnchant(enchantInfoVO);
				});
			WindowManager.OpenWithModal(confirmDisenchantWindow);


		}

		/// <summary>
		/// The window is created before the request and filled when the response arrives. It
		/// receives the old and new equipment and the removed enchant. It then opens while
		/// OnDisenchantEnd redraws the screen behind it.
		/// </summary>
		private void DisEnchant(EnchantInfoVO enchantInfoVO)
		{
			DisenchantResultWindow window = GameObject.Instantiate(_disenchantResultWindowPrefab).GetComponent<DisenchantResultWindow>();
			App.proxy.enchantProxy.Disenchant(_equipmentVO, enchantInfoVO, (EquipmentVO newEquiupmentVO, EnchantInfoVO deletedEnchantInfoVO) =>
			{
				if (_unitVO != null && assetBundleNameToAssetMap.Keys.Contains(_unitVO.face_icon_image_path))
				{
					window.Initialize(_equipmentVO, newEquiupmentVO, deletedEnchantInfoVO, _equipmentIconTextures, assetBundleNameToAssetMap[_unitVO.face_icon_image_path] as Texture2D);
				}
				else
				{
					window.Initialize(_equipmentVO, newEquiupmentVO, deletedEnchantInfoVO, _equipmentIconTextures);
				}
				WindowManager.OpenWithModal(window);

				OnDisenchantEnd(newEquiupmentVO);
			});
		}

		/// <summary>
		/// Refetches the equipment, clears the old rows first so rebuilt ones do not pile up, and
		/// looks the unit up again before redrawing.
		/// </summary>
		private void OnDisenchantEnd(EquipmentVO equipmentVO)
		{
			App.proxy.enchantProxy.EquipInfo(equipmentVO, (EquipmentVO argEquipmentVO, ItemVO argDisenchantItemVO) =>
			{
				ClearEnchantScroll();
				var unitVO = UnitVO.FindBy(equipmentVO.unit_id);
				Initialize(argEquipmentVO, argDisenchantItemVO, unitVO);


				if (_unitVO != null && assetBundleNameToAssetMap.Keys.Contains(_unitVO.face_icon_image_path))
				{
					_selectedEquipment.SetData(_equipmentVO, _equipmentIconTextures, assetBundleNameToAssetMap[_unitVO.face_icon_image_path] as Texture2D);
				}
				else
				{
					_selectedEquipment.SetData(_equipmentVO, _equipmentIconTextures);
				}

				InstantiateEnchantsListItems();
			});
		}

		public void OnClickOpenEnchantSlotButton()
		{
			OpenEnchantSlotSceneController.Load(_equipmentVO);
		}

		/// <summary>
		/// Steps 0→1→2→0 and relabels the button as basic stats, attack or defense to match the
		/// view set on the equipment's StatusTypeChanger.
		/// </summary>
		public void OnClickChangeStatusesButton()
		{
			_currentStatusType = (_currentStatusType + 1) % 3;
			_selectedEquipment.FindDeep("DetailStatuses").GetComponent<StatusTypeChanger>().SetCurrentStatus(_currentStatusType);
			switch (_currentStatusType)
			{
				case 0:
					SetStatusesChangeButtonLabel("基本能力");
					break;
				case 1:
					SetStatusesChangeButtonLabel("攻撃");
					break;
				case 2:
					SetStatusesChangeButtonLabel("防御");
					break;
			}
		}

		private void SetStatusesChangeButtonLabel(string text)
		{
			_statusesChangeButtonGO.FindDeep("Text").GetComponent<Text>().text = text;
		}

		protected override void OnQuitCompleteLocal()
		{
			Dispose();
		}

		public void BuildLoadAsseBundleNameList(string face_icon_image_path)
		{
			loadAssetBundleNameList.Add(face_icon_image_path);
		}

		/// <summary>
		/// Destroys every list child except the one named OpenEnchantSlotButton, so that entry
		/// survives a rebuild.
		/// </summary>
		private void ClearEnchantScroll()
		{
			// 付呪一覧アイテム削除
			foreach (Transform child in _listParentGO.transform)
			{
				if (child.name != "OpenEnchantSlotButton")
				{
					GameObject.Destroy(child.gameObject);
				}
			}
		}

		/// <summary>
		/// Nulls the data references, removes the rows and destroys the icon textures made on
		/// entry.
		/// </summary>
		public override void Dispose()
		{
			_equipmentVO = null;
			_unitVO = null;

			ClearEnchantScroll();

			if (_equipmentIconTextures != null)
			{
				GameObject.Destroy(_equipmentIconTextures.gameObject);
				_equipmentIconTextures = null;
			}
			base.Dispose();
		}
	}
}
