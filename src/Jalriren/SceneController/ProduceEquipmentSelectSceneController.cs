/*
 * Lists owned equipment limited to codes in production_equipment_codes and leads into the upgrade
 * flow. A tap fetches the production options for that equipment and loads the producable list
 * scene. A long tap opens a detail window for the item. Load is the entry point from other scenes:
 * it queues the base bundle list before the scene loads. Initialize can preselect a list tab after
 * loading.
 */
using System;
using System.Linq;
using Jalriren.Core;
using Jalriren.UI;
using Jalriren.VO;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Jalriren.SceneController
{
    public class ProduceEquipmentSelectSceneController : EquipmentListSceneControllerBase
    {
        [SerializeField]
        private GameObject _produceEquipDetailWindowPrefab;

        public override string sceneName
        {
            get
            {
                return "ProduceEquipmentSelect";
            }
        }

        public override string explainText
        {
            get
            {
                return string.Empty;
            }
        }

        protected override void Awake()
        {
            base.Awake();

            // Return goes back to the equipment menu.
            onReturnButtonClickDefault = () =>
            {
                SceneLoader.Instance.LoadSceneAsync("EquipmentMenu");
            };
        }

        public static void Load()
        {
            // Only the pre-load callback is given, so the scene opens on whatever tab
            // _currentItemIndex already holds.
            SceneLoader.Instance.LoadSceneAsync("ProduceEquipmentSelect", (controller) => {
                var sceneController = controller as ProduceEquipmentSelectSceneController;
                sceneController.BuildLoadAsseBundleNameList();
            }, null);
        }

        public void Initialize(int index)
        {
            // Sets the list tab index. The success window passes equipment type minus one, so type
            // 3 opens index 2.
            _currentItemIndex = index;
        }

        protected override System.Collections.Generic.IEnumerable<EquipmentVO> GetDefaultFilter(System.Collections.Generic.IEnumerable<EquipmentVO> currentFilter)
        {
            // Keeps only equipment whose code appears in the production code list from the game
            // info.
            return currentFilter.Where(vo => App.core.gameInfoVO.production_equipment_codes.Contains(vo.code));
        }

        protected override void OnClickListItemCallback(EquipmentVO equipmentVO, int itemIndex)
        {
            // The proxy request comes first. The scene change happens only in its callback, with
            // the fetched options handed to the list scene after loading.
            App.proxy.productionProxy.Show(equipmentVO, (productionInfoVOs) => {
                var unitVO = UnitVO.FindBy(equipmentVO.unit_id);

                SceneLoader.Instance.LoadSceneAsync("ProducableEquipmentList", (controller) =>
                {
                    var sceneController = controller as ProducableEquipmentListSceneController;
                    if (unitVO != null)
                    {
                        // The face icon is queued only when the equipment has an equipping unit.
                        sceneController.BuildLoadAsseBundleNameList(unitVO.face_icon_image_path);
                    }
                }, (controller) => {
                    var sceneController = controller as ProducableEquipmentListSceneController;
                    sceneController.Initialize(equipmentVO, productionInfoVOs, unitVO);
                });
            });
        }

        protected override void OnLongTapListItemCallback(EquipmentVO equipmentVO, int itemIndex)
        {
            var window = Object.Instantiate(_produceEquipDetailWindowPrefab).GetComponent<ProduceEquipmentDetailWindow>();
            // Types 1 to 6 pick the matching per-type list. itemIndex indexes into that list, so
            // the window shows the entry at the same position.
            if (equipmentVO.type == 1)
            {
                window.Initialize(_weaponsListItemVOs, itemIndex);
            }
            else if (equipmentVO.type == 2)
            {
                window.Initialize(_shieldsListItemVOs, itemIndex);
            }
            else if (equipmentVO.type == 3)
            {
                window.Initialize(_armorsListItemVOs, itemIndex);
            }
            else if (equipmentVO.type == 4)
            {
                window.Initialize(_armsListItemVOs, itemIndex);
            }
            else if (equipmentVO.type == 5)
            {
                window.Initialize(_lowerPartsListItemVOs, itemIndex);
            }
            else if (equipmentVO.type == 6)
            {
                window.Initialize(_accessoriesListItemVOs, itemIndex);
            }

            WindowManager.OpenWithModal(window);
        }
    }
}
