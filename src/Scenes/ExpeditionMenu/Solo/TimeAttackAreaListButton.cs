/*
 * One entry in a time-attack area list. It shows an area's name, action-point cost, enemy names,
 * best time, rank and three reward records, and it expands when its icon is tapped to reveal the
 * details. Init wires the buttons and fills every field from the AreaVO and its time_attack data,
 * using SetRecord for each record row. Tapping the entry checks the player's action points: with
 * enough, it opens the next scene for the area; without enough, it leads through two confirmations
 * to buying action points back.
 */
using UnityEngine;
using UnityEngine.UI;
using Jalriren.Core;
using Jalriren.VO;
using System;
using Jalriren.Battle.UI;
using Jalriren.UI;
using Jalriren.Util;
using UniRx;
using UnityEngine.Events;
using Jalriren.SceneController;
using System.Linq;

namespace Scenes.ExpeditionMenu.Solo
{
    public class TimeAttackAreaListButton : MonoBehaviour
    {
        // 背景
        [SerializeField]
        private Texture2D bgCompleted;

        // 背景
        [SerializeField]
        private Texture2D bgNew;

        // エリア
        [SerializeField]
        private Button woodButton;

        // 背景
        [SerializeField]
        private RawImage bg;

        // アイコン
        [SerializeField]
        private GameObject icon;

        // 名前
        [SerializeField]
        private Text fieldName;

        // ポイント
        [SerializeField]
        private Text point;

        // 最速クリア時の評価
        [SerializeField]
        private RankStars rankStars;

        // 詳細欄
        [SerializeField]
        private GameObject detail;

        // 共通
        [SerializeField]
        private GameObject info;

        // 敵
        [SerializeField]
        private Text enemy;

        //パワーカウント
        [SerializeField]
        private Texture2D powerIcon;

        /// <summary>
        /// Whether the detail panel is open; the icon button toggles it together with the row
        /// height.
        /// </summary>
        private bool detailState;
        private AreaVO _areaVO;
        private TimeAttackVO _timeAttackVO;

        public void Init(AreaVO areaVO, Texture2D enemyIconTexture)
        {
            detailState = false;
            _areaVO = areaVO;
            _timeAttackVO = areaVO.time_attack;
            if (woodButton != null)
            {
                // Old listeners are removed so that reusing the row for another area does not also
                // fire the earlier area's click.
                woodButton.onClick.RemoveAllListeners();
                woodButton.onClick.AddListener(() =>
                {
                    OnClickButtonCallback(_areaVO);
                });
            }

            // アイコン
            Button iconButton = icon.GetComponent<Button>();
            if (iconButton != null)
            {
                iconButton.onClick.AddListener(() =>
                {
                    if (detailState)
                    {
                        if (detail != null) detail.SetActive(false);
                        // Row height switches between 104 collapsed and 365 expanded; Init also
                        // starts the row at 104.
                        GetComponent<LayoutElement>().preferredHeight = 104;
                        detailState = false;
                    }
                    else
                    {
                        if (detail != null) detail.SetActive(true);
                        GetComponent<LayoutElement>().preferredHeight = 365;
                        detailState = true;
                    }
                    Debug.Log("area name:" + _areaVO.name);
                });
                iconButton.transform.FindDeep("Icon", true).GetComponent<RawImage>().texture = enemyIconTexture;
            }

            // ポイント
            if (point != null)
            {

                point.text = "消費行動力 " + _areaVO.required_ap + "ポイント";

                // 現在のpointが消費ポイントに満たない場合は赤色で強調
                this.ObserveEveryValueChanged(_ => App.core.playerVO.ap).Subscribe(_ =>
                {
                    if (App.core.playerVO.ap < _areaVO.required_ap)
                    {
                        point.color = Color.red;
                    }
                    else
                    {
                        point.color = Color.white;
                    }
                });
            }

            // 敵名
            if (enemy != null)
            {
                // Aggregate throws on an empty sequence, so a fixed text is used when there are no
                // enemy names. Example: names A, B and C become "A B C".
                if(_areaVO.enemy_names.Count > 0)
                {
                    enemy.text = _areaVO.enemy_names.Aggregate((a, b) => a + " " + b);
                }
                else
                {
                    enemy.text = "敵の名前";
                }
            }

            // 背景
            if (_areaVO.achieved_times == 0)
            {
                bg.texture = bgNew;
            }
            else
            {
                bg.texture = bgCompleted;
            }

            // エリア名
            fieldName.text = _areaVO.name;

            // ランク
            if (rankStars != null)
            {
                rankStars.SetRank(_timeAttackVO.best_rank);
            }


            GetComponent<LayoutElement>().preferredHeight = 104;

            // 共通情報セット
            if (info != null)
            {
                info.FindDeep("BestTime", true).FindDeep("Time", true).GetComponent<Text>().text = BattleTimer.ConvertTime(_timeAttackVO.best_time);
                // Nodes Record1 to Record3 map to records[0] to records[2], so time_attack must
                // hold at least three records.
                for (int i = 1; i <= 3; i++)
                {
                    string nodeName = "Record" + i;
                    GameObject tmp = info.FindDeep(nodeName, true);
                    SetRecord(tmp, i);
                }
            }

            // 詳細欄非表示
            if (detail != null) detail.SetActive(false);
        }

        private void SetRecord(GameObject go, int index)
        {
            // index is 1-based, matching the node names.
            TimeAttackRecordVO vo = _timeAttackVO.records[index - 1];
            Text commonTimeText = go.FindDeep("Time", true).GetComponent<Text>();
            Text recordInfoText = go.FindDeep("Name", true).GetComponent<Text>();

            commonTimeText.text = BattleTimer.ConvertTime(vo.record_time);
            go.FindDeep("Complete", true).SetActive(vo.is_cleared);
            // 報酬が3（神力）の場合アイコンを変更
            if (vo.reward_type != 3)
            {
                // Any reward type other than 3 takes both its icon and its name from reward_item.
                go.FindDeep("ItemIcon", true).GetComponent<ItemIcon>().SetItemIcon(vo.reward_item);
                recordInfoText.text = vo.reward_item.name + "x" + vo.reward_count;
            }
            else
            {
                // Type 3 uses powerIcon at 0.8 scale, hides the rarity icon and shows the count
                // alone.
                GameObject itemIcon = go.FindDeep("ItemIcon", true);
                GameObject icon = itemIcon.FindDeep("Icon", true);
                icon.GetComponent<RawImage>().texture = powerIcon;
                icon.transform.localScale = new Vector3(0.8f, 0.8f, 1);
                itemIcon.FindDeep("RarityIcon", true).SetActive(false);
                recordInfoText.text = "神力x" + vo.reward_count;
            }

            // Cleared records switch both texts to one fixed color; uncleared ones keep the
            // prefab's colors.
            if (vo.is_cleared)
            {
                commonTimeText.color = Utils.ConvertHexToColor(0x8888ffff);
                recordInfoText.color = Utils.ConvertHexToColor(0x8888ffff);
            }
        }

        // アイコン画像を変更
        public void SetIconTexture(Texture2D texture)
        {
            icon.FindDeep("Icon", true).GetComponent<RawImage>().texture = texture;
        }

        private void OnClickButtonCallback(AreaVO vo)
        {
            // With too little ap, a confirmation opens whose yes leads to RecoverAP; with enough
            // ap, the rental list scene opens for this area.
            if (App.core.playerVO.ap < vo.required_ap)
            {
                WindowManager.OpenWithModal(YesNoWindow.Build("確認", "行動力が不足しています。神力を消費して回復しますか？", RecoverAP), true);
            }
            else
            {
                PlayerRentalListSceneController.Load(vo);
            }
        }

        private void RecoverAP()
        {
            // A second confirmation; only its yes reaches BuyRecoverAP.
            WindowManager.OpenWithModal(YesNoWindow.Build("行動力回復", "100神力を消費して現在の最大行動力分\nだけ行動力を回復します。\n\n行動力を回復しますか？", BuyRecoverAP), true);
        }

        private void BuyRecoverAP()
        {
            // BuyAP is issued from Polling's callback, and the result window reads max_ap only
            // after the purchase callback fires.
            App.proxy.playerProxy.Polling(() =>
            {
                App.proxy.paymentShopProxy.BuyAP(() =>
                {
                    WindowManager.OpenWithModal(ConfirmWindow.Build("確認", "神力を消費して、\n行動力を" + App.core.playerVO.max_ap + "回復しました。"), true);
                });
            }, true);
        }
    }
}
