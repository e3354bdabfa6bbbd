/*
 * Surrender button for the battle room owner only: Init hides it for every other player, and
 * OnClick asks for confirmation before sending the surrender request.
 */
using Jalriren.Battle.UI;
using Jalriren.Core;
using Jalriren.SceneController;
using UnityEngine;

namespace Jalriren.Battle.UI
{
    /// <summary>
    /// 撤退ボタン
    /// </summary>
    public class SurrenderButton : MonoBehaviour {
        public void Init()
        {
            // 部屋主以外は表示しない
            var isRoomOwner = Jalriren.Core.App.core.currentBattleVO.owner_id == Jalriren.Core.App.core.playerVO.id;
            this.gameObject.SetActive(isRoomOwner);
        }

        public void OnClick()
        {
            // The request runs only from the yes choice; the no choice has no callback.
            System.Action fleeFromBattle = () => App.proxy.battleProxy.Surrender(null);
            var yesNoWindow = YesNoWindow.Build("撤退",
                "撤退後、報酬は得られません。よろしいですか？",
                fleeFromBattle, null, "はい", "いいえ", true);
            WindowManager.OpenWithModal(yesNoWindow, true);
        }
    }
}
