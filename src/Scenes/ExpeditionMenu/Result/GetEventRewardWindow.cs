/*
 * Announces event rewards earned by reaching point thresholds. Initialize creates an equipment
 * icon texture holder, plays a sound, adds one list item for each reward across all given VOs, and
 * builds a message listing every threshold. Clicking an item icon opens an equipment or item
 * detail window depending on the reward type. Closing runs the caller's action, plays a sound and
 * animates out, and Dispose destroys the spawned items and the window.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Jalriren.VO;
using Jalriren.Core;
using Jalriren.SceneController;
using Jalriren.UI;
using Jalriren.Sound;

namespace Scenes.ExpeditionMenu.Result
{
    public class GetEventRewardWindow : Jalriren.SceneController.WindowBase
    {
        [SerializeField] Text _infoText;
        [SerializeField] GameObject _rewardsGO;

        [SerializeField] GameObject _getEventRewardsListItemPrefab;
        [SerializeField] GameObject _simpleItemDetailWindow;
        [SerializeField] GameObject _simpleEquipmentDetailWindow;
        [SerializeField] GameObject _equipmentIconTexturesPrefab;

        [SerializeField] SEContainer _seContainer;

        private Action _onCloseAction;
        private EquipmentIconTextures _equipmentIconTextures;

        private List<EventRewardVO> _eventRewardVOs;

        public void Initialize(List<EventRewardVO> vos, Action onCloseAction)
        {
            _eventRewardVOs = vos;
            _onCloseAction = onCloseAction;

            // Created once here and reused by every equipment detail window opened from this
            // window.
            _equipmentIconTextures = Instantiate(_equipmentIconTexturesPrefab).GetComponent<EquipmentIconTextures>();
            _seContainer.PlaySEByName("RankUp");

            var point = "";
            // The counter puts commas only between thresholds, each with P added: requirements 100
            // and 300 give 100P,300P.
            var counter = 0;
            foreach (var vo in _eventRewardVOs)
            {
                foreach (var reward in vo.reward_list)
                {
                    var rewards = Instantiate(_getEventRewardsListItemPrefab);
                    rewards.GetComponent<EventRewardItemListItem>().Initialize(reward, OnClickItemIcon);
                    // Passing false keeps the item's local layout values instead of preserving its
                    // world position.
                    rewards.transform.SetParent(_rewardsGO.transform, false);
                }
                if (counter > 0) point += ",";
                point = point + vo.require_point + "P";
                counter++;
            }

           _infoText.text = "おめでとうございます！\n累計" + point + "を達成したため、\n以下の報酬を獲得しました！";
        }

        /// <summary>
        /// （次へ）ボタンクリック時の処理. 
        /// </summary>
        public void OnClickCloseButton()
        {
            // The caller's action runs before the cancel sound and the close animation start.
            if (_onCloseAction != null )
            {
                _onCloseAction();
            }
            _seContainer.PlaySEByName("cancel");
            this.AnimationClose();
        }

        public void OnClickItemIcon(EventRewardItemVO vo){
            // Equipment types share one window fed with the equipment VO and the icon textures;
            // the item types use the item window with the item VO.
            switch (vo.reward_item_type)
            {
                //装備
                case 1: //武器
                case 2: //上半身防具
                case 3: //下半身防具
                case 4:
                case 5:
                case 6:
                    var equipmentDetailController = Instantiate(_simpleEquipmentDetailWindow).GetComponent<EquipmentDetailWindowBase>();
                    equipmentDetailController.SetData(vo.equipmentVO, _equipmentIconTextures, null);
                    WindowManager.OpenWithModal(equipmentDetailController, true);
                    break;
                // アイテム
                case 7: //一般アイテム
                case 9: //コインパック      
                    var itemDetailController = Instantiate(_simpleItemDetailWindow).GetComponent<ItemDetailWindowBase>();
                    itemDetailController.SetData(vo.itemVO);
                    WindowManager.OpenWithModal(itemDetailController, true);
                    break;
                case 8: //カード
                    break;
                case 10: //ユニット
                    break;
                case 11: //経験値
                    break;
            }
        }

        protected override void Dispose()
        {
            base.Dispose();
            // Destroy takes effect at the end of the frame, so the children can be destroyed while
            // iterating the transform.
            foreach (Transform n in _rewardsGO.transform)
            {
                Destroy(n.gameObject);
            }
            // Clearing the reference keeps the caller's action from being held after disposal.
            _onCloseAction = null;
            Destroy(gameObject);
        }
    }
}
