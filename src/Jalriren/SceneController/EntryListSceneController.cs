/*
 * Shows the waiting room for one raid matching. Initialize binds a MatchingVO's reactive
 * collections to the player list, the battle-start button label and a chat box. The button works
 * differently depending on whether the local player owns the matching. The owner starts the battle
 * by popping the enemy with the current player count. Other members wait for inBattle to turn true
 * and then join. Both paths open the battle channel and load the raid scene only when
 * App.core.currentRaidBattle is set.
 */
using UnityEngine;
using System;
using UnityEngine.UI;
using UniRx;
using Jalriren.VO;
using Jalriren.Core;
using Jalriren.SceneController;
using Jalriren.UI;
using Jalriren.Util;
using System.Linq;

namespace Jalriren.SceneController {
	public class EntryListSceneController : SimpleScrollViewSceneController
	{
		MatchingVO _matchingVO;

		public override string sceneName { get { return "EntryList"; } }
		public override string explainText { get { return string.Empty; } }
		GameObject _supportUnit;
		Text _userNameText;
		Text _lastLoginText;
		Text _jobLevelTotalText;
		Text _unitLevelTotalText;
		Button battleStartButton;
		Text battleStartButtonLabel;
		InputField chatInputField;
		Text chatText;

		protected override void Awake() {
			base.Awake();
			
			// Returning disposes this controller before loading FriendMenu.
			onReturnButtonClickDefault = delegate{
				Dispose();
				SceneLoader.Instance.LoadSceneAsync("FriendMenu", delegate { });
			};

			// Takes the first Button and the first InputField found under this object, so the
			// start button and the chat field must be the first of their kind in the hierarchy.
			battleStartButton = GetComponentInChildren<Button>();
			battleStartButtonLabel = battleStartButton.GetComponentInChildren<Text> ();
			chatInputField = GetComponentInChildren<InputField> ();
			chatText = this.FindDeep ("ChatText").GetComponent<Text> ();
		}

		public void Initialize(MatchingVO vo) {
			_matchingVO = vo;

			// Players added after Initialize become list rows, while players already present are
			// added by scrollView. AddTo ties this subscription to this GameObject's lifetime.
			vo.players.ObserveAdd ().Subscribe (e => {
				addItem (e.Value);
			}).AddTo (this);

			if (vo.owner_id == App.core.playerVO.id) {
				vo.ready.Subscribe (ready => {
					battleStartButton.interactable = ready;
					battleStartButtonLabel.text = "オーナー戦闘開始";
				});
				battleStartButton.OnClickAsObservable ().Subscribe (_ => {
					BattleStart (_matchingVO.enemyPopVO.code);
				});
			} else {
				battleStartButtonLabel.text = "待機中";
				// Only true values pass, so a member joins the battle as soon as inBattle switches
				// on.
				vo.inBattle.Where(x => x)
					.Subscribe(_ => {
						battleStartButtonLabel.text = "参加者戦闘開始";
						MatchBattleJoinStart();
					});
			}
			// StartWith emits the current count at once, so the label is set right away and again
			// on every change. For example, matching_player_max 4 with 1 player gives 残り3人.
			// Because this is subscribed last, its first write replaces the label text set just
			// above.
			vo.players.ObserveCountChanged ().StartWith (vo.players.Count)
				.Select (num => vo.matching_player_max - num)
				.Subscribe (remain_num => {
				battleStartButtonLabel.text = "残り" + remain_num.ToString () + "人";
			}); 

			// A newline in the field triggers sending. "hi\n" is sent as "hi", a bare newline
			// sends nothing, and the field is cleared either way. The clearing edit contains no
			// newline, so it does not pass the filter again.
			chatInputField.OnValueChangeAsObservable()
				.Where(message => message.Contains("\n"))
				.Select(message => message.Replace("\n", string.Empty))
				.Subscribe(message => {
					if (message != string.Empty) {
						App.proxy.fayeProxy.BattleEntryChatCmd(message);
					}
					chatInputField.text = string.Empty;
				});
			vo.chat_messages.ObserveAdd().Subscribe(message => {
				chatText.text += message.Value + "\n";
			});
		}

		public override void scrollView() {
			foreach(PlayerVO playerVO in _matchingVO.players) {
				addItem(playerVO);
			}
		}

		private void BattleStart(int code) {
			// The enemy code is sent together with the player count. The success callback loads
			// the raid scene only if the pop set App.core.currentRaidBattle.
			App.proxy.battleProxy.EnemyPop(code, _matchingVO.players.Count, delegate (int mode_num) {
				if (App.core.currentRaidBattle != null) {
					App.proxy.fayeProxy.OpenBattleCh(App.core.currentBattleVO.id, null);
					App.core.currentRaidBattle.LoadScene();
				}
			}, www => { });
		}

		private void MatchBattleJoinStart() {
			// The menu camera is turned off before the join request. A mode_num of 0 shows a
			// not-ready dialog instead of entering the battle.
			App.Instance.DisableMenuCamera();
			App.proxy.battleProxy.MatchJoin(delegate (int mode_num) {
				if (mode_num == 0) {
					WindowManager.OpenWithModal(ConfirmWindow.Build(
						"エラー",
						"戦闘の準備ができていません。",
						null,
						"閉じる")
					);
				} else {
					App.proxy.fayeProxy.OpenBattleCh(App.core.currentBattleVO.id, null);
					if (App.core.currentRaidBattle != null) {
						App.core.currentRaidBattle.LoadScene();
					}
				}
			});
		}

		/// <summary>
		/// Fills one new scroll row with name, last login and job level total. The cached Text
		/// fields end up pointing at the most recently added row.
		/// </summary>
		private void addItem(PlayerVO playerVO) {
			GameObject scrollItem = addScrollItem();

			// ユーザ名
			_userNameText = scrollItem.FindDeep("UserNameText").GetComponent<Text>();
			_userNameText.text = playerVO.name;

			// 最終ログイン
			_lastLoginText = scrollItem.FindDeep("LastLoginText").GetComponent<Text>();
			_lastLoginText.text = playerVO.last_login;

			// 職業レベル合計
			_jobLevelTotalText = scrollItem.FindDeep("JobLevelTotalText").GetComponent<Text>();
			_jobLevelTotalText.text = playerVO.job_level_total.ToString();
		}

		public void BuildLoadAsseBundleNameList(MatchingVO matchingVO) {
		}

		protected override void OnQuitCompleteLocal()
		{
			Dispose();
		}
		
		private void SetSupportUnit(UnitVO unitVO) {
			_supportUnit.GetComponent<UnitInfoGameObject>().SetData(unitVO, (Texture2D)assetBundleNameToAssetMap[unitVO.face_icon_image_path]);
		}
	}
}
