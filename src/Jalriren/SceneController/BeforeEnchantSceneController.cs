/*
 * Runs the screen where the player picks an enchant item for one piece of equipment and applies
 * it. Load fetches the candidate enchant items, loads the scene and passes the data to Initialize.
 * Entering the scene then builds every list through UpdateAllInfo. Picking an item shows its
 * possible outcomes and enables the enchant button. That button leads through a confirm window,
 * the server call, an effect and a result window. Closing the result returns to EnchantSelect when
 * all slots are full; otherwise it refetches the candidates and rebuilds the screen.
 */
using Jalriren.Core;
using Jalriren.VO;
using Jalriren.UI;
using Jalriren.Effect;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Scenes.EquipmentMenu.EnchantItemsList;

namespace Jalriren.SceneController
{
	public class BeforeEnchantSceneController : SceneControllerBase
	{
		/// <summary>
		/// Candidate enchant items for the current equipment, set by Initialize; each entry becomes
		/// one row in the item scroll list.
		/// </summary>
		private List<EnchantVO> _enchantVOs = new List<EnchantVO>();

		/// <summary>
		/// Running time in seconds that drives the cross-fade between the two current-enchant pages
		/// in Update; Dispose resets it so a later showing starts on the first page.
		/// </summary>
		private float _sec = 0;

		[SerializeField]
		private GameObject _enchantResultWindowPrefab;

		[SerializeField]
		private GameObject _enchantEffectPrefab;

		[SerializeField]
		private GameObject _equipmentIconTexturesPrefab;
		private EquipmentIconTextures _equipmentIconTextures;

		[SerializeField]
		private GameObject _confirmEnchantWindowPrefab;

		private UnitVO _unitVO;
		private EquipmentVO _equipmentVO;

		//付呪アイテムのScrollView関連
		[SerializeField]
		private Transform _enchantItemsListParent;

		[SerializeField]
		private GameObject _enchantItemsListItemPrefab;

		[SerializeField]
		private GameObject _selectedEquipmentGO;

		[SerializeField]
		private GameObject _currentEnchantsListGO1;

		[SerializeField]
		private GameObject _currentEnchantsListGO2;

		[SerializeField]
		private GameObject _enchantCandidatesListGO;

		[SerializeField]
		private CherryButton _enchantButton;

		[SerializeField]
		private GameObject _currentEnchantsListItemPrefab;

		[SerializeField]
		private GameObject _enchantCandidatesListItemPrefab;

		private EnchantVO _currentSelectedEnchantVO;

		/// <summary>
		/// Row components in the same order as _enchantVOs, kept so a click can hide the selection
		/// cursor on every other row.
		/// </summary>
		private List<EnchantItemsListItem> _createdEnchantItemList = new List<EnchantItemsListItem>();

		public override string sceneName
		{
			get { return "BeforeEnchant"; }
		}

		/// <summary>
		/// The enchant button is looked up by name, so it replaces whatever was assigned in the
		/// inspector.
		/// </summary>
		protected override void Awake()
		{
			base.Awake();
			_enchantButton = transform.FindDeep("EnchantButton").GetComponent<CherryButton>();

			// The icon textures are created per entry and destroyed in Dispose. UpdateAllInfo
			// reads _equipmentVO and _enchantVOs, so Initialize must have run before this.
			onBeforeEnter += () =>
			{
				_equipmentIconTextures = GameObject.Instantiate(_equipmentIconTexturesPrefab).GetComponent<EquipmentIconTextures>();
				UpdateAllInfo();
			};

			onReturnButtonClickDefault = () =>
			{
				EnchantSelectSceneController.Load(_equipmentVO);
			};
		}

		/// <summary>
		/// The candidates request comes first, so the scene only loads once its data exists. The
		/// first scene callback adds the unit's face icon to the asset bundles to load; Enchant
		/// later reads that asset from assetBundleNameToAssetMap. The second callback stores the
		/// data.
		/// </summary>
		public static void Load(EquipmentVO equipmentVO, UnitVO unitVO)
		{
			App.proxy.enchantProxy.Canadidates(equipmentVO, (List<EnchantVO> enchantVOs) =>
				{
					SceneLoader.Instance.LoadSceneAsync("BeforeEnchant",
					(SceneControllerBase controller) =>
					{
						if (unitVO != null)
						{
							BeforeEnchantSceneController beforeEnchantController = controller as BeforeEnchantSceneController;
							beforeEnchantController.BuildLoadAsseBundleNameList(unitVO.face_icon_image_path);
						}

					},
					(SceneControllerBase controller) =>
					{
						BeforeEnchantSceneController beforeEnchantController = controller as BeforeEnchantSceneController;
						beforeEnchantController.Initialize(equipmentVO, enchantVOs, unitVO);
                    });
                }
			);
		}

		public void Initialize(EquipmentVO equipmentVO, List<EnchantVO> enchantVOs, UnitVO unitVO)
		{
			_equipmentVO = equipmentVO;
			_enchantVOs = enchantVOs;
			_unitVO = unitVO;
		}

		/// <summary>
		/// Resets the screen to "nothing selected": it clears the selection, disables the button,
		/// empties every list and refills them. It is used both on entry and after an enchant that
		/// leaves free slots.
		/// </summary>
		private void UpdateAllInfo() {

			_currentSelectedEnchantVO = null;
			_enchantButton.SetInterActive(false);

			ClearScrollListItem();

			SetSelectedEquipment();

			UpdateEnchantItemsListScrollView();

			InstantiateCurrentEnchantsListItem();
		}

		/// <summary>
		/// The crossfade only runs when there are more than five enchants, because only then does
		/// the second page in InstantiateCurrentEnchantsListItem get any rows.
		/// </summary>
		protected override void Update()
		{
			if (_equipmentVO == null)
			{
				return;
			}
			if (_equipmentVO.enchant_count <= 5)
			{
				return;
			}

			// Alpha is 5·cos(t) clamped to [0,1], so each page stays fully visible for most of the
			// 2π-second cycle with a short fade. For example cos = 0.1 gives 0.5, and cos = −0.3
			// gives 0. The second page uses t + π, so it is shown while the first is hidden.
			CanvasGroup canvasGroup1 = _currentEnchantsListGO1.GetComponent<CanvasGroup>();
			float value1 = 5 * Mathf.Cos(_sec);
			if (value1 > 1)
			{
				value1 = 1;
			}
			if (value1 < 0)
			{
				value1 = 0;
			}
			canvasGroup1.alpha = value1;

			CanvasGroup canvasGroup2 = _currentEnchantsListGO2.GetComponent<CanvasGroup>();
			float value2 =  5 * Mathf.Cos(_sec + Mathf.PI);
			if(value2 > 1)
			{
				value2 = 1;
			}
			if(value2 < 0)
			{
				value2 = 0;
			}
			canvasGroup2.alpha = value2;

			_sec += Time.deltaTime;
		}

		public void SetSelectedEquipment()
		{
			_selectedEquipmentGO.GetComponent<EquipmentInfoGameObject>().SetData(_equipmentVO, _equipmentIconTextures);
		}

		public void InstantiateCurrentEnchantsListItem()
		{
			System.IO.StringReader stringReader = new System.IO.StringReader(_equipmentVO.enchant_description);
			string enchantsText;
			int enchentCount = 0;
			while ((enchantsText = stringReader.ReadLine()) != null)
			{
				Transform currentEnchantListItem = (GameObject.Instantiate(_currentEnchantsListItemPrefab) as GameObject).transform;
				Text text = currentEnchantListItem.FindDeep("Text").GetComponent<Text>();
				text.text = enchantsText;

				if(enchentCount < 5)
				{
					currentEnchantListItem.SetParent(_currentEnchantsListGO1.transform, false);
				}
				else
				{
					currentEnchantListItem.SetParent(_currentEnchantsListGO2.transform, false);
				}
				++enchentCount;
			}

			// Starts on the first page whatever phase _sec has, and stays that way when Update
			// returns early for five or fewer enchants.
			_currentEnchantsListGO1.GetComponent<CanvasGroup>().alpha = 1;
			_currentEnchantsListGO2.GetComponent<CanvasGroup>().alpha = 0;
		}

		protected override void OnQuitCompleteLocal()
		{
			Dispose();
		}

		/// <summary>
		/// The rows' order matches _enchantVOs, and each row reports back through
		/// OnClickEnchantItemsListItem. An empty candidate list opens a dialog that sends the
		/// player back to EnchantSelect.
		/// </summary>
		private void UpdateEnchantItemsListScrollView()
		{
			_createdEnchantItemList.Clear();
			//前のScrollView要素を削除
			foreach (Transform child in _enchantItemsListParent)
			{
				GameObject.Destroy(child.gameObject);
			}

			//アイテム要素を生成
			foreach (EnchantVO enchantVO in _enchantVOs)
			{

				var obj = GameObject.Instantiate(_enchantItemsListItemPrefab) as GameObject;
				Transform child = obj.transform;
				child.SetParent(_enchantItemsListParent, false);
				EnchantItemsListItem enchantItemsListItem = child.GetComponent<EnchantItemsListItem>();
				enchantItemsListItem.SetData(enchantVO, OnClickEnchantItemsListItem, null);
				_createdEnchantItemList.Add(enchantItemsListItem);	
			}

			if( _enchantVOs.Count  <= 0)
			{
				OpenHaveNoEnchantItemWindow();
			}
		}

		/// <summary>
		/// The clicked row has already turned its own cursor on, and rows are compared by item id.
		/// So only rows holding a different item lose their cursor.
		/// </summary>
		private void OnClickEnchantItemsListItem(EnchantVO enchantVO)
		{
			_currentSelectedEnchantVO = enchantVO;
			_enchantButton.SetInterActive(true);
			InstantiateEnchantCandidatesListItems(enchantVO);

			foreach (EnchantItemsListItem enchantItemsListItem in _createdEnchantItemList)
			{
				if (enchantVO.itemVO.id != enchantItemsListItem.enchantVO.itemVO.id)
				{
					enchantItemsListItem.OnClickOtherListItem();
				}
			}
		}

		/// <summary>
		/// Nothing happens until a row is picked. Confirming the window calls Enchant.
		/// </summary>
		public void OnClickEnchantButton()
		{
			if (_currentSelectedEnchantVO == null) {
				return;
			}
			ConfirmEnchantWindow confirmEnchantWindow = GameObject.Instantiate(_confirmEnchantWindowPrefab).GetComponent<ConfirmEnchantWindow>();
			confirmEnchantWindow.Initialize(_currentSelectedEnchantVO.itemVO, new System.Action(Enchant));
			WindowManager.OpenWithModal(confirmEnchantWindow);
		}

		private void Enchant()
		{
			if (_currentSelectedEnchantVO == null)
			{
				return;
			}
			// The result window gets both the equipment before the enchant (_equipmentVO) and the
			// one the server returned, along with the enchant it applied. The window only opens
			// once the enchant effect has finished.
			App.proxy.enchantProxy.Enchant(_equipmentVO, _currentSelectedEnchantVO, (EquipmentVO argEquipmentVO, EnchantInfoVO argEnchantInfoVO) =>
			{
				EffectManager.PlayEffect(_enchantEffectPrefab, () =>
				{
                    // With no unit the face icon is null; otherwise this relies on Load having
                    // queued that asset.
                    Texture2D faceIconImg = _unitVO == null ? null : assetBundleNameToAssetMap[_unitVO.face_icon_image_path] as Texture2D;
                    EnchantResultWindow enchantResultWindow = GameObject.Instantiate(_enchantResultWindowPrefab).GetComponent<EnchantResultWindow>();
                    enchantResultWindow.Initialize(_equipmentVO, argEquipmentVO, argEnchantInfoVO, OnEnchantResultWindowClose, _equipmentIconTextures, faceIconImg);
					WindowManager.OpenWithModal(enchantResultWindow);
				});
			});
		}

		/// <summary>
		/// Receives the equipment from the result window. For example, enchant_count 3 with
		/// max_enchant_count 3 leaves for EnchantSelect. With a free slot, the screen stays and is
		/// rebuilt from freshly fetched candidates.
		/// </summary>
		private void OnEnchantResultWindowClose(EquipmentVO equipmentVO)
		{
			if (equipmentVO.enchant_count >= equipmentVO.max_enchant_count)
			{
				EnchantSelectSceneController.Load(equipmentVO);
			}
			else
			{
				App.proxy.enchantProxy.Canadidates(equipmentVO, (List<EnchantVO> enchantVOs) =>
					{
						Initialize(equipmentVO, enchantVOs, _unitVO);
						UpdateAllInfo();
					}
				);
			}
		}

		/// <summary>
		/// Replaces the outcome list with one row per possible result of the chosen item, each
		/// showing its rate and description.
		/// </summary>
		private void InstantiateEnchantCandidatesListItems(EnchantVO enchantVO)
		{
			foreach (Transform child in _enchantCandidatesListGO.transform)
			{
				GameObject.Destroy(child.gameObject);
			}

			for (int i = 0; i < enchantVO.enchant_infoVO.Count; i++)
			{
				EnchantInfoVO enchantInfoVO = enchantVO.enchant_infoVO[i];
				Transform child = (GameObject.Instantiate(_enchantCandidatesListItemPrefab) as GameObject).transform;
				// The rate is rounded to two decimals with halves rounded up in size, so 0.125
				// shows as "0.13%".
				child.FindDeep("RateValue").GetComponent<Text>().text = System.Math.Round(enchantInfoVO.ratio, 2, System.MidpointRounding.AwayFromZero) + "%";
				child.FindDeep("DescriptionText").GetComponent<Text>().text = enchantInfoVO.description;
				child.SetParent(_enchantCandidatesListGO.transform, false);
			}
		}

		/// <summary>
		/// The dialog says the player holds none of the enchant items. Closing it returns to
		/// EnchantSelect for the same equipment.
		/// </summary>
		private void OpenHaveNoEnchantItemWindow()
		{
			WindowManager.OpenWithModal(ConfirmWindow.Build("確認", "勾玉を所持していません。\n協力戦などで勾玉を入手しましょう", () => 
				{
					EnchantSelectSceneController.Load(_equipmentVO);
				}, "閉じる"));
		}

        /// <summary>
        /// Adds a path to the base class's list of asset bundles to load for this scene.
        /// </summary>
        public void BuildLoadAsseBundleNameList(string face_icon_image_path)
        {
            loadAssetBundleNameList.Add(face_icon_image_path);
        }

		/// <summary>
		/// Destroy takes effect at the end of the frame, so the old children are still present
		/// until then.
		/// </summary>
		private void ClearScrollListItem()
		{
			foreach (Transform child in _enchantItemsListParent)
			{
				GameObject.Destroy(child.gameObject);
			}

			foreach(Transform child in _currentEnchantsListGO1.transform)
			{
				GameObject.Destroy(child.gameObject);
			}

			foreach(Transform child in _currentEnchantsListGO2.transform)
			{
				GameObject.Destroy(child.gameObject);
			}

			foreach (Transform child in _enchantCandidatesListGO.transform)
			{
				GameObject.Destroy(child.gameObject);
			}
		}

		/// <summary>
		/// Clears the lists and destroys the icon textures made on entry, nulling the reference so
		/// a repeated call skips them.
		/// </summary>
		public override void Dispose()
		{
			ClearScrollListItem();
			_createdEnchantItemList.Clear();
			_sec = 0;
			if (_equipmentIconTextures != null)
			{
				GameObject.Destroy(_equipmentIconTextures.gameObject);
				_equipmentIconTextures = null;
			}
			base.Dispose();
		}
	}
}
