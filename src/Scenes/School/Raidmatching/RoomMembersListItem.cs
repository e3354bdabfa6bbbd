/*
 * Draws one member row of the room list from a RoomMembersListItemVO. RaidPlayerInfo shows the
 * party icons, name and rank, and the row also shows the order number, colors that set the
 * player's own row apart, and a kick button. UpdateContent is the entry point that fills a row.
 * Kick clicks are passed to the handler carried by the item, together with its player and order.
 */
using Jalriren.Core;
using Jalriren.Core.AssetBundle;
using Jalriren.Proxy;
using Jalriren.UI;
using Jalriren.Util;
using Jalriren.VO;
using Jalriren.SceneController;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace Scenes.School.Raidmatching
{
    public class RoomMembersListItem : TableViewCell<RoomMembersListItemVO>
    {
        const uint MY_COLOR    = 0xffa8feff;
        const uint OTHER_COLOR = 0xd5865eff;

        [SerializeField]
        private RaidPlayerInfo _raidPlayerInfo;
        [SerializeField]
        private Text _orderText;
        [SerializeField]
        private Button _kickButton;
        [SerializeField]
        private Text _playerNameText;
        [SerializeField]
        private Image _back;
        private RoomMembersListItemVO _roomMembersListItemVO;

        public RoomMembersListItemVO roomMembersListItemVO
        {
            get
            {
                return _roomMembersListItemVO;
            }
        }

        public RaidPlayerVO raidPlayerVO
        {
            get
            {
                return _roomMembersListItemVO.raidPlayerVO;
            }
        }

        /// <summary>
        /// The item is stored before SetData, which reads it back through the properties. The stamp
        /// component is reset on every update.
        /// </summary>
        override public void UpdateContent(RoomMembersListItemVO roomMembersListItemVO)
        {
            _roomMembersListItemVO = roomMembersListItemVO;
            SetData();
            transform.GetComponent<RoomStamp>().Initialize();
            // isSelf picks both the name color and the background color.
            if (_roomMembersListItemVO.isSelf)
            {
                _playerNameText.color = Utils.ConvertHexToColor(0xffea00ff);
                _back.color             = Utils.ConvertHexToColor(MY_COLOR);
            }
            else
            {
                _playerNameText.color = Color.white;
                _back.color             = Utils.ConvertHexToColor(OTHER_COLOR);
            }
            // The kick button is both disabled and hidden when isJoin is true.
            _kickButton.enabled       = !roomMembersListItemVO.isJoin;
            _kickButton.gameObject.SetActive(!roomMembersListItemVO.isJoin);
        }

        void SetData()
        {
            _raidPlayerInfo.SetData(raidPlayerVO.partyUnitVOs, roomMembersListItemVO.unitIconTextureDic, raidPlayerVO.playerVO.name, raidPlayerVO.playerVO.rank);
            _orderText.text = roomMembersListItemVO.order.ToString();
        }

        public void OnClickKickButton()
        {
            // Rows without a handler ignore the click.
            if (roomMembersListItemVO.onClickKickButton != null)
            {
                roomMembersListItemVO.onClickKickButton(raidPlayerVO, roomMembersListItemVO.order);
            }
        }
    }
}
