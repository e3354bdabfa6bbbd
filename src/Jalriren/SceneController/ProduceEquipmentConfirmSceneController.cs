/*
 * Confirm screen for an equipment upgrade. It shows the current equipment, the required money and
 * items, and the resulting equipment with its success rate, then runs production after a yes/no
 * prompt. Initialize stores the data, and the onBeforeEnter handler registered in Awake builds
 * every panel from it, so Initialize must come first. When a unit is given, its face icon path
 * must have been queued through BuildLoadAsseBundleNameList, because the panels and the success
 * window index assetBundleNameToAssetMap by that path. One status-type index is shared by both
 * equipment panels and the toggle button label.
 */
using System;
using Jalriren.Core;
using Jalriren.Effect;
using Jalriren.UI;
using Jalriren.Util;
using Jalriren.VO;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace Jalriren.SceneController
{
    public class ProduceEquipmentConfirmSceneController : SceneControllerBase
    {
        [SerializeField]
        private GameObject _produceEffectPrefab;
        [SerializeField]
        private GameObject _produceSuccessWindowPrefab;
        [SerializeField]
        private GameObject _produceFailureWindowPrefab;
        [SerializeField]
        private GameObject _equipmentIconTexturesPrefab;

        /// <summary>
        /// Instantiated on each enter and owned by this scene. Dispose destroys it. It is also lent
        /// to the success window.
        /// </summary>
        private Jalriren.UI.EquipmentIconTextures _equipmentIconTextures;
        /// <summary>
        /// Null when no unit equips the equipment. It selects the branches that use no face
        /// texture.
        /// </summary>
        private UnitVO _unitVO;

        private EquipmentVO _beforeEquipmentVO;
        private ProductionInfoVO _productionInfoVO;

        protected int _currentStatusType; // 0: 基本能力、1: 攻撃、2: 防御

        [SerializeField]
        private GameObject _statusesChangeButtonGO;
        [SerializeField]
        private GameObject _beforeEquipmentGO;
        [SerializeField]
        private GameObject _afterProduceGO;
        [SerializeField]
        private GameObject _requireMaterialsGO;
        [SerializeField]
        private CherryButton _cherryButton;

        public override string sceneName
        {
            get
            {
                return "ProduceEquipmentConfirm";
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

            onBeforeEnter += () =>
            {
                // The icon textures object is created first because the before, after and success
                // views all take it.
                _equipmentIconTextures = Object.Instantiate(_equipmentIconTexturesPrefab).GetComponent<Jalriren.UI.EquipmentIconTextures>();

                // Resets to the basic tab on every enter so that the label and both panels start
                // at index 0 together.
                _currentStatusType = 0;
                SetStatusesChangeButtonLabel("基本能力");
                SetBeforeProduceEquipment();
                SetRequireMaterials();
                SetAfterProduceEquipment();

                SetCherryButtonInteractive();
            };

            onReturnButtonClickDefault = () =>
            {
                // The return path only queues the face icon. It passes null as the second
                // callback, so the list scene is not re-initialized from here.
                SceneLoader.Instance.LoadSceneAsync("ProducableEquipmentList", (controller) => {
                    if (_unitVO != null)
                    {
                        var sceneController = controller as ProducableEquipmentListSceneController;
                        sceneController.BuildLoadAsseBundleNameList(_unitVO.face_icon_image_path);
                    }
                }, null);
            };
        }

        public void Initialize(EquipmentVO beforeEqiupmentVO, ProductionInfoVO productionInfoVO, UnitVO unitVO)
        {
            _beforeEquipmentVO = beforeEqiupmentVO;
            _productionInfoVO = productionInfoVO;
            _unitVO = unitVO;
        }

        private void SetBeforeProduceEquipment()
        {
            // With a unit, the face texture is taken from the preloaded bundle map. Without one,
            // the overload that takes no texture is used.
            if (_unitVO != null)
            {
                _beforeEquipmentGO.GetComponent<EquipmentInfoGameObject>().SetData(_beforeEquipmentVO, _equipmentIconTextures,
                    (Texture2D)assetBundleNameToAssetMap[_unitVO.face_icon_image_path]);
            }
            else
            {
                _beforeEquipmentGO.GetComponent<EquipmentInfoGameObject>().SetData(_beforeEquipmentVO, _equipmentIconTextures);
            }
            _beforeEquipmentGO.FindDeep("DetailStatuses").GetComponent<StatusTypeChanger>().SetCurrentStatus(_currentStatusType);
            // A long tap opens a tooltip for the current equipment.
            _beforeEquipmentGO.GetComponent<LongTap>().onLongTap = () =>
            {
                ToolTipManager.OpenEquipmentToolTip(_beforeEquipmentVO, true);
            };
        }

        private void SetAfterProduceEquipment()
        {
            var afterProduceEquipmentGO = _afterProduceGO.FindDeep("AfterProduceEquipment");
            var afterEquipmentGO = afterProduceEquipmentGO.GetComponent<EquipmentInfoGameObject>();
            // A long tap opens a tooltip for the equipment the production would create.
            afterProduceEquipmentGO.GetComponent<LongTap>().onLongTap = () =>
            {
                ToolTipManager.OpenEquipmentToolTip(_productionInfoVO.success_master, true);
            };

            if (_unitVO != null)
            {
                afterEquipmentGO.SetData(_productionInfoVO.success_master, _equipmentIconTextures);
                afterEquipmentGO.SetEquippingUnitIcon(_unitVO, (Texture2D)assetBundleNameToAssetMap[_unitVO.face_icon_image_path]);
            }
            else
            {
                afterEquipmentGO.SetData(_productionInfoVO.success_master, _equipmentIconTextures);
            }

            // Stat differences are shown against the equipment being replaced.
            afterEquipmentGO.CompareDetailStatuses(_beforeEquipmentVO);

            afterProduceEquipmentGO.FindDeep("DetailStatuses").GetComponent<StatusTypeChanger>().SetCurrentStatus(_currentStatusType);

            var successRateRateText = _afterProduceGO.FindDeep("SuccessRateValue").GetComponent<Text>();
            // success_rate is written as a percentage. For example, 75 becomes "75%".
            successRateRateText.text = _productionInfoVO.success_rate.ToString() + "%";

            // The filter overlay is shown exactly when IsProducable is false, the same condition
            // that disables the confirm button.
            if (IsProducable())
            {
                afterProduceEquipmentGO.FindDeep("NotProducableFilter", true).SetActive(false);
            }
            else
            {
                afterProduceEquipmentGO.FindDeep("NotProducableFilter", true).SetActive(true);
            }
        }

        private void SetRequireMaterials()
        {
            var lackMonLogo = _requireMaterialsGO.FindDeep("LackMonLogo", true);
            var lackMaterialLogo = _requireMaterialsGO.FindDeep("LackMaterialLogo", true);

            // Money is compared locally. For example, 900 owned against 1,000 required marks it as
            // missing.
            var missing = App.core.playerVO.money < _productionInfoVO.required_money;

            var monText = _requireMaterialsGO.FindDeep("RequireMonValue").GetComponent<Text>();
            monText.text = Utils.ConvertIntegerToCommaString(_productionInfoVO.required_money);
            if (missing)
            {
                // The lack color is also used for item rows that fall short.
                monText.color = Utils.ConvertHexToColor(0xFF4E4EFF);
                lackMonLogo.SetActive(true);
            }
            else
            {
                monText.color = Color.white;
                lackMonLogo.SetActive(false);
            }

            var itemsGO = _requireMaterialsGO.FindDeep("RequireItemsList");
            // i is shared by both loops. The first loop fills one slot per required item, and the
            // second blanks the slots that remain.
            var i = 0;
            for (; i < _productionInfoVO.require_items.Count; ++i)
            {
                var requireItemVO = _productionInfoVO.require_items[i];
                // Slots are found by name, starting at "Item0".
                var itemName = "Item" + i.ToString();
                var itemGO = itemsGO.FindDeep(itemName);
                var itemNameText = itemGO.FindDeep("RequireItemNameText").GetComponent<Text>();
                var itemNumText = itemGO.FindDeep("RequireItemHaveNumValue").GetComponent<Text>();

                var requireNum = requireItemVO.required_num;
                // The owned count is the inventory total for the item code. For example, 3 owned
                // against 5 required shows "3 / 5" in the lack color.
                var itemNum = App.proxy.inventoryProxy.GetItemTotalNum(requireItemVO.code);
                var missingMaterial = itemNum < requireNum;

                itemNameText.text = requireItemVO.name;
                itemNumText.text = itemNum + " / " + requireNum;

                if (missingMaterial)
                {
                    var color = Utils.ConvertHexToColor(0xFF4E4EFF);
                    itemNumText.color = color;
                    itemNameText.color = color;
                    lackMaterialLogo.SetActive(true);
                    lackMonLogo.SetActive(false);
                }
                else
                {
                    var color = Color.white;
                    itemNumText.color = color;
                    itemNameText.color = color;
                    lackMaterialLogo.SetActive(false);
                }
            }
            // Clears unused slots up to Item2. With one required item, Item1 and Item2 get empty
            // text.
            for (; i < 3; ++i)
            {
                var itemName = "Item" + i.ToString();
                var itemGO = itemsGO.FindDeep(itemName);
                var itemNameText = itemGO.FindDeep("RequireItemNameText").GetComponent<Text>();
                var itemNumText = itemGO.FindDeep("RequireItemHaveNumValue").GetComponent<Text>();

                itemNameText.text = string.Empty;
                itemNumText.text = string.Empty;
            }
        }

        private void SetCherryButtonInteractive()
        {
            // The button takes the same producability check as the after panel's filter.
            _cherryButton.SetInterActive(IsProducable());
        }

        public void OnClickProduceButton()
        {
            // Produce runs only from the affirmative button. The negative button has a null action
            // and simply closes the prompt.
            var window = YesNoWindow.Build("確認", "装備の強化を実行しますか？", new Action(Produce), null, "はい", "いいえ");
            WindowManager.OpenWithModal(window);
        }

        private void Produce()
        {
            // Production goes through the proxy with the current and target data. The result
            // window opens only after the effect's completion callback.
            App.proxy.productionProxy.Produce(_productionInfoVO, _beforeEquipmentVO, false, (productionResult) =>{
                EffectManager.PlayEffect(_produceEffectPrefab, () =>
                {
                    // A result of 1 opens the success window. Any other value is treated as
                    // failure.
                    if (productionResult.result == 1)
                    {
                        OpenSuccessWindow(productionResult);
                    }
                    else
                    {
                        OpenFailureWindow();
                    }
                });
            });
        }

        private void OpenSuccessWindow(ProductionResultVO productionResultVO)
        {
            // The texture stays null when no unit equips the item. Otherwise it is read from the
            // preloaded face icon bundle.
            var equippingUnitTexture = _unitVO == null ? null : (Texture2D)assetBundleNameToAssetMap[_unitVO.face_icon_image_path];
            var window = Object.Instantiate(_produceSuccessWindowPrefab).GetComponent<ProduceSuccessWindow>();
            // Passes the scene-owned icon textures. They stay valid until this scene's Dispose
            // destroys them.
            window.Initialize(_beforeEquipmentVO, productionResultVO.new_equipVO, _equipmentIconTextures, equippingUnitTexture);
            WindowManager.OpenWithModal(window);
        }

        private void OpenFailureWindow()
        {
            var window = Object.Instantiate(_produceFailureWindowPrefab).GetComponent<ProduceFailureWindow>();
            // The failure window gets the target equipment so its message can name it.
            window.Initialize(_productionInfoVO.success_master);
            WindowManager.OpenWithModal(window);
        }

        private bool IsProducable()
        {
            // Item availability comes from has_require_items on the production info. Money is
            // checked against the player's current balance, and both must hold.
            return _productionInfoVO.has_require_items && !(App.core.playerVO.money < _productionInfoVO.required_money);
        }

        public void OnClickChangeStatusesButton()
        {
            // Cycles 0→1→2→0 and pushes the new index to both panels so they always show the same
            // stat group.
            _currentStatusType = (_currentStatusType + 1) % 3;
            _beforeEquipmentGO.FindDeep("DetailStatuses").GetComponent<StatusTypeChanger>().SetCurrentStatus(_currentStatusType);
            _afterProduceGO.FindDeep("DetailStatuses").GetComponent<StatusTypeChanger>().SetCurrentStatus(_currentStatusType);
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

        /// <summary>
        /// Quitting the scene releases what Dispose owns.
        /// </summary>
        protected override void OnQuitCompleteLocal()
        {
            Dispose();
        }

        /// <summary>
        /// Must be called before loading finishes so the path is included in the bundles that fill
        /// assetBundleNameToAssetMap.
        /// </summary>
        public void BuildLoadAsseBundleNameList(string face_icon_image_path)
        {
            loadAssetBundleNameList.Add(face_icon_image_path);
        }

        public override void Dispose()
        {
            base.Dispose();
            // The null check and the reset keep a second call from destroying the object twice.
            if (_equipmentIconTextures != null)
            {
                Object.Destroy(_equipmentIconTextures.gameObject);
                _equipmentIconTextures = null;
            }
        }
    }
}
