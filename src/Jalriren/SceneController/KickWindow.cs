/*
 * Asks to confirm removing one player from a recruitment. Initialize fills that player's party
 * panel and order number. The yes button closes the window and asks the matching proxy to kick the
 * player, opening a notice when the proxy's callback runs.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Jalriren.VO;
using Jalriren.Core;

namespace Jalriren.SceneController
{
	public class KickWindow : WindowBase
	{
		[SerializeField]
		Scenes.School.Raidmatching.RaidPlayerInfo _raidPlayerInfo;

		[SerializeField]
		Text _orderText;

		RaidPlayerVO _raidPlayerVO;
		
		public void Initialize(RaidPlayerVO raidPlayerVO, Dictionary<string,Texture2D> texDic, int order)
		{
			_raidPlayerVO = raidPlayerVO;
			_raidPlayerInfo.SetData(raidPlayerVO.partyUnitVOs, texDic, raidPlayerVO.playerVO.name, raidPlayerVO.playerVO.rank);
			_orderText.text = order.ToString();
		}
		
		public void OnClickYesButton()
		{
			AnimationClose();
			
			// The window is closed before this check, so a missing player just dismisses it
			// without sending a request.
			if(_raidPlayerVO == null || _raidPlayerVO.playerVO == null)
				return;
			
			App.proxy.matchingProxy.kick(_raidPlayerVO.playerVO.id,
			        ()=>
					{
						WindowManager.OpenWithModal(
							ConfirmWindow.Build(
								"確認",
								"指定ユーザーを募集から外しました",
								null,
								"閉じる"
							),true);
					}
				);
			
			
		}

		public void OnClickNoButton()
		{
			AnimationClose();
		}
        protected override void Dispose()
        {
            base.Dispose();
            Destroy(this.gameObject);
        }
	}
}
