/*
 * Drives a sliding panel that lists watched raid enemies. Opening the panel fetches the open enemy
 * list, keeps only entries whose enemy code is in the saved RaidWatchCodes list, adds a list item
 * for each and saves the filtered codes back. With no saved codes it shows a recommendation
 * instead: raid registration if raids are enabled for the player, otherwise solo battles. The
 * random-join flow loads the enemy list if none is cached, asks the server for a random room,
 * gathers the current party's units and loads the JoinRoom scene; RaidWatchListItem reuses the
 * static party helpers.
 */
using System.Collections.Generic;
using System.Linq;
using Jalriren.Core;
using Jalriren.SceneController;
using Jalriren.UI;
using Jalriren.VO;
using UnityEngine;
using UnityEngine.UI;

namespace Scenes.Shared.RaidWatch
{
    public class RaidWatch : MonoBehaviour
    {
        [SerializeField] private GameObject _listContentGO;
        [SerializeField] private RaidWatchButton raidWatchButton;
        [SerializeField] private Text resistNum;
        [SerializeField] private Button updateButton;
        [SerializeField] private GameObject recommendation;
        [SerializeField] private GameObject listItemPrefab;
        [SerializeField] private GameObject randomJoinButtonGO;

        /// <summary>
        /// Anchored y positions of the open and closed panel; the toggle switches between them and
        /// keeps the current x.
        /// </summary>
        private const float OPEN_POS_Y = 105;
        private const float CLOSE_POS_Y = -450;
        /// <summary>
        /// Used only as the denominator of the count text, e.g. "3/5"; nothing here caps how many
        /// codes are kept.
        /// </summary>
        private const int MAX_RESIST_NUM = 5;
        /// <summary>
        /// Last loaded enemy list. It is null before the first load and after closing, which makes
        /// OnClickRandomMatchButton fetch the list before joining.
        /// </summary>
        private List<MatchingVO> _matchingVOs;
        private bool _openState;

        /// <summary>
        /// With no saved codes it shows a recommendation and makes no request. Otherwise the panel
        /// button stays non-interactable until OnLoad or the error callback re-enables it, so it
        /// cannot be toggled while the request is pending.
        /// </summary>
        public void Load()
        {
            if (!RaidWatchCodes.Instance.codes.Any())
            {
                StartRecomend();
                return;
            }

            raidWatchButton.Disable();
            App.proxy.matchingProxy.LoadOpenPossibleEnemyList(1, OnLoad, _ => raidWatchButton.Enable());
        }

        /// <summary>
        /// Caches the list for RandomJoin before rebuilding the items.
        /// </summary>
        private void OnLoad(List<MatchingVO> vo)
        {
            _matchingVOs = vo;
            UpdateList(vo);
            raidWatchButton.Enable();
        }

        private void StartRecomend()
        {
            if (App.core.playerVO.IsEnableRaid())
            {
                RecommendResistRaidCodes();
                randomJoinButtonGO.SetActive(true);
                return;
            }

            RecommendSoloBattle();
        }

        /// <summary>
        /// The update button calls Load directly, refreshing the list without moving the panel.
        /// </summary>
        private void Start()
        {
            raidWatchButton.Init(OnClickRaidWatchButton);
            updateButton.onClick.AddListener(Load);
        }

        /// <summary>
        /// When assigned, this action replaces the default open/close toggle for clicks on the
        /// panel button and for Close.
        /// </summary>
        public System.Action onClickRaidWathcButtonAction;
        public void OnClickRaidWatchButton()
        {
            if(onClickRaidWathcButtonAction != null)
            {
                onClickRaidWathcButtonAction();
                return;
            }

            OnClickRaidWatchButtonDefault();
        }

        /// <summary>
        /// Opening loads the list; closing drops the cached list and clears all items. The arrow
        /// image is turned 180 degrees on every toggle so it points the other way.
        /// </summary>
        public void OnClickRaidWatchButtonDefault()
        {
            var rectTransform = GetComponent<RectTransform>();
            var anchoredPosition = rectTransform.anchoredPosition;

            rectTransform.anchoredPosition = !_openState
                ? new Vector2(anchoredPosition.x, OPEN_POS_Y)
                : new Vector2(anchoredPosition.x, CLOSE_POS_Y);
            _openState = !_openState;

            var buttonImage = raidWatchButton.gameObject.FindDeep<Image>("Image");
            buttonImage.GetRectTransform().Rotate(0, 0, 180);

            if (_openState)
            {
                Load();
            }
            else
            {
                _matchingVOs = null;
                CleanList();
            }
        }

        /// <summary>
        /// Goes through OnClickRaidWatchButton, so an assigned override action runs instead of the
        /// default close.
        /// </summary>
        public void Close()
        {
            if (_openState)
            {
                OnClickRaidWatchButton();
            }
        }

        /// <summary>
        /// Removes the value 0 from the saved codes (List.Remove drops only its first occurrence),
        /// disposes and destroys every item, then hides the recommendation and the random-join
        /// button.
        /// </summary>
        private void CleanList()
        {
            RaidWatchCodes.Instance.codes.Remove(0);

            // Destroy takes effect at the end of the frame, so the children stay in place while
            // this loop walks over them.
            foreach (RectTransform child in _listContentGO.GetRectTransform())
            {
                child.GetComponent<RaidWatchListItem>().Dispose();
                Destroy(child.gameObject);
            }

            CloseRecommendation();
            randomJoinButtonGO.SetActive(false);
        }

        /// <summary>
        /// The empty branch is reached when the codes emptied after Load checked them, e.g. when
        /// the only saved code was 0 and CleanList removed it.
        /// </summary>
        private void UpdateList(List<MatchingVO> vos)
        {
            CleanList();

            var targetCodes = RaidWatchCodes.Instance.codes;
            if (targetCodes.Count == 0)
            {
                Debug.logger.LogWarning("Warning", "[RaidWatch.UpdateList] RaidWatchCodes.Instance.codes.Count == 0");
                resistNum.text = "0" + "/" + MAX_RESIST_NUM;

                StartRecomend();
                return;
            }

            randomJoinButtonGO.SetActive(true);
            // The saved list is rebuilt from the server list: codes with no open enemy are dropped
            // and the server's order is kept. Example: saved [12, 7, 30] and server entries with
            // codes 7 and 12 give [7, 12] and two list items. AddListItem runs inside Select, so
            // the items are created only when ToList enumerates.
            RaidWatchCodes.Instance.codes = vos
                .Where(vo => targetCodes.Contains(vo.enemyPopVO.code))
                .Select(
                    vo =>
                    {
                        AddListItem(vo);
                        return vo.enemyPopVO.code;
                    }
                )
                .ToList();

            RaidWatchCodes.Instance.Save();
            resistNum.text = RaidWatchCodes.Instance.codes.Count + "/" + MAX_RESIST_NUM;
        }

        private void AddListItem(MatchingVO vo)
        {
            // SetParent with worldPositionStays false keeps the prefab's local layout inside the
            // content object.
            var itemGO = Instantiate(listItemPrefab);
            var listItem = itemGO.GetComponent<RaidWatchListItem>();
            listItem.Init(vo, this);

            itemGO.transform.SetParent(_listContentGO.transform, false);
        }

        /// <summary>
        /// RemoveAllListeners first, so the shared recommendation button keeps a single handler
        /// after repeated calls. The handler toggles the panel before loading the registration
        /// scene.
        /// </summary>
        private void RecommendResistRaidCodes()
        {
            recommendation.SetActive(true);
            recommendation.GetComponentInChildren<Text>().text = "協力戦がまだ登録されていません。\n協力戦の参加募集画面で登録をしましょう。";
            var button = recommendation.GetComponentInChildren<ColorOutlinedTextButton>();
            button.GetComponentInChildren<Text>().text = "登録しに行く";
            button.onClick.RemoveAllListeners();
            button.onClick.AddListener(() =>
            {
                OnClickRaidWatchButton();
                JoinBossListSceneController.Load();
            });
        }

        /// <summary>
        /// Reuses the same recommendation button as RecommendResistRaidCodes, here leading to the
        /// solo region list.
        /// </summary>
        private void RecommendSoloBattle()
        {
            recommendation.SetActive(true);
            recommendation.GetComponentInChildren<Text>().text = "協力戦がまだ解放されていません。\n物語を進めて協力戦を開放しましょう。";
            var button = recommendation.GetComponentInChildren<ColorOutlinedTextButton>();
            button.GetComponentInChildren<Text>().text = "遠征に行く";
            button.onClick.RemoveAllListeners();
            button.onClick.AddListener(() =>
            {
                OnClickRaidWatchButton();
                SoloBattleRegionListScene.Load(false);
            });
        }

        /// <summary>
        /// RandomJoin reads _matchingVOs, so the list is loaded first when it is not cached.
        /// </summary>
        public void OnClickRandomMatchButton()
        {
            if(_matchingVOs == null)
            {
                App.proxy.matchingProxy.LoadOpenPossibleEnemyList(1, (matchingVOs) =>
                {
                    _matchingVOs = matchingVOs;
                    RandomJoin();
                });
            }
            else
            {
                RandomJoin();
            }
        }

        /// <summary>
        /// On success it loads the party, merges data from the cached entry with the same enemy
        /// code and opens the JoinRoom scene. On failure a Yes/No window offers a retry, which
        /// calls OnClickRandomMatchButton again.
        /// </summary>
        private void RandomJoin()
        {
            App.proxy.matchingProxy.join_random(
                (MatchingVO newMatchingVO) =>
                {
                    App.proxy.unitProxy.LoadSelfPartyUnitsInfo((partyVOs) =>
                    {
                        var unitVOs = GetPartyUnitVOs(partyVOs);

                        // 何故かUIに表示する処理を JoinRoom.cs のコードから移した際にドロップアイテムの情報が正しくない事があったので、
                        // joinable でその情報を取りに行くようにした。
                        var oldMatchingVO = _matchingVOs.FirstOrDefault(vo => vo.enemyPopVO.code == newMatchingVO.enemyPopVO.code);
                        // With no cached entry for that code, the server's data is used as
                        // received.
                        if(oldMatchingVO != null)
                        {
                            newMatchingVO.enemyPopVO.drop_items = oldMatchingVO.enemyPopVO.drop_items;
                            newMatchingVO.enemyPopVO = oldMatchingVO.enemyPopVO;

                            newMatchingVO.have_require_item_num = oldMatchingVO.have_require_item_num;
                            newMatchingVO.have_require_upper_item_num = oldMatchingVO.have_require_upper_item_num;
                        }

                        // The first callback registers the asset bundles to load before the scene
                        // opens and the second initializes it with the room and party units. Both
                        // cast the loaded controller to JoinRoomSceneController.
                        SceneLoader.Instance.LoadSceneAsync(
                            "JoinRoom",
                            (SceneControllerBase c) =>
                            {
                                var sceneController = c as JoinRoomSceneController;
                                sceneController.BuildLoadAsseBundleNameList(newMatchingVO);
                            },
                            (SceneControllerBase c) =>
                            {
                                var sceneController = c as JoinRoomSceneController;
                                sceneController.Initialize(newMatchingVO, unitVOs);
                            },
                            true
                            );
                    });
                },
                () =>
                {
                    WindowManager.OpenWithModal(
                        YesNoWindow.Build(
                            "確認",
                            "参加可能な部屋がありません。",
                            OnClickRandomMatchButton,
                            null,
                            "もう一度",
                            "やめる"
                            )
                        );
                });
        }

        /// <summary>
        /// Sorts the list in place by index, then reads slots 0 to 2 of the current party, whose
        /// index is used as a position in the sorted list. Empty slots are skipped, not kept as
        /// null: units in slots 0 and 2 give a two-element list. A unit id that App.core.unitVOs
        /// does not contain adds null.
        /// </summary>
        public static List<UnitVO> GetPartyUnitVOs(List<PartyVO> partyVOs)
        {
            // indexのソート
            partyVOs.Sort((a, b) => a.index - b.index);

            List<UnitVO> unitVOs = new List<UnitVO>();
            int currentPartyIndex = GetPartyIndex(partyVOs);
            for (int i = 0; i < 3; i++)
            {
                UnitVO unitVO = null;
                var unitInfo = FindUnitInfo(partyVOs[currentPartyIndex].unit_info, i);
                if (unitInfo != null && unitInfo.ContainsKey("unit_id"))
                {
                    var unitId = unitInfo["unit_id"];
                    unitVO = App.core.unitVOs.Find(x => unitId == x.id);
                    unitVOs.Add(unitVO);
                }
            }

            return unitVOs;
        }

        /// <summary>
        /// ユニットインデックスから、パーティに含まれているユニットの情報を検索する。
        /// </summary>
        /// <param name="unitInfoList">探索対象のユニット情報リスト。</param>
        /// <param name="unitIndex">ユニットのインデックス</param>
        /// <returns>インデックスから検索したユニット情報。見つからなかったらnullを返す。</returns>
        public static Dictionary<string, int> FindUnitInfo(List<Dictionary<string, int>> unitInfoList, int unitIndex)
        {
            // Returns the first entry whose unit_index matches. Every entry needs a unit_index
            // key, or the Dictionary indexer throws KeyNotFoundException.
            foreach (var unitInfo in unitInfoList)
            {
                if (unitInfo["unit_index"] == unitIndex)
                {
                    return unitInfo;
                }
            }

            return null;
        }

        /// <summary>
        /// The first party flagged current wins; with none flagged the result is 0.
        /// </summary>
        public static int GetPartyIndex(List<PartyVO> partyVOs)
        {
            var partyIndex = 0;
            foreach (var partyVO in partyVOs)
            {
                if (partyVO.current)
                {
                    partyIndex = partyVO.index;
                    break;
                }
            }

            return partyIndex;
        }

        private void CloseRecommendation()
        {
            recommendation.SetActive(false);
        }
    }
}
