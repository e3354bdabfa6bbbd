/*
 * Keeps App.core.challengeVOs in step with the server. Loading and resetting replace the whole
 * list from the reply, while completing updates one challenge in place together with the player.
 * Every request passes the caller's error callback through to the loader.
 */
using System;
using LitJson;
using Jalriren.Core;
using Jalriren.VO;


namespace Jalriren.Proxy
{
	public class ChallengeProxy : BaseProxy
	{
		public ChallengeProxy ()
		{
		}
		
		public void Load(Action callback, AppLoader.ErrorCallback error_callback)
		{
            loader.GetJSON("/api/challenges.json", null,
                delegate(JsonData json) {
					
				UpdateChallengeVOs(json);								
				
				callback();
			}, error_callback);
		}
		
		public void Complete(ChallengeVO challenge, Action callback, AppLoader.ErrorCallback error_callback)
		{			
            loader.PostJSON("/api/challenges/" + challenge.id + "/complete.json",
                null,
                delegate(JsonData json) {

				json2vo(challenge, json["challenge"]);
				App.proxy.playerProxy.UpdateSelfPlayerVO(json["player"]);
				
				// The party unit reload is started but not awaited, so callback may run before the
				// units are refreshed.
				App.proxy.unitProxy.LoadSelfPartyUnits(delegate(){});
				
				callback();
			}, error_callback);
		}

		public void Reset(ChallengeVO challenge, Action callback, AppLoader.ErrorCallback error_callback)
		{
			loader.GetJSON("/api/challenges/" + challenge.id + "/reset.json", null,
				delegate(JsonData json) {

					UpdateChallengeVOs(json);	

					callback();
				}, error_callback);
		}

		private void UpdateChallengeVOs(JsonData json)
		{
			// Clearing first makes the list match the reply exactly, so an empty array leaves it
			// empty.
			App.core.challengeVOs.Clear();

			for (var i = 0 ; i < json.Count ; i++) {
				var vo = new ChallengeVO();
				json2vo(vo, json[i]);
				// reward_currency is only built when the entry exists and is non-empty; otherwise
				// it keeps its default.
				if(json[i].Keys.Contains("reward_currency_info") && json[i]["reward_currency_info"].Count!=0)
					vo.reward_currency=BuildCurrencyVO(json[i]["reward_currency_info"]);
				App.core.challengeVOs.Add(vo);
			}
		}

	}
}
