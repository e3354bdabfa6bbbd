/*
 * Sets up one row of the solo area list. Init makes the row either a story entry, whose button
 * plays the story, or a normal area, whose button checks AP before opening the rental-player list
 * and whose icon toggles a detail panel. Background, new or complete marks and bonus text follow
 * from achieved_times and the three exp rates. Init clears old button listeners and resets the row
 * to collapsed, 104 units high, so it can be called again on the same row. Too little AP leads
 * through two confirmations to a purchase that restores AP.
 */
namespace Scenes.ExpeditionMenu.Solo
{
    using Jalriren.Core;
    using Jalriren.SceneController;
    using Jalriren.VO;
    using UniRx;
    using UnityEngine;
    using UnityEngine.UI;
    using System;
    using System.Collections.Generic;
    using System.Linq;

    public class AreaListButton : MonoBehaviour
    {
        [SerializeField]
        private Texture2D bgCompleted;
        [SerializeField]
        private Texture2D bgNew;
        [SerializeField]
        private Texture2D bgStoryCompleted;
        [SerializeField]
        private Texture2D bgStoryNew;

        [SerializeField]
        private Texture2D normalIcon;
        [SerializeField]
        private Texture2D normalIconDown;
        [SerializeField]
        private Texture2D bossIcon;
        [SerializeField]
        private Texture2D bossIconDown;

        [SerializeField]
        private Button woodButton;

        [SerializeField]
        private RawImage bg;
        [SerializeField]
        private RawImage icon;
        [SerializeField]
        private GameObject underPanel;
        [SerializeField]
        private GameObject storyText;
        [SerializeField]
        private Text fieldName;
        [SerializeField]
        private GameObject newMark;
        [SerializeField]
        private GameObject completeMark;
        [SerializeField]
        private Text point;
        [SerializeField]
        private Text pointValue;
        [SerializeField]
        private GameObject detailGO;
        [SerializeField]
        private Text detailInfo;
        [SerializeField]
        private Text enemy;
        [SerializeField]
        private GameObject detailWithExpGO;
        [SerializeField]
        private Text detailWithExpInfo;
        [SerializeField]
        private Text enemyWithExp;
        [SerializeField]
        private GameObject expUpMarkGO;
        [SerializeField]
        private Text expDatailText;

        /// <summary>
        /// True while a detail panel is open; the icon toggle reads it to choose between collapsing
        /// and expanding.
        /// </summary>
        private bool detailState = false;


        //経験値アップで使用する
        private Boolean _isEvent = false;
        /// <summary>
        /// Copied from the area in Init; any of the three rates above 1 counts as an experience
        /// bonus, which picks the taller detail panel and shows the bonus mark.
        /// </summary>
        private Double _rankExpRate;
        private Double _areaExpRate;
        private Double _enemyExpRate;
        private AreaVO _areaVO;

        /// <summary>
        /// firstStoryEndCallBack may be null; it gets refreshed areas after a story that grants
        /// something or is played for the first time.
        /// </summary>
        public void Init(AreaVO areaVO, Boolean isEvent = false, Action<List<AreaVO>, List<Dictionary<string, string>>, Boolean, int> firstStoryEndCallBack = null)
        {
            detailState = false;

            _isEvent = isEvent;
            _areaVO = areaVO;
            _rankExpRate = areaVO.rank_exp_rate;
            _areaExpRate = areaVO.area_exp_rate;
            _enemyExpRate = areaVO.enemy_exp_rate;

            //ストーリー表示の入口
            if (_areaVO.start_story_code > 0)
            {
                //ストーリー用ボタン
                if (woodButton != null)
                {
                    // Cleared first so calling Init again doesn't stack click handlers.
                    woodButton.onClick.RemoveAllListeners();
                    // The lambda reads _areaVO when clicked, so a later Init points it at the new
                    // area.
                    woodButton.onClick.AddListener(() => { OnClickStoryButtonCallback(_areaVO, firstStoryEndCallBack); });
                }

                //アイコンを隠す
                icon.gameObject.SetActive(false);
                //部分テキストを表す表示を隠す
                underPanel.SetActive(false);

                //ストーリー用テキストを表示する
                if (storyText != null)
                {
                    storyText.SetActive(true);
                }
            }
            else
            {
                //エリア用ボタン
                if (woodButton != null)
                {
                    woodButton.onClick.RemoveAllListeners();
                    // Normal areas go through the AP check in OnClickButtonCallback.
                    woodButton.onClick.AddListener(() => { OnClickButtonCallback(_areaVO); });
                }

                //アイコン設定
                icon.gameObject.SetActive(true);
                // Kind 1 gets the normal icon; every other kind, including 0, gets the boss icon.
                icon.texture = GetIcon(_areaVO);

                //部分テキストを表す表示を再表示
                underPanel.SetActive(true);
                //ストーリー用テキストを隠す
                if (storyText != null)
                {
                    storyText.SetActive(false);
                }

                //ボタン処理
                Button iconButton = icon.GetComponent<Button>();
                // Old listeners on the icon button are removed first, so calling Init again on
                // the same row keeps a single toggle.
                if (iconButton != null)
                {
                    iconButton.onClick.RemoveAllListeners();
                    iconButton.onClick.AddListener(() =>
                    {
                        // Collapsing hides both panels, since either may be the open one, and
                        // restores the 104 height of a closed row.
                        if (detailState)
                        {
                            if (detailGO != null) detailGO.SetActive(false);
                            if (detailWithExpGO != null) detailWithExpGO.SetActive(false);
                            GetComponent<LayoutElement>().preferredHeight = 104;
                            detailState = false;
                        }
                        else
                        {
                            // Example: rates 1.0, 1.0 and 1.5 open the 410-high panel with bonus
                            // details; all three at 1 or lower open the 300-high plain panel.
                            if (_rankExpRate > 1 || _areaExpRate > 1 || _enemyExpRate > 1)
                            {
                                if (detailWithExpGO != null) detailWithExpGO.SetActive(true);
                                GetComponent<LayoutElement>().preferredHeight = 410;
                                detailState = true;
                            }
                            else
                            {
                                if (detailGO != null) detailGO.SetActive(true);
                                GetComponent<LayoutElement>().preferredHeight = 300;
                                detailState = true;
                            }
                        }
                        Debug.Log("area name:" + _areaVO.name);
                    });
                }


                // 必要行動力
                if (pointValue != null)
                {
                    pointValue.text = "消費行動力 " + _areaVO.required_ap + "ポイント";
                    // UniRx checks ap every frame and emits when it changes, starting with its
                    // current value, so the cost turns red while ap is below required_ap, for
                    // example ap 4 against a cost of 5, and white again once ap reaches 5.
                    var obj = this.ObserveEveryValueChanged(_ => App.core.playerVO.ap);
                    obj.Subscribe(_ =>
                    {
                        if (App.core.playerVO.ap < _areaVO.required_ap)
                        {
                            pointValue.color = Color.red;
                        }
                        else
                        {
                            pointValue.color = Color.white;
                        }
                    });

                    // With the coloured value label present, the plain point label is hidden so
                    // the cost isn't shown twice.
                    if (point != null) point.enabled = false;
                }
                else
                {
                    // Used only when there is no value label; this text is never recoloured by AP.
                    point.text = "消費行動力 " + _areaVO.required_ap + "ポイント";
                }

                // 詳細テキストの出力
                detailInfo.text = _areaVO.description;
                if (detailWithExpInfo != null) detailWithExpInfo.text = _areaVO.description;

                // 敵情報
                if (enemy != null && enemyWithExp != null)
                {
                    // 敵情報出力
                    if (_areaVO.enemy_names.Count > 0)
                    {
                        // Aggregate throws on an empty list, hence the Count check; names "A" and
                        // "B" become "A B".
                        enemy.text = _areaVO.enemy_names.Aggregate((a, b) => a + " " + b);
                        enemyWithExp.text = _areaVO.enemy_names.Aggregate((a, b) => a + " " + b);
                    }
                    else
                    {
                        enemy.text = "敵の名前";
                        enemyWithExp.text = "敵の名前";
                    }
                }
            }

            // 背景
            if (_areaVO.start_story_code > 0)
            {
                // Story rows and normal rows each have their own new/completed background pair,
                // chosen by whether achieved_times is 0.
                if (_areaVO.achieved_times == 0)
                {
                    bg.texture = bgStoryNew;
                }
                else
                {
                    bg.texture = bgStoryCompleted;
                }
            }
            else if (_areaVO.achieved_times == 0)
            {
                bg.texture = bgNew;
            }
            else
            {
                bg.texture = bgCompleted;
            }


            //新着
            if (newMark != null)
            {
                // An area never achieved shows the new mark, otherwise the complete mark;
                // completeMark is touched only when newMark is assigned.
                if (_areaVO.achieved_times == 0)
                {
                    newMark.SetActive(true);
                    completeMark.SetActive(false);
                }
                else
                {
                    newMark.SetActive(false);
                    completeMark.SetActive(true);
                }
            }

            //経験値アップ情報
            if (expUpMarkGO != null)
            {
                if (_rankExpRate > 1 || _areaExpRate > 1 || _enemyExpRate > 1)
                {
                    expUpMarkGO.SetActive(true);
                    // Cleared first so entries are only separated, not prefixed: a rank rate of 2
                    // and an enemy rate of 1.5 give two lines with one newline between them.
                    expDatailText.text = string.Empty;
                    if (_rankExpRate > 1)
                    {
                        if (expDatailText.text != string.Empty) expDatailText.text += "\n";
                        expDatailText.text += "獲得ランク経験値：" + _rankExpRate.ToString() + "倍";
                    }
                    if (_areaExpRate > 1)
                    {
                        if (expDatailText.text != string.Empty) expDatailText.text += "\n";
                        expDatailText.text += "獲得ユニット経験値(遠征成功時)：" + _areaExpRate.ToString() + "倍";
                    }
                    if (_enemyExpRate > 1)
                    {
                        if (expDatailText.text != string.Empty) expDatailText.text += "\n";
                        expDatailText.text += "獲得ユニット経験値(戦闘勝利時)：" + _enemyExpRate.ToString() + "倍";
                    }
                }
                else
                {
                    expUpMarkGO.SetActive(false);
                }
            }

            // ステージ名
            fieldName.text = _areaVO.name;


            // Back to the collapsed height with both panels hidden, matching detailState being set
            // to false at the start of Init.
            GetComponent<LayoutElement>().preferredHeight = 104;

            //詳細もきしておく
            if (detailGO != null) detailGO.SetActive(false);
            if (detailWithExpGO != null) detailWithExpGO.SetActive(false);
        }



        private Texture2D GetIcon(AreaVO areaVO)
        {
            if (areaVO.kind == 1)
            {
                return normalIcon;
            }
            else
            {
                return bossIcon;
            }
        }

        /// <summary>
        /// Pressed-state counterpart of GetIcon, with the same kind rule.
        /// </summary>
        private Texture2D GetDownIcon(AreaVO areaVO)
        {
            if (areaVO.kind == 1)
            {
                return normalIconDown;
            }
            else
            {
                return bossIconDown;
            }
        }

        /// <summary>
        /// ボタン押した時の処理
        /// </summary>
        private void OnClickButtonCallback(AreaVO vo)
        {
            // Without enough AP a yes/no prompt opens; yes leads to RecoverAP, no does nothing,
            // and the rental list is not opened in either case.
            if (App.core.playerVO.ap < vo.required_ap)
            {
                WindowManager.OpenWithModal(YesNoWindow.Build(
                    "確認",
                    "行動力が不足しています。神力を消費して回復しますか？",
                    RecoverAP, null, "はい", "いいえ", true), true);
                return;
            }
            // With enough AP the rental list opens; it fetches its data before loading the scene.
            PlayerRentalListSceneController.Load(vo);
        }
        /// <summary>
        /// ストーリー用ボタン押した時の処理
        /// </summary>
        private void OnClickStoryButtonCallback(AreaVO vo, Action<List<AreaVO>, List<Dictionary<string, string>>, Boolean, int> firstStoryEndCallBack)
        {
            // The story is fetched first because the branch below depends on its reward flag and
            // opened areas.
            App.proxy.storyProxy.StoryScenes(vo.start_story_code, storyVO => {
                //処理の終わったかどうか
                if (storyVO.is_achieve_reward || storyVO.open_areas.Count > 0 || vo.achieved_times == 0)
                {
                    // A story that grants a reward, opens areas or is played for the first time is
                    // followed by a fresh fetch of the current region's areas, passed with the
                    // opened areas, reward flag and bonus to firstStoryEndCallBack; if that
                    // callback is null nothing follows.
                    StoryManager.Instance.storyPlay(storyVO, () => {
                        App.proxy.fieldProxy.GetRegions(App.core.currentRegionVO.id, _isEvent, areaVOs =>
                        {
                            Debug.Log(areaVOs.Count);
                            if (firstStoryEndCallBack != null)
                            {
                                firstStoryEndCallBack(areaVOs, storyVO.open_areas, storyVO.is_achieve_reward, storyVO.first_achievement_point_bonus);
                            }
                        });
                    });
                }
                else
                {
                    // Replaying a story that gives nothing new just returns to the area list
                    // afterwards.
                    StoryManager.Instance.storyPlay(storyVO, () =>
                    {
                        SceneLoader.Instance.LoadSceneAsync("SoloBattleAreaList");
                    });
                }
            });
        }

        /// <summary>
        /// A second confirmation, naming the cost, comes before anything is bought.
        /// </summary>
        private void RecoverAP()
        {
            WindowManager.OpenWithModal(YesNoWindow.Build(
                "行動力回復",
                "100神力を消費して現在の最大行動力分\nだけ行動力を回復します。\n\n行動力を回復しますか？",
                BuyRecoverAP, null, "はい", "いいえ", true), true);
        }
        private void BuyRecoverAP()
        {
            // BuyAP is only requested from Polling's completion callback; the success message
            // reads max_ap when the purchase returns.
            App.proxy.playerProxy.Polling(() => {
                App.proxy.paymentShopProxy.BuyAP(() => WindowManager.OpenWithModal(
                    ConfirmWindow.Build("確認", "神力を消費して、\n行動力を" + App.core.playerVO.max_ap.ToString() + "回復しました。", null, "閉じる"), true), null);
            }, true);
        }

        /// <summary>
        /// OnPointerDown shows the pressed icon and OnPointerUp restores the normal one by the same
        /// kind rule; both need Init to have set _areaVO.
        /// </summary>
        public void OnPointerUp()
        {
            icon.texture = GetIcon(_areaVO);
        }

        public void OnPointerDown()
        {
            icon.texture = GetDownIcon(_areaVO);
        }

    }
}
