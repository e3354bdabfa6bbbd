/*
 * Runs the equipment shop screen: it takes the shop items with one fixed npc_code, sorts them by
 * equipment type into six categories, and shows each category as a scrolling list inside a
 * carousel whose pages stay in step with a tab group and a page indicator. Load fetches unit and
 * inventory data, opens the scene, clears the target unit and fills the per-type caches, and
 * onBeforeEnter later builds the visible lists from those caches. With no unit chosen, every item
 * is listed and a tap opens a plain buy window. With a unit, the lists keep only items that
 * EquipmentCheck accepts, and a tap opens a compare window against the unit's current piece.
 * Closing either window rebuilds the lists, and the sort button reorders them through a stored
 * sort type.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Jalriren.Core;
using Jalriren.VO;
using Jalriren.UI;
using Scenes.School.BuyEquipmentsInShop;

namespace Jalriren.SceneController
{
    public class BuyEquipmentInShopSceneController : SceneControllerBase
    {
        /// <summary>
        /// Type codes compared with equipmentVO.type. Their numeric order (armor 3 before arm 4)
        /// differs from the carousel page order used in SetCurrentEquipments, where armor is page 2
        /// and arm is page 3.
        /// </summary>
        const int EQUIPMENT_TYPE_WEAPON = 1;
        const int EQUIPMENT_TYPE_SHIELD = 2;
        const int EQUIPMENT_TYPE_ARMOR = 3;
        const int EQUIPMENT_TYPE_ARM = 4;
        const int EQUIPMENT_TYPE_LOWER_PART = 5;
        const int EQUIPMENT_TYPE_ACCESSORY = 6;

        /// <summary>
        /// The sort window prefab is not instantiated anywhere in this class. Sorting goes through
        /// the static EquipmentSortWindow.SortByInShop.
        /// </summary>
        [SerializeField] GameObject _equipSortWindowPrefab;
        [SerializeField] GameObject _buyAndCompareEquipmentWindowPrefab;
        [SerializeField] GameObject _buyEquipmentWindowPrefab;

        /// <summary>
        /// The lists currently displayed, one per category, filtered for the unit and sorted. A
        /// row's itemIndex points into these, so each must be replaced together with the rows built
        /// from it.
        /// </summary>
        List<ItemShopItemVO> _listWeaponVOs = new List<ItemShopItemVO>();
        List<ItemShopItemVO> _listShieldVOs = new List<ItemShopItemVO>();
        List<ItemShopItemVO> _listArmorVOs = new List<ItemShopItemVO>();
        List<ItemShopItemVO> _listArmVOs = new List<ItemShopItemVO>();
        List<ItemShopItemVO> _listLowerPartVOs = new List<ItemShopItemVO>();
        List<ItemShopItemVO> _listAccessoryVOs = new List<ItemShopItemVO>();

        /// <summary>
        /// Every shop item of each category, unfiltered. InitializeEquipmentVOs fills them, and
        /// they are null until it runs, so GetEquipmentVOs must not be called before then.
        /// </summary>
        List<ItemShopItemVO> _weaponVOs;
        List<ItemShopItemVO> _shieldVOs;
        List<ItemShopItemVO> _armVOs;
        List<ItemShopItemVO> _armorVOs;
        List<ItemShopItemVO> _lowerPartVOs;
        List<ItemShopItemVO> _accessoryVOs;

        /// <summary>
        /// Null means no target unit is chosen. That switches the screen to the select-unit prompt,
        /// unfiltered lists and the plain buy window.
        /// </summary>
        UnitVO _unitVO;

        public UnitVO unitVO { get { return _unitVO; } }
        public override string sceneName { get { return "BuyEquipmentInShop"; } }
        public override string explainText { get { return string.Empty; } }

        [SerializeField]
        public BalloonMove _balloonMove;
        [SerializeField]
        public Text _balloonSerif;
        [SerializeField]
        public GameObject _equipmentIconTexturesPrefab;
        /// <summary>
        /// The shared icon set. It is instantiated once in Awake and handed to every list row, the
        /// current-equipment panel and both windows.
        /// </summary>
        EquipmentIconTextures _equipmentIconTextures;
        [SerializeField]
        public GameObject _buyEquipmentsListItemPrefab;
        [SerializeField]
        CarouselRect _carouselRect;
        [SerializeField]
        UIIndicator _uiIndicator;
        [SerializeField]
        GameObject _unitInfoWrapperGO;
        [SerializeField]
        GameObject _weaponsListGO;
        [SerializeField]
        GameObject _shieldsListGO;
        [SerializeField]
        GameObject _armorsListGO;
        [SerializeField]
        GameObject _armsListGO;
        [SerializeField]
        GameObject _lowerPartsListGO;
        [SerializeField]
        GameObject _accessorysListGO;
        [SerializeField]
        GameObject _currentEquipmentGO;
        [SerializeField]
        GameObject _selectedEquipmentTabGO;
        [SerializeField]
        EquipmentSortButton _equipmentSortButton;

        /// <summary>
        /// Passed to EquipmentSortWindow.SortByInShop. It stays 0 until the sort button first
        /// reports a type.
        /// </summary>
        int _currentSortType;
        /// <summary>
        /// A deferred LINQ query. The npc_code filter runs each time it is enumerated, so it
        /// reflects App.core.itemShopItemVOs at the moment InitializeEquipmentVOs walks it, not the
        /// contents at Awake.
        /// </summary>
        IEnumerable<ItemShopItemVO> _equipmentShopItemVOs;

        protected override void Awake()
        {
            base.Awake();

            // 装備情報を見る
            var unitIcon     = _unitInfoWrapperGO.FindDeep("UnitFaceIconSimple");
            // Uses += so other subscribers to the unit icon's long tap are kept. The handler
            // returns early while no unit is set.
            var unitLongTap = unitIcon.GetComponent<LongTap>();
            unitLongTap.onLongTap += OnLongTapUnitIcon;

            var equipmentIconTexturesGO          = Instantiate(_equipmentIconTexturesPrefab);
            // The false argument keeps the prefab's local transform values instead of preserving
            // its world position under the new parent.
            equipmentIconTexturesGO.transform.SetParent(transform, false);
            _equipmentIconTextures               = equipmentIconTexturesGO.GetComponent<EquipmentIconTextures>();

            //ボタン登録
            for (int i = 0; i < _selectedEquipmentTabGO.transform.childCount; i++)
            {
                // Copies the loop variable so that each tab's lambda captures its own index. A
                // lambda capturing i directly would see the loop variable's later value and move
                // every tab to the same page.
                var tmpIndex = i;
                _selectedEquipmentTabGO.transform.GetChild(tmpIndex).GetComponent<SpriteChangeTab>()
                    .onSelectedFunction = () => { MoveToOptionalIndex(tmpIndex); };
            }

            // When the carousel page changes, the tab highlight follows it and the
            // current-equipment panel switches to the matching slot. The page numbers must
            // therefore match the tab order and the 0..5 slot order in SetCurrentEquipments.
            _uiIndicator.onChangeCurrentPage = delegate (int page)
            {
                _selectedEquipmentTabGO.GetComponent<TabGroup>().SetOptionalTabSelected(page);
                SetCurrentEquipments(page);
            };

            //並び替えボタンに並び替えメソッドを渡す
            _equipmentSortButton.Initialize(OnClickSortTypeButtonCallBack);
            _balloonSerif.text = "装備を買うときは、装備できるかどうか\n" + "性能をよく確認してから買ってくれよな！";
            // 103 is used as it stands, and only items with that npc_code are shown. Because of
            // deferred execution, this line does no filtering yet.
            _equipmentShopItemVOs = App.core.itemShopItemVOs.Where(item => item.npc_code == 103);
            onBeforeEnter += delegate
            {
                // This order matters. Scroll positions and the carousel are reset before content
                // is built, and the carousel is forced to page 0 so that the current-equipment
                // panel, which is also set for page 0, shows the same slot.
                // InstantiateAllBuyEquipments relies on InitializeEquipmentVOs having already
                // filled the per-type caches.
                _balloonMove.SetLocalScaleZero();
                FixAllScrollView();
                SetUnitInfo();
                _carouselRect.SetForceIndexPosition(0);
                SetCurrentEquipments(0);
                InstantiateAllBuyEquipments();
            };
            onEnterComplete += delegate
            {
                _balloonMove.StartAnimation();
            };
            onReturnButtonClickDefault = delegate
            {
                // The return button always goes to the equipment shop menu scene, whatever screen
                // led here.
                SceneLoader.Instance.LoadSceneAsync("EquipmentShopMenu");
            };
        }

        public static void Load()
        {
            // The two proxy loads are nested, so the inventory load starts only after the unit
            // detail load completes, and the scene opens only after both. The scene callback then
            // sets the unit to null, so this entry point always starts without a target unit.
            App.proxy.unitProxy.LoadSelfUnitsDetail(delegate
            {
                App.proxy.inventoryProxy.LoadAllEquipments(delegate
                {
                    SceneLoader.Instance.LoadSceneAsync(
                        "BuyEquipmentInShop",
                        controller =>
                        {
                            var sceneController = controller as BuyEquipmentInShopSceneController;

                            sceneController.InitializeUnitVO(null);
                            sceneController.InitializeEquipmentVOs();
                        }
                    );
                });
            });
        }

        /// <summary>
        /// Puts each item into one of six buckets by equipmentVO.type. An item whose type is not 1
        /// to 6 falls through the switch and is never shown. The buckets are built in locals and
        /// assigned at the end, so the fields change all at once.
        /// </summary>
        public void InitializeEquipmentVOs()
        {
            var weaponVOs = new List<ItemShopItemVO>();
            var shieldVOs = new List<ItemShopItemVO>();
            var armVOs = new List<ItemShopItemVO>();
            var armorVOs = new List<ItemShopItemVO>();
            var lowerPartVOs = new List<ItemShopItemVO>();
            var accessoryVOs = new List<ItemShopItemVO>();

            foreach (var shopItemVO in _equipmentShopItemVOs)
            {
                switch (shopItemVO.equipmentVO.type)
                {
                    case EQUIPMENT_TYPE_WEAPON:
                        weaponVOs.Add(shopItemVO);
                        break;
                    case EQUIPMENT_TYPE_SHIELD:
                        shieldVOs.Add(shopItemVO);
                        break;
                    case EQUIPMENT_TYPE_ARM:
                        armVOs.Add(shopItemVO);
                        break;
                    case EQUIPMENT_TYPE_ARMOR:
                        armorVOs.Add(shopItemVO);
                        break;
                    case EQUIPMENT_TYPE_LOWER_PART:
                        lowerPartVOs.Add(shopItemVO);
                        break;
                    case EQUIPMENT_TYPE_ACCESSORY:
                        accessoryVOs.Add(shopItemVO);
                        break;
                }
            }
            _weaponVOs = weaponVOs;
            _shieldVOs = shieldVOs;
            _armVOs = armVOs;
            _armorVOs = armorVOs;
            _lowerPartVOs = lowerPartVOs;
            _accessoryVOs = accessoryVOs;
        }

        public void InitializeUnitVO(UnitVO unitVO)
        {
            _unitVO = unitVO;
        }

        /// <summary>
        /// Switches the unit panel between two states. With no unit, the black filter and select
        /// button are shown and the info is hidden. With a unit, the reverse happens, and the face
        /// icon is read from assetBundleNameToAssetMap using the path that
        /// BuildLoadAsseBundleNameList added to the load list.
        /// </summary>
        void SetUnitInfo()
        {
            var selectUnitButtonGO = _unitInfoWrapperGO.FindDeep("SelectUnitButton");
            var blackFilterGO      = _unitInfoWrapperGO.FindDeep("BlackFilter");
            var unitInfoGO         = _unitInfoWrapperGO.FindDeep("UnitInfo");

            if(_unitVO == null)
            {
                blackFilterGO.SetActive(true);
                selectUnitButtonGO.SetActive(true);
                unitInfoGO.SetActive(false);
                return;
            }

            blackFilterGO.SetActive(false);
            selectUnitButtonGO.SetActive(false);
            unitInfoGO.SetActive(true);
            // The direct cast throws if the loaded asset is not a Texture2D. Indexing the map
            // throws if the path was never loaded.
            var unitIconImageTexture = (Texture2D)assetBundleNameToAssetMap[_unitVO.face_icon_image_path];
            var unitInfoGameObject   = unitInfoGO.GetComponent<UnitInfoGameObject>();
            unitInfoGameObject.SetData(_unitVO, unitIconImageTexture);
        }

        /// <summary>
        /// Maps a carousel page to a slot: 0 weapon, 1 shield, 2 armor, 3 arm, 4 lower part, 5
        /// accessory. Any other index changes nothing, and neither does a missing unit.
        /// </summary>
        void SetCurrentEquipments(int index)
        {
            if (_unitVO == null)
            {
                return;
            }

            var unitCurrentEquipmentLongTap = _currentEquipmentGO.GetComponent<LongTap>();
            if (index == 0)
            {
                _currentEquipmentGO.GetComponent<EquipmentInfoGameObject>().SetData(_unitVO.weapon, _equipmentIconTextures);
                // Plain assignment replaces the previous page's handler, so a long tap opens only
                // the visible slot's tooltip. The delegate reads _unitVO.weapon when tapped, not
                // when assigned.
                unitCurrentEquipmentLongTap.onLongTap = delegate
                {
                    ToolTipManager.OpenEquipmentToolTip(_unitVO.weapon);
                }
                ;
            }
            else if (index == 1)
            {
                _currentEquipmentGO.GetComponent<EquipmentInfoGameObject>().SetData(_unitVO.shield, _equipmentIconTextures);
                unitCurrentEquipmentLongTap.onLongTap = delegate
                {
                    ToolTipManager.OpenEquipmentToolTip(_unitVO.shield);
                }
                ;
            }
            else if (index == 2)
            {
                _currentEquipmentGO.GetComponent<EquipmentInfoGameObject>().SetData(_unitVO.armor, _equipmentIconTextures);
                unitCurrentEquipmentLongTap.onLongTap = delegate
                {
                    ToolTipManager.OpenEquipmentToolTip(_unitVO.armor);
                }
                ;
            }
            else if (index == 3)
            {
                _currentEquipmentGO.GetComponent<EquipmentInfoGameObject>().SetData(_unitVO.arm, _equipmentIconTextures);
                unitCurrentEquipmentLongTap.onLongTap = delegate
                {
                    ToolTipManager.OpenEquipmentToolTip(_unitVO.arm);
                }
                ;
            }
            else if (index == 4)
            {
                _currentEquipmentGO.GetComponent<EquipmentInfoGameObject>().SetData(_unitVO.lower_part, _equipmentIconTextures);
                unitCurrentEquipmentLongTap.onLongTap = delegate
                {
                    ToolTipManager.OpenEquipmentToolTip(_unitVO.lower_part);
                }
                ;
            }
            else if (index == 5)
            {
                _currentEquipmentGO.GetComponent<EquipmentInfoGameObject>().SetData(_unitVO.accessory, _equipmentIconTextures);
                unitCurrentEquipmentLongTap.onLongTap = delegate
                {
                    ToolTipManager.OpenEquipmentToolTip(_unitVO.accessory);
                }
                ;
            }
        }

        void InstantiateAllBuyEquipments()
        {
            // Clears the old rows and the old displayed lists first, and then rebuilds each
            // category. Unity's Destroy is deferred to the end of the frame, so the old rows still
            // exist as siblings while the new ones are added.
            ClearAllListItem();

            var weaponShopItemVOs = GetEquipmentVOs(EQUIPMENT_TYPE_WEAPON);
            InstantiateTypeBuyEquipment(weaponShopItemVOs, _weaponsListGO.transform);
            // Stores the same list the rows were built from, so a row's index resolves to the same
            // item in OnClickHaveEquipmentsListItem.
            _listWeaponVOs = weaponShopItemVOs;

            var shieldShopItemVOs = GetEquipmentVOs(EQUIPMENT_TYPE_SHIELD);
            InstantiateTypeBuyEquipment(shieldShopItemVOs, _shieldsListGO.transform);
            _listShieldVOs = shieldShopItemVOs;

            var armShoptItemVOs = GetEquipmentVOs(EQUIPMENT_TYPE_ARM);
            InstantiateTypeBuyEquipment(armShoptItemVOs, _armsListGO.transform);
            _listArmVOs = armShoptItemVOs;

            var armorShopItemVOs = GetEquipmentVOs(EQUIPMENT_TYPE_ARMOR);
            InstantiateTypeBuyEquipment(armorShopItemVOs, _armorsListGO.transform);
            _listArmorVOs = armorShopItemVOs;

            var lowerPartShopItemVOs = GetEquipmentVOs(EQUIPMENT_TYPE_LOWER_PART);
            InstantiateTypeBuyEquipment(lowerPartShopItemVOs, _lowerPartsListGO.transform);
            _listLowerPartVOs = lowerPartShopItemVOs;

            var accessoryShopItemVOs = GetEquipmentVOs(EQUIPMENT_TYPE_ACCESSORY);
            InstantiateTypeBuyEquipment(accessoryShopItemVOs, _accessorysListGO.transform);
            _listAccessoryVOs = accessoryShopItemVOs;
        }

        void InstantiateTypeBuyEquipment(List<ItemShopItemVO> shopItemVOs, Transform parentTransform)
        {
            // Each row gets its position in shopItemVOs. The click handler uses that position as
            // itemIndex in the matching _listXVOs list.
            var index = 0;
            foreach (var itemShopItemVO in shopItemVOs)
            {
                var equipmentsListItemGO = Instantiate(_buyEquipmentsListItemPrefab).transform;
                var listComponent = equipmentsListItemGO.GetComponent<BuyEquipmentsInShopListItem>();
                // The parent is set with worldPositionStays false, so the row keeps its prefab
                // layout values inside the list.
                equipmentsListItemGO.SetParent(parentTransform, false);
                listComponent.SetData(itemShopItemVO, index, _equipmentIconTextures);
                listComponent.onClick = OnClickHaveEquipmentsListItem;
                index++;
            }
        }

        /// <summary>
        /// The category comes from the tapped equipment's type, and that type picks which displayed
        /// list and which unit slot the window receives. For example, a tap on the third shield row
        /// gives type 2 and itemIndex 2, which opens on _listShieldVOs[2] compared with
        /// _unitVO.shield. An unknown type opens nothing.
        /// </summary>
        void OnClickHaveEquipmentsListItem(EquipmentVO equipmentVO, int itemIndex)
        {
            if (_unitVO == null)
            {
                if (equipmentVO.type == EQUIPMENT_TYPE_WEAPON)
                {
                    OpenBuyEquipmentWindow(_listWeaponVOs, itemIndex);
                }
                else if (equipmentVO.type == EQUIPMENT_TYPE_SHIELD)
                {
                    OpenBuyEquipmentWindow(_listShieldVOs, itemIndex);
                }
                else if (equipmentVO.type == EQUIPMENT_TYPE_ARMOR)
                {
                    OpenBuyEquipmentWindow(_listArmorVOs, itemIndex);
                }
                else if (equipmentVO.type == EQUIPMENT_TYPE_ARM)
                {
                    OpenBuyEquipmentWindow(_listArmVOs, itemIndex);
                }
                else if (equipmentVO.type == EQUIPMENT_TYPE_LOWER_PART)
                {
                    OpenBuyEquipmentWindow(_listLowerPartVOs, itemIndex);
                }
                else if (equipmentVO.type == EQUIPMENT_TYPE_ACCESSORY)
                {
                    OpenBuyEquipmentWindow(_listAccessoryVOs, itemIndex);
                }
                return;
            }

            if (equipmentVO.type == EQUIPMENT_TYPE_WEAPON)
            {
                OpenBuyAndCompareEquipmentWindow(_listWeaponVOs, _unitVO.weapon, itemIndex);
            }
            else if (equipmentVO.type == EQUIPMENT_TYPE_SHIELD)
            {
                OpenBuyAndCompareEquipmentWindow(_listShieldVOs, _unitVO.shield, itemIndex);
            }
            else if (equipmentVO.type == EQUIPMENT_TYPE_ARMOR)
            {
                OpenBuyAndCompareEquipmentWindow(_listArmorVOs, _unitVO.armor, itemIndex);
            }
            else if (equipmentVO.type == EQUIPMENT_TYPE_ARM)
            {
                OpenBuyAndCompareEquipmentWindow(_listArmVOs, _unitVO.arm, itemIndex);
            }
            else if (equipmentVO.type == EQUIPMENT_TYPE_LOWER_PART)
            {
                OpenBuyAndCompareEquipmentWindow(_listLowerPartVOs, _unitVO.lower_part, itemIndex);
            }
            else if (equipmentVO.type == EQUIPMENT_TYPE_ACCESSORY)
            {
                OpenBuyAndCompareEquipmentWindow(_listAccessoryVOs, _unitVO.accessory, itemIndex);
            }
        }

        void OpenBuyAndCompareEquipmentWindow(List<ItemShopItemVO> itemShopItemVOs, EquipmentVO unitCurrentEquipmentVO, int selectedIndex)
        {
            // The window is a new instance each time, opened modally through WindowManager.
            var buyAndCompareEquipmentWindowComponent = Instantiate(_buyAndCompareEquipmentWindowPrefab).GetComponent<BuyAndCompareEquipmentWindow>();
            // The face icon is fetched with FindAsset here, while SetUnitInfo reads the asset map
            // directly. Both rely on the face icon path having been loaded.
            var unitFaceTextureIcon = FindAsset<Texture2D>(_unitVO.face_icon_image_path);
            buyAndCompareEquipmentWindowComponent.Initialize(_unitVO, itemShopItemVOs, unitCurrentEquipmentVO, unitFaceTextureIcon, selectedIndex, delegate
            {
                // After the compare window's callback runs, the unit panel, the current-equipment
                // panel and every list are refreshed, since a purchase can change what the unit
                // has.
                UpdateAllInformation();
            }, _equipmentIconTextures);
            WindowManager.OpenWithModal(buyAndCompareEquipmentWindowComponent);
        }

        void OpenBuyEquipmentWindow(List<ItemShopItemVO> itemShopItemVOs, int selectedIndex)
        {
            var buyEquipmentWindowComponent = Instantiate(_buyEquipmentWindowPrefab).GetComponent<BuyEquipmentWindow>();
            buyEquipmentWindowComponent.Initialize(itemShopItemVOs, selectedIndex, delegate
            {
                // With no unit there is no unit or current-equipment panel to update, so only the
                // lists are rebuilt.
                InstantiateAllBuyEquipments();
            }, _equipmentIconTextures);
            WindowManager.OpenWithModal(buyEquipmentWindowComponent);
        }

        public void OnClickSortTypeButtonCallBack(int sortType)
        {
            // The sort type must be stored before rebuilding, because GetEquipmentVOs reads the
            // field rather than a parameter.
            _currentSortType = sortType;
            InstantiateAllBuyEquipments();
        }

        /// <summary>
        /// Called by each tab's selection callback from Awake. It moves the carousel, and returns
        /// without doing anything if no carousel is assigned.
        /// </summary>
        public void MoveToOptionalIndex(int index)
        {
            if(_carouselRect == null)
            {
                return;
            }

            _carouselRect.MoveToOptionalIndex(index);
        }

        public void SetTabSelected(int index)
        {
            _selectedEquipmentTabGO.GetComponent<TabGroup>().SetOptionalTabSelected(index);
        }

        private void UpdateAllInformation()
        {
            SetUnitInfo();
            // Passes the carousel's current page so the current-equipment panel matches the slot
            // being viewed, not page 0.
            SetCurrentEquipments(_carouselRect.currentItemIndex);
            InstantiateAllBuyEquipments();
        }

        protected override void OnQuitCompleteLocal()
        {
            // Quitting the scene runs the same cleanup as Dispose, which removes the list rows and
            // empties the displayed lists.
            Dispose();
        }

        public override void Dispose()
        {
            // Base cleanup runs before the rows are destroyed. ClearAllListItem still needs the
            // list GameObjects to be valid.
            base.Dispose();
            ClearAllListItem();
        }

        /// <summary>
        /// Sets each list's anchored y to 0 and keeps its x, so every category reopens scrolled to
        /// its starting position. The as cast gives null if a list's transform is not a
        /// RectTransform.
        /// </summary>
        void FixAllScrollView()
        {
            (_weaponsListGO.transform as RectTransform).anchoredPosition    = new Vector2((_weaponsListGO.transform as RectTransform).anchoredPosition.x, 0.0f);
            (_shieldsListGO.transform as RectTransform).anchoredPosition    = new Vector2((_shieldsListGO.transform as RectTransform).anchoredPosition.x, 0.0f);
            (_armsListGO.transform as RectTransform).anchoredPosition       = new Vector2((_armsListGO.transform as RectTransform).anchoredPosition.x, 0.0f);
            (_armorsListGO.transform as RectTransform).anchoredPosition     = new Vector2((_armorsListGO.transform as RectTransform).anchoredPosition.x, 0.0f);
            (_lowerPartsListGO.transform as RectTransform).anchoredPosition = new Vector2((_lowerPartsListGO.transform as RectTransform).anchoredPosition.x, 0.0f);
            (_accessorysListGO.transform as RectTransform).anchoredPosition = new Vector2((_accessorysListGO.transform as RectTransform).anchoredPosition.x, 0.0f);
        }

        /// <summary>
        /// Destroys the rows under all six list objects and then empties the six displayed lists,
        /// so stale indexes cannot point at removed rows. The per-type caches are left untouched.
        /// </summary>
        void ClearAllListItem()
        {
            foreach (Transform child in _weaponsListGO.transform)
            {
                Destroy(child.gameObject);
            }

            foreach (Transform child in _shieldsListGO.transform)
            {
                Destroy(child.gameObject);
            }

            foreach (Transform child in _armorsListGO.transform)
            {
                Destroy(child.gameObject);
            }

            foreach (Transform child in _armsListGO.transform)
            {
                Destroy(child.gameObject);
            }

            foreach (Transform child in _lowerPartsListGO.transform)
            {
                Destroy(child.gameObject);
            }

            foreach (Transform child in _accessorysListGO.transform)
            {
                Destroy(child.gameObject);
            }

            _listWeaponVOs.Clear();
            _listShieldVOs.Clear();
            _listArmVOs.Clear();
            _listArmorVOs.Clear();
            _listLowerPartVOs.Clear();
            _listAccessoryVOs.Clear();
        }

        /// <summary>
        /// Copies the chosen category into a new list, so filtering and sorting never change the
        /// cache fields. With a unit, only items that _unitVO.EquipmentCheck accepts are kept. An
        /// unknown type returns an empty list and skips sorting.
        /// </summary>
        List<ItemShopItemVO> GetEquipmentVOs(int equipmentType)
        {
            List<ItemShopItemVO> itemShopItemVOs = new List<ItemShopItemVO>();

            switch (equipmentType)
            {
                case EQUIPMENT_TYPE_WEAPON:
                    if (_unitVO != null)
                    {
                        // The lambda reads the _unitVO field, which the if above has just checked
                        // for null. AddRange enumerates it at once.
                        itemShopItemVOs.AddRange(_weaponVOs.Where(shopItemVO => _unitVO.EquipmentCheck(shopItemVO.equipmentVO)));
                    }
                    else
                    {
                        itemShopItemVOs.AddRange(_weaponVOs);
                    }
                    break;
                case EQUIPMENT_TYPE_SHIELD:
                    if (_unitVO != null)
                    {
                        itemShopItemVOs.AddRange(_shieldVOs.Where(shopItemVO => _unitVO.EquipmentCheck(shopItemVO.equipmentVO)));
                    }
                    else
                    {
                        itemShopItemVOs.AddRange(_shieldVOs);
                    }
                    break;
                case EQUIPMENT_TYPE_ARM:
                    if (_unitVO != null)
                    {
                        itemShopItemVOs.AddRange(_armVOs.Where(shopItemVO => _unitVO.EquipmentCheck(shopItemVO.equipmentVO)));
                    }
                    else
                    {
                        itemShopItemVOs.AddRange(_armVOs);
                    }
                    break;
                case EQUIPMENT_TYPE_ARMOR:
                    if (_unitVO != null)
                    {
                        itemShopItemVOs.AddRange(_armorVOs.Where(shopItemVO => _unitVO.EquipmentCheck(shopItemVO.equipmentVO)));
                    }
                    else
                    {
                        itemShopItemVOs.AddRange(_armorVOs);
                    }
                    break;
                case EQUIPMENT_TYPE_LOWER_PART:
                    if (_unitVO != null)
                    {
                        itemShopItemVOs.AddRange(_lowerPartVOs.Where(shopItemVO => _unitVO.EquipmentCheck(shopItemVO.equipmentVO)));
                    }
                    else
                    {
                        itemShopItemVOs.AddRange(_lowerPartVOs);
                    }
                    break;
                case EQUIPMENT_TYPE_ACCESSORY:
                    if (_unitVO != null)
                    {
                        itemShopItemVOs.AddRange(_accessoryVOs.Where(shopItemVO => _unitVO.EquipmentCheck(shopItemVO.equipmentVO)));
                    }
                    else
                    {
                        itemShopItemVOs.AddRange(_accessoryVOs);
                    }
                    break;
                default:
                    return new List<ItemShopItemVO>();
            }

            // The result of SortByInShop is returned as given, and it becomes the displayed list
            // and the rows' index order.
            var sortedItemShopItemVOs = EquipmentSortWindow.SortByInShop(_currentSortType, itemShopItemVOs);
            return sortedItemShopItemVOs;
        }

        /// <summary>
        /// Opens the unit select scene. Its controller's parameterless BuildLoadAsseBundleNameList
        /// runs in the load callback before that scene starts.
        /// </summary>
        public void OnClickSelectUnitButton()
        {
            SceneLoader.Instance.LoadSceneAsync(
                "BuyEquipmentTargetUnitSelect",
                controller =>
                {
                    var sceneController = controller as BuyEquipmentTargetUnitSelectSceneController;
                    sceneController.BuildLoadAsseBundleNameList();
                },
                null,
                true
            );
        }

        /// <summary>
        /// Only works with a unit chosen. It opens that unit's detail view over all units in
        /// App.core.unitVOs, and the return callback reloads this scene.
        /// </summary>
        void OnLongTapUnitIcon()
        {
            if(_unitVO == null)
            {
                return;
            }

            UnitDetailSceneController.Load(_unitVO, App.core.unitVOs, delegate {

                SceneLoader.Instance.LoadSceneAsync(
                sceneName,
                controller =>
                {
                    var sceneController = controller as BuyEquipmentInShopSceneController;
                    // On reload, the callback only adds the unit's face icon path to the new
                    // controller's load list.
                    sceneController.BuildLoadAsseBundleNameList(_unitVO);
                },
                null,
                true
                );
            }, true);
        }

        /// <summary>
        /// Adds the unit's face icon path to the base class load list. SetUnitInfo and
        /// OpenBuyAndCompareEquipmentWindow later read that asset by the same path. A null unit
        /// throws here.
        /// </summary>
        public void BuildLoadAsseBundleNameList(UnitVO selectedUnitVO)
        {
            loadAssetBundleNameList.Add(selectedUnitVO.face_icon_image_path);
        }
    }
}
