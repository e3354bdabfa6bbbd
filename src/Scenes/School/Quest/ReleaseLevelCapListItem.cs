/*
 * A table view cell for one level cap quest. It shows the required and reward items, progress,
 * unit face icon and title, plus a receive button shown only for achieved quests. UpdateContent
 * refreshes the display from the item data and rewires both buttons every time the cell is reused,
 * and Dispose removes their listeners. The receive button completes the quest on the server; after
 * the confirmation dialog closes it plays any story, opens the exp result scene, or runs the
 * item's receive callback.
 */
using Jalriren.Core;
using Jalriren.SceneController;
using Jalriren.UI;
using Jalriren.VO;
using System;
using UnityEngine.UI;
using UnityEngine;

namespace Scenes.School.Quest
{
	[RequireComponent (typeof (Button))]
	public class ReleaseLevelCapListItem : Jalriren.UI.TableViewCell<QuestsListItemVO>
	{
		[SerializeField]
		private Button					_button;
		[SerializeField]
		private GameObject				_questinfoGO;
		[SerializeField]
		private GameObject				_possessionGO;
		[SerializeField]
		private GameObject				_requireGO;
		[SerializeField]
		private GameObject				_rewardGO;
		[SerializeField]
		private UnitFaceIconNonLongTap	_unitFaceIcon;
		[SerializeField]
		private Button 					_receiveButton;
        [SerializeField]
        private GameObject              _clearBackGroundGO;
        [SerializeField]
        private GameObject              _exclamationGO;
        
		public override void Dispose ()
		{
            if (_button != null)
            {
                _button.onClick.RemoveAllListeners();
            }
            if (_receiveButton != null)
            {
                _receiveButton.onClick.RemoveAllListeners();
            }
		}

		public override void UpdateContent(QuestsListItemVO itemData)
		{
			var vo = itemData.questVO;
			var textTexture = itemData.unitFaceTexture;
			UpdateStatus(vo);
			SetData (vo, textTexture);
			
			//一覧の条件確認ボタン
			_button.onClick.RemoveAllListeners();
			// The detail button passes the quest to the item's callback, if one is set.
			_button.onClick.AddListener(() =>
			{
				if (itemData.callback != null)
				{
					itemData.callback(vo);
				}
			});
			
			//受取ボタン
			_receiveButton.interactable = true;
			_receiveButton.onClick.RemoveAllListeners();
			// The receive button locks itself until the receive callback runs. The += adds a
			// re-enable handler to itemData.callbackReceive on every click, so the delegate passed
			// on also carries handlers added by earlier clicks.
			_receiveButton.onClick.AddListener(() =>
			{
                 _receiveButton.interactable = false;
                 itemData.callbackReceive += () =>
                 {
                    _receiveButton.interactable = true;
                 };
                 OnClickReceiveButton(vo, itemData.callbackReceive);
			});
		}

        private void UpdateStatus(QuestVO questVO)
        {
            //status -1:未受注 1:受注済み 2:達成 3:完了
            switch (questVO.status)
            {
                // Only the achieved status shows the receive button, the clear background and the
                // exclamation mark; every other status hides them.
                default:
                    SetOrderStatus(false);
                    break;
                case Constants.Quest.StatusOrdered:
                    SetOrderStatus(false);
                    break;
                case Constants.Quest.StatusAchieved:
                    SetOrderStatus(true);
                    break;
                case Constants.Quest.StatusCompelte:
					SetOrderStatus(false);
                    break;

            }
        }

        //受け取るボタン　クリアした時のみ表示
        private void SetOrderStatus(bool achieved)
        {
            _receiveButton.gameObject.SetActive(achieved);

            _clearBackGroundGO.SetActive(achieved);

            _exclamationGO.SetActive(achieved);
      
        }

		private void SetData(QuestVO vo, Texture2D texture)
		{
			// The required text pairs the item name with completion_count, while the possession
			// count shows progress_count.
			_requireGO.FindDeep ("ItemName").GetComponent<Text> ().text = vo.require_item_name + "x" + vo.completion_count;
			_rewardGO.FindDeep ("ItemName").GetComponent<Text> ().text = vo.reward_item_name + "x" + vo.reward_item_count;
			//達成状況では進捗を合わせる為、完了数を表示
			_possessionGO.FindDeep ("Num").GetComponent<Text> ().text = vo.progress_count.ToString ();

			_requireGO.FindDeep ("ItemIcon").GetComponent<ItemIcon> ().SetItemIcon (vo.require_item_icon_path, vo.require_item_rarity);
			_rewardGO.FindDeep ("ItemIcon").GetComponent<ItemIcon> ().SetItemIcon (vo.reward_item_icon_path, vo.reward_item_rarity);
			_unitFaceIcon.SetUnitIcon (texture);

			_unitFaceIcon.SetJobKindColor (vo.job_kind);
			_questinfoGO.FindDeep ("QuestName").GetComponent<Text> ().text = vo.title;
			

		}

		private void OnClickReceiveButton(QuestVO questVO, Action callBack)
		{
			if (questVO == null)
			{
				return;
			}
			
			// After the dialog closes: a story with scenes plays and then runs callBack; a story
			// without scenes is logged and runs callBack. With no story and reward_exp above 0,
			// the exp result scene opens and callBack is not run; otherwise callBack runs
			// directly.
			App.proxy.questProxy.Complete (questVO.id, (storyVO, resultVO) => {
				ConfirmWindow confirmWindow = ConfirmWindow.Build ("確認", "報酬を受け取りました", () => {
					if (storyVO != null) {
						if (storyVO.sceneVOs.Count > 0) {
							StoryManager.Instance.storyPlay (storyVO, () => {
								if (callBack != null) {
									callBack ();
								}
							});
						} else {
							Debug.logger.LogError ("Error", "マスタにシーンが存在しません。\nstory_code:" + storyVO.code);
							if (callBack != null) {
								callBack ();
							}
						}
					} else if(questVO.reward_exp > 0) {
						QuestResultExpSceneController.LoadScene(questVO, resultVO, false);
					} else {
						//ものクエの場合は、exp報酬が少ないので経験値報酬のダイアログ遷移は省略
						if (callBack != null) {
							callBack ();
						}
					}
				}, "閉じる");
				//ダイアログをモーダルで開く
				WindowManager.OpenWithModal (confirmWindow, true);
			});
		}


	}
}
