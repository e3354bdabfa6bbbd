/*
 * Shows one rental player in the rental list. UpdateContent shows name, last login, rank, comment
 * and support unit, and styles the row for friends or non-friends. A tap loads the player's own
 * party data and the rental unit's full data before opening party selection. A long tap runs the
 * detail loader that PlayerRentalListSceneController attached to the row's data. Listeners are
 * added in Start, which expects a LongTap component beside the Button.
 */
namespace Scenes.ExpeditionMenu.Solo
{
    using Jalriren.Core;
    using Jalriren.SceneController;
    using Jalriren.UI;
    using Jalriren.VO;
    using UnityEngine;
    using UnityEngine.UI;

    [RequireComponent(typeof(Button))]
    public class PlayerRentalListItem : TableViewCell<PlayerRentalVO>
    {
        public Text userName;
        public Text lastLogin;
        public Text rank;
        public Text unitLevel;
        public Text comment;
        public Text friendPoint;
        public GameObject friendMark;

        public UnitInfoGameObject supportUnit = null;

        private PlayerRentalVO _itemData;

        void Start()
        {
            GetComponent<Button>().onClick.AddListener(OnClick);
            // Assigned, not added, so it replaces any earlier long-tap handler.
            GetComponent<LongTap>().onLongTap = OnLongTap;
        }

        public override void UpdateContent(PlayerRentalVO itemData)
        {
            _itemData = itemData;

            userName.text = itemData.player_vo.name;
            lastLogin.text = itemData.player_vo.last_login;
            rank.text = itemData.player_vo.rank.ToString();
            comment.text = itemData.player_vo.emotionVO.emotion_comment;

            supportUnit.SetData(itemData.unit_vo, itemData.unit_face_icon);
            // Friend rows show the friend mark, a 10-point label and their own colour set; other
            // rows hide the mark and show 5 points. Both branches set every colour, so a row that
            // changes status never keeps the other style.
            if (itemData.is_friend)
            {
                friendMark.SetActive(true);
                friendPoint.text = "フレンド召喚P 10";
                friendPoint.color = Jalriren.Util.Utils.ConvertHexToColor((uint)0xFFCAFCFF);
                friendPoint.GetComponent<Outline>().effectColor = Jalriren.Util.Utils.ConvertHexToColor((uint)0xC6068EFF);
                GetComponent<Image>().color = Jalriren.Util.Utils.ConvertHexToColor((uint)0xD5AD25FF);
            }
            else
            {
                friendMark.SetActive(false);
                friendPoint.text = "フレンド召喚P 5";
                friendPoint.color = Jalriren.Util.Utils.ConvertHexToColor((uint)0x00FF78FF);
                friendPoint.GetComponent<Outline>().effectColor = Jalriren.Util.Utils.ConvertHexToColor((uint)0x04622AFF);
                GetComponent<Image>().color = Jalriren.Util.Utils.ConvertHexToColor((uint)0xC4C2B1FF);
            }
        }

        private void OnClick()
        {
            App.proxy.unitProxy.LoadSelfPartyUnitsInfo(partyVOList =>
            {
                //パーティ編成画面を表示
                App.proxy.unitProxy.LoadOthersSelf(_itemData.unit_vo.id, otherUnitVO =>
                {
                    // The row's unit is swapped for the fully loaded one before the scene loads,
                    // so both SelectParty callbacks see it; the change stays in the row's data
                    // object.
                    _itemData.unit_vo = otherUnitVO;
                    SceneLoader.Instance.LoadSceneAsync("SelectParty", c =>
                    {
                        var scene = c as SelectPartySceneController;
                        // The first callback queues the row's assets; the second initialises with
                        // the party list, the row and its area once loading is done.
                        scene.BuildLoadAsseBundleNameList(_itemData);
                    }, c => {
                        var scene = c as SelectPartySceneController;
                        scene.Initialize(partyVOList, _itemData, _itemData.areaVO);
                    }, true);
                });
            }, null);
        }

        private void OnLongTap()
        {
            // Skipped when no detail loader is attached to the row's data.
            if (_itemData.loadRentalUnitDetailScene != null)
            {
                _itemData.loadRentalUnitDetailScene(_itemData.unit_vo);
            }
        }
    }
}
