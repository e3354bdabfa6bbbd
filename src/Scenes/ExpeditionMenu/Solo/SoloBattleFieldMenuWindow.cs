/*
 * Suspend-menu window for a solo battle field. It shows the gained experience and money, lists the
 * merged rewards, and offers give-up and close actions. Initialize stores the two callbacks and
 * fills the list, placing soul rewards before item rewards. The give-up confirmation runs the
 * surrender callback and then the same close path as the close button. That path empties the list
 * and hands control to the close callback, or to the window's own closing animation when there is
 * none.
 */
using Jalriren.Battle.Solo;
using Jalriren.Core;
using Jalriren.SceneController;
using Jalriren.VO;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace Scenes.ExpeditionMenu.Solo
{
    public class SoloBattleFieldMenuWindow : WindowBase
    {

        [SerializeField]
        private GameObject _getItemsListItemPrefab; // 入手物リスト要素のプレハブ
        [SerializeField]
        private Text title;
        [SerializeField]
        private Button giveUpButton;

        [SerializeField]
        private GameObject _itemsListContent; //　入手物リスト要素を配置するノード
        [SerializeField]
        private Text _gainExpText;
        [SerializeField]
        private Text _gainMoneyText;

        private Action _onClickSurrenderButton;
        private Action _onClickCloseButton;
        /// <summary>
        /// Passed to the give-up confirmation window and to its modal opening.
        /// </summary>
        private bool _animation;

        public void Initialize(
          int exp, int money, List<SoloBattleRewardVO.Reward> rewards, Action onClickSurrenderButton, Action onClickCloseButoon = null, bool animation = true)
        {
            _gainExpText.text = exp.ToString();
            _gainMoneyText.text = money.ToString();
            _onClickSurrenderButton = onClickSurrenderButton;
            _onClickCloseButton = onClickCloseButoon;
            _animation = animation;
            // Rewards are merged by code first, then added in two passes, so all souls come before
            // all items whatever the input order.
            List<SoloBattleRewardVO.Reward> list = ArrangeRewards(rewards);
            list.Where<SoloBattleRewardVO.Reward>((Func<SoloBattleRewardVO.Reward, bool>)(a => a.kind == SoloBattleRewardVO.Kind.soul)).ForEach<SoloBattleRewardVO.Reward>((Action<SoloBattleRewardVO.Reward>)(reward =>
            {
                Transform transform = Instantiate<GameObject>(_getItemsListItemPrefab).transform;
                transform.SetParent(_itemsListContent.transform);
                // SetParent keeps world transforms by default, so the scale is reset to 1 under
                // the list node.
                transform.localScale = Vector3.one;
                transform.FindDeep("PopupReward", false).GetComponent<PopupReward>().Initialize(reward);
            }));
            list.Where<SoloBattleRewardVO.Reward>((Func<SoloBattleRewardVO.Reward, bool>)(a => a.kind == SoloBattleRewardVO.Kind.item)).ForEach<SoloBattleRewardVO.Reward>((Action<SoloBattleRewardVO.Reward>)(reward =>
            {
                Transform transform = Instantiate<GameObject>(_getItemsListItemPrefab).transform;
                transform.SetParent(_itemsListContent.transform);
                transform.localScale = Vector3.one;
                transform.FindDeep("PopupReward", false).GetComponent<PopupReward>().Initialize(reward);
            }));
        }

        public void SetTitle(string titleStr)
        {
            title.text = titleStr;
        }

        public void DisableSurrender()
        {
            this.giveUpButton.gameObject.SetActive(false);
        }

        private List<SoloBattleRewardVO.Reward> ArrangeRewards(List<SoloBattleRewardVO.Reward> list)
        {
            List<SoloBattleRewardVO.Reward> source = new List<SoloBattleRewardVO.Reward>();
            foreach (SoloBattleRewardVO.Reward item in list)
            {
                // Merging is keyed on code alone: the first entry with a code fixes the reward's
                // kind and rarity, and later entries only add their num. Example: item entries
                // with code 5 and num 3, then code 5 and num 2, make one item reward created with
                // num 1, and AddNum(2) is then called on it.
                if (source.Any<SoloBattleRewardVO.Reward>((Func<SoloBattleRewardVO.Reward, bool>)(r => r.code == item.code)))
                {
                    SoloBattleRewardVO.Reward reward = source.First<SoloBattleRewardVO.Reward>((Func<SoloBattleRewardVO.Reward, bool>)(rd => rd.code == item.code));
                    reward.AddNum(item.num);
                }
                else
                {
                    SoloBattleRewardVO.Reward reward2 = (SoloBattleRewardVO.Reward)null;
                    // Codes found in the soul item masters become soul rewards and keep their num;
                    // every other code becomes an item reward starting at 1.
                    if (App.core.gameInfoVO.soulItemMasters.Keys.Contains<int>(item.code))
                        reward2 = new SoloBattleRewardVO.Reward(SoloBattleRewardVO.Kind.soul, item.num, item.code, item.rarity);
                    else
                        reward2 = new SoloBattleRewardVO.Reward(SoloBattleRewardVO.Kind.item, 1, item.code, item.rarity);
                    source.Add(reward2);
                }
            }
            return source;
        }

        public void OnClickGiveUpButton()
        {
            YesNoWindow window = YesNoWindow.Build("確認", "ここで取得したものは全て失われます\n本当に諦めますか？", (Action)(() =>
            {
                // The surrender callback runs before the close path, so the close callback runs
                // after the surrender is recorded.
                Action downButton = _onClickSurrenderButton;
                if (downButton != null)
                    downButton();
                OnClickCloseButton();
            }), (Action)(() => OnClickCloseButton()), "はい", "いいえ", _animation);
            WindowManager.OpenWithModal(window, _animation);
        }

        public void OnClickCloseButton()
        {
            // The list entries are destroyed here so the next Initialize starts from an empty
            // list.
            foreach (Transform current in _itemsListContent.transform)
            {
                Destroy(((Component)current).gameObject);
            }

            // Both callbacks are single-use. The surrender callback is dropped, and the close
            // callback is cleared after it runs, so a second close falls back to AnimationClose.
            _onClickSurrenderButton = (Action)null;
            Action closeButtonOnClick = _onClickCloseButton;
            if (closeButtonOnClick != null)
            {
                closeButtonOnClick();
                _onClickCloseButton = (Action)null;
            }
            else
                AnimationClose();
        }

        protected override void Dispose()
        {
            base.Dispose();
            // After base cleanup, the window's own GameObject is destroyed.
            Destroy(((Component)this).gameObject);
        }
    }
}
