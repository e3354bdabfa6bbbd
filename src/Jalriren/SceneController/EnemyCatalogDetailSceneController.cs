/*
 * Shows the detail page for one enemy catalog entry. The static Load call queues the entry's chip
 * asset for loading and passes the entry to Initilaze. On scene enter, SetData fills the texts,
 * frame, stamps and reward icon, and SetEnemyChip rebuilds the enemy picture from the loaded
 * prefab as UI images centred in their parent. A rewardable entry starts a coroutine that plays
 * the achieved effect and then enables the apply button; claiming the reward goes through the
 * enemy catalog proxy, after which the list scene is reloaded with the returned entry. Dispose
 * destroys the built chip images and the icon texture holder.
 */
using Jalriren.SceneController;
using Jalriren.Core;
using Jalriren.VO;
using System.Collections;
using System.Collections.Generic;
using Jalriren.UI;
using UniLinq;
using UnityEngine;
using UnityEngine.UI;
using Jalriren.Sound;

namespace Jalriren.SceneController
{
    public class EnemyCatalogDetailSceneController : SceneControllerBase
    {
        /// <summary>
        /// Entry being shown. It is set by Initilaze and read by every display step and by the
        /// reward claim, so Initilaze has to run before the enter callback.
        /// </summary>
        private EnemyCatalogVO _enemyCatalogVO;

        [SerializeField] GameObject _enemyCatalogRewardWindowPrefab;
        [SerializeField] GameObject _equipmentIconTexturesPrefab;
        /// <summary>
        /// Created from _equipmentIconTexturesPrefab on each enter, handed to the equipment icon,
        /// and destroyed in Dispose.
        /// </summary>
        private EquipmentIconTextures _equipmentIconTextures;

        [SerializeField] GameObject _normalFrameGO;
        [SerializeField] GameObject _raidFrameGO;

        [SerializeField] GameObject _enemyChipParentGO;
        [SerializeField] GameObject _enemyPartsGO;
        [SerializeField] GameObject _unknownGO;

        [SerializeField] Text _achieveTimeText;
        [SerializeField] Text _rewardNameText;
        [SerializeField] Jalriren.UI.ItemIcon _itemIcon;
        [SerializeField] Jalriren.UI.EquipmentIcon _equipmentIcon;
        [SerializeField] GameObject _moneyIcon;
        [SerializeField] GameObject _powerIcon;
        

        [SerializeField] GameObject _completeStampGO;
        [SerializeField] GameObject _achieveStampGO;
        [SerializeField] Jalriren.Sound.SEContainer _achievedSE;

        [SerializeField] Text _totalCountText;
        [SerializeField] Text _requireCountText;
        [SerializeField] Text _enemyNameText;
        [SerializeField] Text _regionNamesText;
        [SerializeField] Text _desctiptionText;
        [SerializeField] Jalriren.UI.ColorOutlinedTextButton _applyButton;
        [SerializeField] Material _solidColorMaterial;

        public override string sceneName { get { return "EnemyCatalogDetail"; } }

        public override string explainText { get { return string.Empty; } }

        protected override void Awake()
        {
            base.Awake();

            // The texture holder is created before SetData because SetRewardInfo passes it to the
            // equipment icon. The achieved stamp is hidden first so that only the Achieved
            // coroutine can show it.
            onBeforeEnter += () =>
            {
                _equipmentIconTextures = Instantiate(_equipmentIconTexturesPrefab).GetComponent<EquipmentIconTextures>();
                _achieveStampGO.SetActive(false);

                SetData();
                SetEnemyChip();

                // Returning reloads the list scene with that controller's own enemyCatalogVOs.
                // Their assets are queued first, then the list is initialized with the same list.
                onReturnButtonClickDefault = ()=>
                {
                    SceneLoader.Instance.LoadSceneAsync(
                        "EnemyCatalogListSceneController",
                        controller =>
                        {
                            EnemyCatalogListSceneController sceneController = (EnemyCatalogListSceneController)controller;
                            sceneController.BuildLoadAsseBundleNameList(sceneController.enemyCatalogVOs);
                        },
                        controller =>
                        {
                            EnemyCatalogListSceneController sceneController = (EnemyCatalogListSceneController)controller;
                            sceneController.Initialize(sceneController.enemyCatalogVOs, null);
                        });
                };

            };
        }

        public static void Load(EnemyCatalogVO enemyCatalogVO)
        {
             // The first callback queues the chip asset before the scene loads. The second stores
             // the entry so the enter callback can read it.
             SceneLoader.Instance.LoadSceneAsync(
                "EnemyCatalogDetail",
                controller => ((EnemyCatalogDetailSceneController)controller).BuildLoadAsseBundleNameList(enemyCatalogVO),
                controller => ((EnemyCatalogDetailSceneController)controller).Initilaze(enemyCatalogVO));
        }

        public void Initilaze(EnemyCatalogVO enemyCatalogVO)
        {
            _enemyCatalogVO = enemyCatalogVO;
        }

        void SetData()
        {
            // An entry that is not completed shows term minus one plus its progress. For example,
            // term 3, total 12 and require_count "20" show "2", "12" and "/20". A completed entry
            // shows the full term in yellow and dashes instead of counts.
            if (_enemyCatalogVO.completed == false)
            {
                _achieveTimeText.text = (_enemyCatalogVO.term - 1).ToString();
                _achieveTimeText.color = Color.white;
                _totalCountText.text = _enemyCatalogVO.total.ToString();
                _requireCountText.text = "/" + _enemyCatalogVO.require_count;
            }
            else
            {
                _achieveTimeText.text = _enemyCatalogVO.term.ToString();
                _achieveTimeText.color = Color.yellow;
                _totalCountText.text = "--";
                _requireCountText.text = "/--";
            }

            // Both branches leave the button disabled. For a rewardable entry the Achieved
            // coroutine enables it after its delays.
            if (_enemyCatalogVO.rewardable == true)
            {
                _totalCountText.color = Color.yellow;
                _applyButton.interactable = false;
                StartCoroutine(Achieved());
            }
            else
            {
                _totalCountText.color = Color.white;
                _applyButton.interactable = false;
            }

            _completeStampGO.SetActive(_enemyCatalogVO.completed);
            _enemyNameText.text = _enemyCatalogVO.name;
            _normalFrameGO.SetActive(!_enemyCatalogVO.is_raid);
            _raidFrameGO.SetActive(_enemyCatalogVO.is_raid);
            _desctiptionText.text = _enemyCatalogVO.description;

            SetRegionInfo();
            SetRewardInfo();
        }

        void SetRegionInfo()
        {
            string output = "出現地：";

            if (_enemyCatalogVO.region_names.Count != 0)
            {
                for (int i = 0; i < _enemyCatalogVO.region_names.Count; ++i)
                {
                    // Only the first seven names get a slash separator. An eighth name is written
                    // with a suffix and the loop stops, so at most eight names appear. For
                    // example, ten names give names 0 to 6 each followed by a slash, then name 7
                    // with the suffix; exactly seven names end without a slash.
                    if (i < 7)
                    {
                        if (i != (_enemyCatalogVO.region_names.Count - 1))
                        {
                            output += _enemyCatalogVO.region_names[i] + "/";
                        }
                        else // 最後のindex
                        {
                            output += _enemyCatalogVO.region_names[i];
                        }
                    }
                    else
                    {
                        output += _enemyCatalogVO.region_names[i] + "など";
                        break;
                    }
                }
            }
            else
            {
                // With no regions, a placeholder follows the prefix.
                output += "？？？";
            }

            _regionNamesText.text = output;
        }

        void SetRewardInfo()
        {
            EquipmentVO equipmentVO;

            // A reward is shown only while the entry is not completed. A reward_id of "?" means
            // the reward is not revealed, so it gets a placeholder name and no icon.
            if (_enemyCatalogVO.completed == false)
            {
                if (_enemyCatalogVO.reward_id != "?")
                {
                    // All four icons are hidden first so that only the one matching reward_type
                    // stays active. A type not listed below leaves no icon shown.
                    SetInActiveRewardIcon();
                    _rewardNameText.text = _enemyCatalogVO.reward_name + " x " + _enemyCatalogVO.reward_num;

                    switch (_enemyCatalogVO.reward_type)
                    {
                        case "ItemMaster":
                            _itemIcon.gameObject.SetActive(true);
                            _itemIcon.SetItemIcon(_enemyCatalogVO.reward_icon_path, _enemyCatalogVO.reward_rarity);
                            break;
                         
                        case "WeaponMaster":
                        case "ShieldMaster":
                        case "ArmMaster":
                        case "ArmorMaster":
                        case "LowerPartMaster":
                        case "AccessoryMaster":

                            // The equipment icon takes an EquipmentVO, so a new one is filled with
                            // just the two type fields and the rarity copied from the catalog
                            // entry.
                            equipmentVO = new EquipmentVO();
                            equipmentVO.equipment_type = _enemyCatalogVO.reward_equipment_equipment_type;
                            equipmentVO.type = _enemyCatalogVO.reward_equipment_type;
                            equipmentVO.rarity = _enemyCatalogVO.reward_rarity;
                            _equipmentIcon.gameObject.SetActive(true);
                            _equipmentIcon.SetEquipmentIcon(equipmentVO, _equipmentIconTextures);
                            break;

                        case "Money":
                            _moneyIcon.gameObject.SetActive(true);
                            break;

                        case "Power":
                            _powerIcon.gameObject.SetActive(true);
                            break;
                    }
                }
                else
                {
                    SetInActiveRewardIcon();
                    _rewardNameText.text = "？？？";
                }
            }
            else
            {
                SetInActiveRewardIcon();
                _rewardNameText.text = string.Empty;
            }
        }

        void SetInActiveRewardIcon()
        {
            _itemIcon.gameObject.SetActive(false);
            _equipmentIcon.gameObject.SetActive(false);
            _powerIcon.gameObject.SetActive(false);
            _moneyIcon.gameObject.SetActive(false);
        }

        IEnumerator Achieved()
        {
            // The sound and stamp appear 0.5 s after the coroutine starts on enter, and the button
            // becomes clickable another 0.5 s later.
            yield return new WaitForSeconds(0.5f);
            _achievedSE.PlaySE();
            _achieveStampGO.SetActive(true);
            yield return new WaitForSeconds(0.5f);
            _applyButton.interactable = true;
        }

        void SetEnemyChip()
        {
            // A require_count of "?" marks an unknown enemy. BuildLoadAsseBundleNameList never
            // queues its chip asset, so only the unknown placeholder is shown and the asset map is
            // not read.
            if (_enemyCatalogVO.require_count != "?")
            {
                // The loaded chip prefab is looked up by monster_chip_path, and its parts are read
                // from the "Base" child.
                var monster = (GameObject)assetBundleNameToAssetMap[_enemyCatalogVO.monster_chip_path];
                var parent = monster.transform;

                var monsterbase = parent.FindDeep("Base");
                var monsterTrans = monsterbase.transform;
                var srs = monsterTrans.GetComponentsInChildren<SpriteRenderer>();
                // Parts are created in ascending sortingOrder. Later siblings draw on top in UI,
                // so the sprite layering is kept.
                var sortList = srs.OrderBy(sr => sr.sortingOrder);

                foreach (var sr in sortList)
                {
                    // Renderers without a sprite produce no image.
                    if (sr.sprite == null) { continue; }

                    var rectTfm = Instantiate(_enemyPartsGO).transform as RectTransform;
                    rectTfm.SetParent(_enemyChipParentGO.transform, false);
                    rectTfm.localRotation = sr.transform.localRotation;
                    rectTfm.GetComponent<Image>().sprite = sr.sprite;
                    // The size matches the sprite's pixel rect. The pivot is converted from pixels
                    // to the 0 to 1 fraction that RectTransform uses; for example, pivot (32,16)
                    // in a 64x32 rect gives (0.5,0.5).
                    rectTfm.sizeDelta = new Vector2(sr.sprite.rect.width, sr.sprite.rect.height);
                    rectTfm.pivot = new Vector2(sr.sprite.pivot.x / sr.sprite.rect.width, sr.sprite.pivot.y / sr.sprite.rect.height);
                    // The local position is scaled by 100 into anchored UI units.
                    rectTfm.anchoredPosition = sr.transform.localPosition * 100;
                }

                // Centring runs after all parts exist, because it measures every child of the
                // parent.
                CheckAndFixEnemyChipPos();
                _unknownGO.SetActive(false);
            }
            else
            {
                _unknownGO.SetActive(true);
            }
        }

        void CheckAndFixEnemyChipPos()
        {
            List<float> maxXs = new List<float>();
            List<float> maxYs = new List<float>();
            List<float> minXs = new List<float>();
            List<float> minYs = new List<float>();

            // Each part's edges come from its anchored position, size and pivot. For example, x
            // 10, width 40 and pivot 0.25 give a left edge of 0 and a right edge of 40.
            foreach (Transform chip in _enemyChipParentGO.transform)
            {
                RectTransform rectTfm = chip as RectTransform;

                maxXs.Add(rectTfm.anchoredPosition.x + (rectTfm.sizeDelta.x * (1 - rectTfm.pivot.x)));
                maxYs.Add(rectTfm.anchoredPosition.y + (rectTfm.sizeDelta.y * (1 - rectTfm.pivot.y)));
                minXs.Add(rectTfm.anchoredPosition.x - (rectTfm.sizeDelta.x * rectTfm.pivot.x));
                minYs.Add(rectTfm.anchoredPosition.y - (rectTfm.sizeDelta.y * rectTfm.pivot.y));
            }

            float maxX = maxXs.Max(a => a);
            float maxY = maxYs.Max(a => a);
            float minX = minXs.Min(a => a);
            float minY = minYs.Min(a => a);
            // This is the midpoint of the combined bounds, and shifting every part by its negative
            // centres the picture on the parent origin. For example, x bounds -20 to 60 give a
            // centre of 20 and a shift of -20.
            float fixX = (maxX + minX) * 0.5f;
            float fixY = (maxY + minY) * 0.5f;
            FixEnemyPos(fixX * -1, fixY * -1);
        }

        void FixEnemyPos(float fixX, float fixY)
        {
            foreach (Transform chip in _enemyChipParentGO.transform)
            {
                RectTransform rectTfm = chip as RectTransform;
                rectTfm.anchoredPosition = new Vector2(rectTfm.anchoredPosition.x + fixX, rectTfm.anchoredPosition.y + fixY);
            }
        }

        public void OnClickGainRewardButton()
        {
            // Once the proxy reports the reward as gained, a modal confirm window opens. Its
            // confirm action reloads the list scene.
            App.proxy.enemyCatalogProxy.GainReward(_enemyCatalogVO, (enemyCatalogVO) =>
            {
                var confirmWindow = ConfirmWindow.Build(
                    "確認", "報酬を受け取りました",
                    () =>
                    {
                        SceneLoader.Instance.LoadSceneAsync(
                                "EnemyCatalogListSceneController",
                                controller =>
                                {
                                    EnemyCatalogListSceneController sceneController = (EnemyCatalogListSceneController)controller;
                                    List<EnemyCatalogVO> enemyCatalogVOs = sceneController.enemyCatalogVOs;
                                    // The returned entry is added only if no entry shares its
                                    // small icon path, so the list gets no duplicate before its
                                    // assets are queued. After loading, the list applies the
                                    // returned entry through UpdateEnemyCatalogVO.
                                    if (!enemyCatalogVOs.Exists(vo => vo.monster_small_icon_path == enemyCatalogVO.monster_small_icon_path))
                                    {
                                        enemyCatalogVOs.Add(enemyCatalogVO);
                                    }
                                    sceneController.BuildLoadAsseBundleNameList(enemyCatalogVOs);
                                },
                                controller => ((EnemyCatalogListSceneController)controller).UpdateEnemyCatalogVO(enemyCatalogVO));
                    },
                    "閉じる"
                );

                WindowManager.OpenWithModal(confirmWindow);
            });
        }

        protected override void OnQuitCompleteLocal()
        {
            Dispose();
        }

        public override void Dispose()
        {
            // SetEnemyChip creates new chip images on every enter, so they are destroyed here
            // rather than left to pile up on the next visit.
            foreach (Transform child in _enemyChipParentGO.transform)
            {
                Destroy(child.gameObject);
            }

            //アイコンをDestroy
            if (_equipmentIconTextures != null)
            {
                Destroy(_equipmentIconTextures.gameObject);
                _equipmentIconTextures = null;
            }

            base.Dispose();
        }

        //========================================================================================================================================
        // SceneController
        //========================================================================================================================================
        public void BuildLoadAsseBundleNameList(EnemyCatalogVO enemyCatalogVO)
        {
            // SetEnemyChip makes the same "?" check, so it reads the asset map only for paths
            // queued here.
            if (enemyCatalogVO.require_count != "?")//「???」なら読み込まない
            {
                loadAssetBundleNameList.Add(enemyCatalogVO.monster_chip_path);
            }
        }

    }
}
