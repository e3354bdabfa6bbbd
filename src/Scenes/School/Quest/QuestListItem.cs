/*
 * Fills one quest row in a list and wires its buttons. UpdateContent drives each bind: requirement
 * text and icon, reward groups, order or achieved status, and a countdown bound to the item's
 * elapsed-seconds stream. The receive button disables itself and asks the quest proxy to complete
 * the quest. It then shows a confirmation window, after which it plays a story, opens the
 * experience result scene or runs the item's receive callback. Dispose releases the countdown
 * subscription and button listeners.
 */
using System;
using Jalriren.Core;
using Jalriren.UI;
using Jalriren.Util;
using Jalriren.VO;
using UnityEngine;
using UnityEngine.UI;
using UniRx;

namespace Scenes.School.Quest {
	[RequireComponent (typeof (Button))]
	public class QuestListItem : TableViewCell<QuestsListItemVO> {
		[SerializeField] Button _button;
		[SerializeField] ItemIcon _requireItemIcon;
		[SerializeField] Text _requireNum;
		[SerializeField] Text _requireItemUnit;
		[SerializeField] GameObject _requireNumGO;
		[SerializeField] GameObject _spacerGO;
		[SerializeField] Text _questName;
		[SerializeField] GameObject _orderGO;
		[SerializeField] GameObject _orderOnGO;
		[SerializeField] GameObject _exclamationGO;
		[SerializeField] GameObject _conditionGO;
		[SerializeField] GameObject _repeatIconGO;
		[SerializeField] GameObject _dailyIconGO;
		[SerializeField] GameObject _weeklyIconGO;
		[SerializeField] Text _completionCountText;
		[SerializeField] GameObject _rewardPowerGroupGO;
		[SerializeField] Text _rewardPower;
		[SerializeField] GameObject _rewardMoneyGroupGO;
		[SerializeField] Text _rewardMoney;
		[SerializeField] GameObject _rewardExpGroupGO;
		[SerializeField] Text _rewardExp;
		[SerializeField] GameObject _rewardSoulGroupGO;
		[SerializeField] RawImage _rewardSoulIcon;
		[SerializeField] Text _rewardSoul;
		[SerializeField] ItemIcon _rewardItemIcon;
		[SerializeField] Text _rewardItemName;
		[SerializeField] Text _rewardItemNum;
		[SerializeField] Button _receiveButton;
		[SerializeField] Image _clearBackGround;
		[SerializeField] Image _defaultBackGround;
		[SerializeField] GameObject _nextAcceptTime;
		[SerializeField] Text _nextAcceptTimeText;

		/// <summary>
		/// Live countdown binding to the next-accept text, kept so it can be released before a new
		/// binding or on Dispose.
		/// </summary>
		IDisposable _returnableTimerSubscription;

		public override void Dispose () {
			DisposeTimerSubscription ();

			if (_button != null) {
				_button.onClick.RemoveAllListeners ();
			}

			if (_receiveButton != null) {
				_receiveButton.onClick.RemoveAllListeners ();
			}
		}

		public override void UpdateContent (QuestsListItemVO itemData)
		{
			var questVO = itemData.questVO;
			UpdateRequirement (itemData);
			UpdateReward (itemData);
			UpdateStatus (questVO);
			SubscribeReturnableTimer (itemData);

			_dailyIconGO.SetActive (questVO.daily_flg);
			_weeklyIconGO.SetActive (0 <= questVO.wday_type);
			_repeatIconGO.SetActive (questVO.consecutive_flg);
	
			// Listeners are cleared before adding so rebinding the same cell to new data leaves
			// one handler per click.
			_button.onClick.RemoveAllListeners ();
			_button.onClick.AddListener (() => {
				if (itemData.callback != null)
					itemData.callback (questVO);
			});

			_receiveButton.interactable = true;
			_receiveButton.onClick.RemoveAllListeners ();
			// The button stays disabled while the request runs. The handler appended to
			// callbackReceive turns it back on when the completion flow invokes that callback, and
			// the failure callback in OnClickReceiveButton re-enables it directly.
			_receiveButton.onClick.AddListener (() => {
				_receiveButton.interactable = false;
				itemData.callbackReceive += () => {
					_receiveButton.interactable = true;
				};
				OnClickReceiveButton (questVO, itemData.callbackReceive);
			});
		}
		
		void UpdateStatus (QuestVO questVO) {
			Debug.logger.LogWarning ("Warning", "QuestListItem.UpdateState: "
				+ questVO.title + " quest_type:" + questVO.quest_type + " status:" + questVO.status
				+ " complete_count:" + questVO.completion_count + " progress_count:" + questVO.progress_count);

			// Status -1 and 1 show the order marker or the order-on marker, but only for quests
			// that are not auto-accepted. Status 2 shows the receive button, clear background and
			// exclamation with no remaining count. Any other value hides all markers but keeps the
			// condition area visible.
			switch (questVO.status)
			{
				case -1:
					SetOrderStatus(!questVO.is_auto_accept, false, false);

					UpdateRequirement (questVO);
					UpdateNextAcceptTime (questVO);
					break;

				case 1:
					SetOrderStatus(false, !questVO.is_auto_accept, false);

					UpdateRequirement (questVO);
					UpdateNextAcceptTime (questVO);
					break;

				case 2:
					SetOrderStatus(false, false, true);

					_requireNumGO.SetActive (false);
					_conditionGO.SetActive (false);
					UpdateNextAcceptTime (questVO);
					break;

				default:
					SetOrderStatus(false, false, false);

					_requireNumGO.SetActive (false);
					_conditionGO.SetActive (true);
					UpdateNextAcceptTime (questVO);
					break;
			}
		}

		/// <summary>
		/// A positive wait until the next accept shows the waiting panel and blocks the row's main
		/// button; zero or less unblocks it.
		/// </summary>
		void UpdateNextAcceptTime (QuestVO questVO) {
			if (0 < questVO.until_next_accept_sec) {
				_nextAcceptTime.SetActive (true);
				_button.interactable = false;
			} else {
				_nextAcceptTime.SetActive (false);
				_button.interactable = true;
			}

		}

		void SubscribeReturnableTimer (QuestsListItemVO questsListItemVO) {
			if (questsListItemVO.leftSecFromAPICalled == null)
				return;

			// The earlier binding is released first so the text doesn't keep receiving the
			// previous item's countdown.
			DisposeTimerSubscription ();
			_returnableTimerSubscription = questsListItemVO
				.leftSecFromAPICalled
				.Select (a => 
					Utils.ConvertSecToTimeString (
						0 < questsListItemVO.questVO.until_next_accept_sec - a ? questsListItemVO.questVO.until_next_accept_sec - a : 0f,
						false, false
					)
				)
				.SubscribeToText (_nextAcceptTimeText);
		}

		void DisposeTimerSubscription () {
			if (_returnableTimerSubscription != null) {
				_returnableTimerSubscription.Dispose ();
				_returnableTimerSubscription = null;
			}
		}

		void UpdateRequirement(QuestVO questVO) {
			var num_pos = _requireNumGO.GetComponent<RectTransform>();
			// Auto-accepted quests get no order marker from UpdateStatus, so the remaining count
			// sits at x -20 instead of -100.
			var x = questVO.is_auto_accept ? -20 : -100;

			// Remaining count is completion_count minus progress_count, so 10 required with 4 done
			// shows 6. quest_type picks the counter suffix shown after the number, and unlisted
			// types hide the count.
			switch (questVO.quest_type) {
			case 1:
				_requireNumGO.SetActive (true);
				_requireItemUnit.text = "個";
				_requireNum.text = (questVO.completion_count - questVO.progress_count).ToString();
				num_pos.anchoredPosition = new Vector2(x, num_pos.anchoredPosition.y);
				break;

			case 2:
			case 3:
				_requireNumGO.SetActive (true);
				_requireItemUnit.text = "体";
				_requireNum.text = (questVO.completion_count - questVO.progress_count).ToString();
				num_pos.anchoredPosition = new Vector2(x, num_pos.anchoredPosition.y);
				break;

			case 6:
			case 7:
			case 9:
			case 10:
			case 11:
			case 12:
			case 13:
				_requireNumGO.SetActive (true);
				_requireItemUnit.text = "回";
				_requireNum.text = (questVO.completion_count - questVO.progress_count).ToString();
				num_pos.anchoredPosition = new Vector2(x, num_pos.anchoredPosition.y);
				break;

			default:
				_requireNumGO.SetActive (false);
				break;
			}

			// The condition area is turned on for every type, including types whose count is
			// hidden.
			_conditionGO.SetActive (true);
		}

		/// <summary>
		/// One achieved flag drives the receive button, clear background and exclamation mark, so
		/// the three always switch together.
		/// </summary>
		void SetOrderStatus(bool order, bool orderOn, bool achieved) {
			_orderGO.SetActive (order);
			_orderOnGO.SetActive (orderOn);
			_receiveButton.gameObject.SetActive (achieved);
			_clearBackGround.gameObject.SetActive (achieved);
			_exclamationGO.SetActive (achieved);
		}

		void UpdateRequirement (QuestsListItemVO itemData) {
			var questVO = itemData.questVO;
			// Only quest_type 1 shows the required item's icon; other types show the spacer in its
			// place.
			if (questVO.quest_type == 1) {
				_requireItemIcon.gameObject.SetActive (true);
				_requireItemIcon.SetItemIcon (questVO.require_item_icon_path, questVO.require_item_rarity);
				_spacerGO.SetActive(false);
			} else {
				_requireItemIcon.gameObject.SetActive (false);
				_spacerGO.SetActive(true);
			}
			_questName.text = questVO.title;
			// The completion count text may be unassigned, so it is set only when present. It is
			// white once the quest reaches status 2 and another color otherwise.
			if (_completionCountText != null) {
				_completionCountText.text = "x" + questVO.completion_count;

				if (questVO.status == 2) {
					_completionCountText.color = Utils.ConvertHexToColor (0xffffffff);
				} else {
					_completionCountText.color = Utils.ConvertHexToColor (0xff4e4eff);
				}
			}
		}

		void UpdateReward (QuestsListItemVO itemData) {
			var questVO = itemData.questVO;

			// Each reward group is shown only for a positive amount, so zero or less hides it
			// entirely.
			if (0 < questVO.reward_power) {
				_rewardPowerGroupGO.SetActive (true);
				_rewardPower.text = questVO.reward_power.ToString ();
			} else {
				_rewardPowerGroupGO.SetActive (false);
			}

			if (0 < questVO.reward_money) {
				_rewardMoneyGroupGO.SetActive (true);
				_rewardMoney.text = questVO.reward_money.ToString ();
			} else {
				_rewardMoneyGroupGO.SetActive (false);
			}

			if (0 < questVO.reward_exp) {
				_rewardExpGroupGO.SetActive (true);
				_rewardExp.text = questVO.reward_exp.ToString ();
			} else {
				_rewardExpGroupGO.SetActive (false);
			}

			if (0 < questVO.reward_soul_num) {
				_rewardSoulGroupGO.SetActive (true);
				_rewardSoul.gameObject.SetActive (true);
				// When an item reward is also shown, the soul label keeps to the bare number;
				// otherwise it reads the soul name, x and the count.
				if (0 < questVO.reward_item_count) {
					_rewardSoul.text = questVO.reward_soul_num.ToString ();
				} else {
					_rewardSoul.text = App.proxy.inventoryProxy.GetSoulName (questVO.reward_soul_code) + "x" + questVO.reward_soul_num;
				}
				_rewardSoulIcon.gameObject.SetActive (true);
				_rewardSoulIcon.texture = App.Instance.itemIconManager.GetSoulIconTextureFromCode (questVO.reward_soul_code);
			} else {
				_rewardSoulGroupGO.SetActive (false);
				_rewardSoul.gameObject.SetActive (false);
				_rewardSoulIcon.gameObject.SetActive (false);
			}

			if (0 < questVO.reward_item_count) {
				_rewardItemName.gameObject.SetActive (true);
				_rewardItemName.text = questVO.reward_item_name + " x";
				_rewardItemNum.gameObject.SetActive (true);
				_rewardItemNum.text = questVO.reward_item_count.ToString ();
				_rewardItemIcon.gameObject.SetActive (true);
				// Equipment rewards use the equipment icon style and anything else uses the plain
				// item icon, both with the reward rarity.
				if (questVO.is_reward_equipment) {
					_rewardItemIcon.SetEquipmentIcon (questVO.reward_item_icon_path, questVO.reward_item_rarity);
				} else {
					_rewardItemIcon.SetItemIcon (questVO.reward_item_icon_path, questVO.reward_item_rarity);
				}
			} else {
				_rewardItemName.gameObject.SetActive (false);
				_rewardItemNum.gameObject.SetActive (false);
				_rewardItemIcon.gameObject.SetActive (false);
			}
		}

		void OnClickReceiveButton (QuestVO questVO, Action callBack) {
			if (questVO == null) return;

			// The first callback gets the story to play and the result; the second only re-enables
			// the receive button.
			App.proxy.questProxy.CompleteWithCheckItemLimitOver (questVO,
				(storyVO, resultVO) => {
					Jalriren.SceneController.ConfirmWindow window = Jalriren.SceneController.ConfirmWindow.Build("確認", "報酬を受け取りました", () => {
						// After the window's action, a story with scenes plays and then runs
						// callBack, while a story with no scenes logs an error and runs callBack.
						// With no story, a quest that gives experience opens the experience result
						// scene without running callBack, and any other quest runs callBack.
						if(storyVO != null) {
							if(0 < storyVO.sceneVOs.Count) {
								StoryManager.Instance.storyPlay(storyVO, () => {
									if(callBack != null) {
										callBack();
									}
								});
							}else {
								Debug.logger.LogError("Error", "マスタにシーンが存在しません。\nstory_code:" + storyVO.code);
								if(callBack != null) {
									callBack();
								}
							}
						} else {
							if(0 < questVO.reward_exp) {
								Jalriren.SceneController.QuestResultExpSceneController.LoadScene(questVO, resultVO, false);
							} else if(callBack != null) {
								callBack();
							}
						}
					}, "閉じる");

					Jalriren.SceneController.WindowManager.OpenWithModal(window, true);
				},
				() => {
					_receiveButton.interactable = true;
				});
		}
	}
}
