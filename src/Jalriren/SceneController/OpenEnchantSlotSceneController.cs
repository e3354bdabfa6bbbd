/*
 * Runs the scene where an item is spent to try to open an enchant slot on one equipment. Load
 * fetches the equipment's slot items, loads the scene and passes the data to Initialize. On entry,
 * Awake's hook builds the icon textures and RefreshAllInfo draws the list. Picking a row enables
 * the button, which opens a confirmation; yes calls the server, plays an effect and shows a
 * success or failure window. Closing that window either returns to enchant selection or reloads
 * the items and redraws.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Jalriren.UI;
using Jalriren.VO;
using Jalriren.Core;
using System.Collections.Generic;
using Scenes.EquipmentMenu.OpenEnchantSlot;
using Jalriren.Effect;
using Scenes.EquipmentMenu;

namespace Jalriren.SceneController
{
	public class OpenEnchantSlotSceneController : SceneControllerBase
	{
		[SerializeField]
		private GameObject _equipmentIconTexturesPrefab;
		/// <summary>
		/// Instantiated when the scene is entered and destroyed in Dispose.
		/// </summary>
		protected EquipmentIconTextures _equipmentIconTextures;

		[SerializeField]
		private GameObject _confirmOpenSlotWindowPrefab;

		[SerializeField]
		private GameObject _openSlotEffetPrefab;

		[SerializeField]
		private GameObject _openSlotSuccessWindowPrefab;

		[SerializeField]
		private GameObject _openSlotFailureWindowPrefab;

		private EquipmentVO _equipmentVO;
		private UnitVO _unitVO;
		private List<EnchantSlotVO> _enchantSlotVOs;

		[SerializeField]
		private GameObject _currentEquipmentGO;

		[SerializeField]
		private GameObject _openSlotsListItemPrefab; 

		[SerializeField]
		private RectTransform _openSlotsListParent;

		[SerializeField]
		private Text _successRateText;

		[SerializeField]
		private CherryButton _cherryButton;

		/// <summary>
		/// Null after each refresh, when the open button is also made inactive; both open methods
		/// return early on null.
		/// </summary>
		private EnchantSlotVO _currentSelectEnchantSlotVO;

		/// <summary>
		/// Rows are kept in the same order as _enchantSlotVOs, so a row's position matches the
		/// index it reports on click.
		/// </summary>
		private List<Scenes.EquipmentMenu.OpenEnchantSlot.OpenSlotListItem> _createdOpenSlotListItems = new List<Scenes.EquipmentMenu.OpenEnchantSlot.OpenSlotListItem>();

		public override string sceneName
		{
			get { return "OpenEnchantSlot"; }
		}

		protected override void Awake()
		{
			base.Awake();
			// RefreshAllInfo reads _enchantSlotVOs, so Initialize must have stored the data before
			// this hook fires.
			onBeforeEnter += () =>
				{
					_equipmentIconTextures = Instantiate(_equipmentIconTexturesPrefab).GetComponent<EquipmentIconTextures>();
					RefreshAllInfo();
				};

			onReturnButtonClickDefault = () =>
				{
					EnchantSelectSceneController.Load(_equipmentVO);
				};
		}

		public static void Load(EquipmentVO equipmentVO, Action onReturnCallBack = null)
		{
			// The first scene callback queues the unit's face icon bundle, only when the equipment
			// has a unit; the second passes in the fetched data.
			App.proxy.enchantProxy.LoadOpenSlotItem(equipmentVO, (newEquipmentVO, enchantSlotVOs) =>
				{
					UnitVO unitVO = UnitVO.FindBy(equipmentVO.unit_id);
					SceneLoader.Instance.LoadSceneAsync("OpenEnchantSlot",
					                                    controller =>
					                                    {
															if(unitVO != null)
						                                    	(controller as OpenEnchantSlotSceneController).BuildLoadAsseBundleNameList(unitVO.face_icon_image_path);
					                                    },
					                                    controller =>
					                                    {
															(controller as OpenEnchantSlotSceneController).Initialize(newEquipmentVO, enchantSlotVOs, unitVO);
					                                    },
					                                    true);
				});
		}

		public void Initialize(EquipmentVO equipmentVO, List<EnchantSlotVO> enchantSlotVOs, UnitVO unitVO)
		{
			_enchantSlotVOs = enchantSlotVOs;
			_equipmentVO = equipmentVO;
			_unitVO = unitVO;
		}
			
		private void RefreshAllInfo()
		{
			_cherryButton.SetInterActive(false);
			_successRateText.text = "??%";
			_currentSelectEnchantSlotVO = null;
			InstantiateOpenSlotsListItem();
			SetCurrentEquipment();

			// With no items, the only choice is a modal whose action returns to enchant selection.
			if(_enchantSlotVOs.Count == 0)
			{
				WindowManager.OpenWithModal(
					ConfirmWindow.Build("確認", 
				                       "刻印石を所持していません。\n協力戦などで刻印石を入手しましょう", 
				                       ()=>
				                       {
										EnchantSelectSceneController.Load(_equipmentVO);
										}, 
				                       "閉じる"));
			}
		}

		private void SetCurrentEquipment()
		{
			// The face icon is read under the same path Load queued, which happens only for a
			// non-null unit; the null branch passes no texture.
			if(_unitVO != null)
				_currentEquipmentGO.GetComponent<EquipmentInfoGameObject>().SetData(_equipmentVO, _equipmentIconTextures, (Texture2D)assetBundleNameToAssetMap[_unitVO.face_icon_image_path]);
			else
				_currentEquipmentGO.GetComponent<EquipmentInfoGameObject>().SetData(_equipmentVO, _equipmentIconTextures, null);
		}

		private void InstantiateOpenSlotsListItem()
		{
			// Unity's Destroy is deferred to the end of the frame, so old rows can still exist
			// briefly while new ones are added.
			ClearEnchantSlotList();
			_createdOpenSlotListItems.Clear();
			for (int i = 0; i < _enchantSlotVOs.Count; i++) 
			{
				Transform openSlotsListTransform = Instantiate(_openSlotsListItemPrefab).transform;
				openSlotsListTransform.SetParent(_openSlotsListParent, false);
				OpenSlotListItem openSlotsListItem = openSlotsListTransform.GetComponent<OpenSlotListItem>();
				// Row i gets index i so OnClickOpenSlotListItem can tell which cursor to keep.
				openSlotsListItem.SetData(_enchantSlotVOs[i], i, OnClickOpenSlotListItem);
				_createdOpenSlotListItems.Add(openSlotsListItem);
			}
		}

		private void OnClickOpenSlotListItem(int index, EnchantSlotVO enchantSlotVO)
		{
			// Hides the cursor on every row except the clicked one, so only one selection is
			// visible.
			for (int i = 0; i < _createdOpenSlotListItems.Count; i++) 
			{
				if(i == index)
					continue;
				_createdOpenSlotListItems[i].OnclickOtherListButton();
			}
			_currentSelectEnchantSlotVO = enchantSlotVO;
			_successRateText.text = enchantSlotVO.success_ratio + "%";
			_cherryButton.SetInterActive(true);
		}

		public void OnClickOpenEnchantSlotButton()
		{
			if(_currentSelectEnchantSlotVO == null)
				return;
			var confirmOpenSlotWindow = Instantiate(_confirmOpenSlotWindowPrefab).GetComponent<ConfirmOpenSlotWindow>();
			// OpenEnchantSlot runs only when the player answers yes.
			confirmOpenSlotWindow.Initialize(_currentSelectEnchantSlotVO, OpenEnchantSlot);
			WindowManager.OpenWithModal(confirmOpenSlotWindow);
		}

		private void OpenEnchantSlot()
		{
			if(_currentSelectEnchantSlotVO == null)
				return;

			App.proxy.enchantProxy.OpenSlot(_equipmentVO, _currentSelectEnchantSlotVO.itemVO, (newEquipmentVO, success) =>
				{
					// success picks which result window prefab is shown once the effect finishes.
					var windowPrefab = !success ? _openSlotFailureWindowPrefab : _openSlotSuccessWindowPrefab;
					EffectManager.PlayEffect(_openSlotEffetPrefab, () =>
						{
							var openSlotResultWindow = Instantiate(windowPrefab).GetComponent<OpenSlotResultWindow>();
							openSlotResultWindow.Initialize(()=> OnCloseOpenSlotResultWindow(newEquipmentVO));
							WindowManager.OpenWithModal(openSlotResultWindow);
						});
				});
		}

		private void OnCloseOpenSlotResultWindow(EquipmentVO equipmentVO)
		{
			// When the returned equipment has reached its limit, there are no slots left to open
			// and the scene returns to enchant selection. For example, max 3 with limit 3 goes
			// back, while max 2 with limit 3 reloads the items and redraws the screen.
			if (equipmentVO.max_enchant_count >= equipmentVO.limit_enchant_count)
			{
				EnchantSelectSceneController.Load(_equipmentVO);
				return;
			}

			App.proxy.enchantProxy.LoadOpenSlotItem(equipmentVO, (newEquipmentVO, enchantSlotVOs) =>
				{
					Initialize(newEquipmentVO, enchantSlotVOs, _unitVO);
					RefreshAllInfo();
				});
		}

		public void BuildLoadAsseBundleNameList(string face_icon_image_path)
		{
			// The path added here is the key that SetCurrentEquipment later reads from
			// assetBundleNameToAssetMap.
			loadAssetBundleNameList.Add(face_icon_image_path);
		}

		protected override void OnQuitCompleteLocal()
		{
			Dispose();
		}

		private void ClearEnchantSlotList()
		{
			foreach (Transform child in _openSlotsListParent) 
			{
				Destroy(child.gameObject);
			}
		}

		public override void Dispose()
		{
			// Destroys the texture object made on entry and clears its reference, so a second
			// Dispose skips it. It then removes all rows and the selection.
			base.Dispose();
			if(_equipmentIconTextures != null)
			{
				Destroy(_equipmentIconTextures.gameObject);
				_equipmentIconTextures = null;
			}
			ClearEnchantSlotList();
			_createdOpenSlotListItems.Clear();
			_currentSelectEnchantSlotVO = null;
		}
	}
}
