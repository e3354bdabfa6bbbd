/*
 * Shows one watched raid enemy in the RaidWatch list. Init fills in the name and recruit count,
 * shows the weekday-bonus icon when a drop item has that flag, and starts loading the enemy icon
 * from an asset bundle. A click gathers the current party's units, loads the enemy's pop list from
 * the server and opens a room list scene for it. Dispose clears the icon reference, and a pending
 * icon load then skips setting the texture.
 */
using Jalriren.Core;
using Jalriren.Core.AssetBundle;
using Jalriren.SceneController;
using Jalriren.VO;
using UnityEngine;
using UnityEngine.UI;

namespace Scenes.Shared.RaidWatch
{
    public class RaidWatchListItem : MonoBehaviour
    {
        [SerializeField] private RawImage icon;
        [SerializeField] private Text enemyName;
        [SerializeField] private Text recruitNum;
        [SerializeField] private GameObject weekBonusIconGO;

        public void Init(MatchingVO vo, RaidWatch parent)
        {
            enemyName.text = vo.enemyUnitVO.name;
            recruitNum.text = vo.other_recruit_num.ToString();
            // The listener is added without clearing others; each item is a fresh prefab instance
            // created by RaidWatch.AddListItem.
            var button = GetComponentInChildren<Button>();
            button.onClick.AddListener(() =>
            {
                OnClickListItem(vo, parent);
            });

            StartCoroutine(SetIcon(vo));

            // Find returns null when no drop item has is_wday_bonus, which leaves the bonus icon
            // hidden.
            var hasWeekItem = vo.enemyPopVO.drop_items.Find(itemVO => itemVO.is_wday_bonus) != null;
            weekBonusIconGO.SetActive(hasWeekItem);
        }

        /// <summary>
        /// Builds the party unit list the same way as RaidWatch.GetPartyUnitVOs. From any scene
        /// other than JoinRoomList it opens JoinRoomList, preloading asset bundles for the pop
        /// list, enemy icon and units. From JoinRoomList it opens BlankJoinRoomList with no preload
        /// step and passes the units to Initialize.
        /// </summary>
        private static void OnClickListItem(MatchingVO matchingVO, RaidWatch parent)
        {
            App.proxy.unitProxy.LoadSelfPartyUnitsInfo((partyVOs) =>
            {
                partyVOs.Sort((a, b) => a.index - b.index);

                var unitVOs = new System.Collections.Generic.List<UnitVO>();
                var currentPartyIndex = RaidWatch.GetPartyIndex(partyVOs);
                for (var i = 0; i < 3; i++)
                {
                    UnitVO unitVO = null;
                    var unitInfo = RaidWatch.FindUnitInfo(partyVOs[currentPartyIndex].unit_info, i);
                    if (unitInfo != null && unitInfo.ContainsKey("unit_id"))
                    {
                        var unitId = unitInfo["unit_id"];
                        unitVO = App.core.unitVOs.Find(x => unitId == x.id);
                        unitVOs.Add(unitVO);
                    }
                }

                if (SceneLoader.Instance.currentSceneName != "JoinRoomList")
                {
                    App.proxy.matchingProxy.LoadEnemyPopList(matchingVO.enemyPopVO, (matchingVOs) =>
                    {
                        SceneLoader.Instance.LoadSceneAsync(
                            "JoinRoomList",
                            (SceneControllerBase c) =>
                            {
                                var sceneController = c as JoinRoomListSceneController;
                                sceneController.BuildLoadAsseBundleNameList(matchingVOs, matchingVO.enemyUnitVO.icon_path, unitVOs);
                            },
                            (SceneControllerBase c) =>
                            {
                                var sceneController = c as JoinRoomListSceneController;
                                sceneController.Initialize(
                                    matchingVOs,
                                    matchingVO.enemyPopVO,
                                    matchingVO.enemyUnitVO.name,
                                    matchingVO.have_require_item_num,
                                    matchingVO.have_require_upper_item_num,
                                    matchingVO.enemyUnitVO.icon_path
                                );
                                // In JoinRoomList the units are handed over after Initialize,
                                // through their own setter.
                                sceneController.SetUnitVOs(unitVOs);
                            },
                            true
                        );
                    });
                }
                else
                {
                    App.proxy.matchingProxy.LoadEnemyPopList(matchingVO.enemyPopVO, (matchingVOs) =>
                    {
                        SceneLoader.Instance.LoadSceneAsync(
                            "BlankJoinRoomList",
                            null,
                            (SceneControllerBase c) =>
                            {
                                var sceneController = c as BlankJoinRoomListSceneController;
                                sceneController.Initialize(
                                    matchingVOs,
                                    matchingVO.enemyPopVO,
                                    matchingVO.enemyUnitVO.name,
                                    matchingVO.have_require_item_num,
                                    matchingVO.have_require_upper_item_num,
                                    matchingVO.enemyUnitVO.icon_path,
                                    unitVOs
                                );
                            },
                            true
                        );
                    });
                }
            });
        }

        public void Dispose()
        {
            icon = null;
        }

        /// <summary>
        /// Finds the bundle for the icon path and waits for the asynchronous asset load. The
        /// texture is applied only if the load succeeded, Dispose has not cleared the icon and the
        /// asset is a Texture2D. The bundle is unloaded once the texture has been taken.
        /// </summary>
        private System.Collections.IEnumerator SetIcon(MatchingVO vo)
        {
            var path = vo.enemyUnitVO.icon_path;

            AssetBundleVO assetBundleVO = null;
            if (AssetBundleManager.FindVO(path, out assetBundleVO))
            {
                var op = AssetBundleManager.LoadAssetAsync(assetBundleVO);
                yield return op;

                if (op.IsError())
                {
                    Debug.logger.LogError("Error", "RaidWatchListItem.SetIcon loading icon:" + path);
                    yield break;
                }

                var iconTexture = op.GetAsset() as Texture2D;
                if (icon != null && iconTexture != null)
                {
                    // Switches the tint to white so the loaded texture shows in its own colours.
                    icon.color = Color.white;
                    icon.texture = iconTexture;
                }

                AssetBundleManager.UnloadAssetBundle(assetBundleVO.asset_bundle_name);
            }
            else
            {
                Debug.logger.LogError("RaidWatchListItem.SetIcon", "assetBundleVO == null, path:" + path);
                yield break;
            }
        }
    }
}
