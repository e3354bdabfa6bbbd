/*
 * Lists the players a friend request went to, adding one bulleted name line per candidate and
 * growing the window height by 24 for each name past the first, so three names add 48.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Jalriren.VO;

namespace Scenes.ExpeditionMenu.Result
{
    public class FriendsApplyWindow : Jalriren.SceneController.WindowBase
    {
        [SerializeField] Text _applyedNames;

        public void Initialize(List<FriendCandidateVO> selectedFriendCandidateVOs)
        {
            // ウィンドウサイズをユーザ数に応じて変化させる
            var currentSize = (transform as RectTransform).sizeDelta;
            (transform as RectTransform).sizeDelta = new Vector2(currentSize.x, currentSize.y + ((selectedFriendCandidateVOs.Count - 1) * 24f));
            // 申請したフレンド名一覧
            foreach (var candidateVO in selectedFriendCandidateVOs)
            {
                // Appends to the text already present, so each extra call to Initialize adds the
                // names again.
                _applyedNames.text += "・" + candidateVO.player_vo.name + "\n";
            }

        }

        public void OnClickCloseButton()
        {
            this.AnimationClose();
        }

        protected override void Dispose()
        {
            base.Dispose();
            Destroy(gameObject);
        }
    }
}
