/*
 * Shows one friend in a list where friends can be picked. UpdateContent fills name, last login,
 * rank, comment and support unit from the row's data, and OnClick toggles the row's selection. The
 * selected flag is kept in the data object, not the cell, so the highlight is redrawn from it on
 * each update and the owner learns of every change through the data's onClick callback.
 */
namespace Scenes.ExpeditionMenu.SelectableFriendsList
{
    using Jalriren.Core;
    using Jalriren.SceneController;
    using Jalriren.UI;
    using Jalriren.VO;
    using UnityEngine;
    using UnityEngine.UI;
    using UnityEngine.SceneManagement;

    [RequireComponent(typeof(Button))]
    public class SelectableFriendsListItem : TableViewCell<SelectableFriendsListItemVO>
    {
        [SerializeField]
        private Text userName;
        [SerializeField]
        private Text lastLogin;
        [SerializeField]
        private Text rank;
        [SerializeField]
        private Text comment;
        [SerializeField]
        private Button button;
        [SerializeField]
        private GameObject _friendSelectGO;
        [SerializeField]
        private UnitInfoGameObject supportUnit = null;

        private SelectableFriendsListItemVO _selectableFriendsListItemVO;
        /// <summary>
        /// Valid only after UpdateContent has stored a data object; before that any read fails.
        /// </summary>
        private FriendVO friendVO { get { return _selectableFriendsListItemVO.friendVO; } }

        public override void UpdateContent(SelectableFriendsListItemVO callFriendsListItemVO)
        {
            _selectableFriendsListItemVO = callFriendsListItemVO;
            userName.text = friendVO.friend_player_vo.name;
            lastLogin.text = friendVO.friend_player_vo.last_login;
            rank.text = friendVO.friend_player_vo.rank.ToString();
            comment.text = friendVO.friend_player_vo.emotionVO.emotion_comment;
            // The highlight follows the stored flag, so the shown state always matches the data
            // given.
            _friendSelectGO.SetActive(_selectableFriendsListItemVO.isSelected);


            supportUnit.SetData(friendVO.friend_unit_vo, friendVO.friend_face_icon);
        }

        public void OnClick()
        {
            _selectableFriendsListItemVO.isSelected = !_selectableFriendsListItemVO.isSelected;
            _friendSelectGO.SetActive(_selectableFriendsListItemVO.isSelected);
            // Called after the flag flips, with the new value: true means the friend was just
            // selected.
            _selectableFriendsListItemVO.onClick(friendVO, _selectableFriendsListItemVO.isSelected);
        }

    }
}
