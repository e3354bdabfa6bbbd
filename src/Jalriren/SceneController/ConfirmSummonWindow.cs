/*
 * Drives a confirmation window shown before a summon draw. Initialize sets it up in one of two
 * ways: a single draw with tickets on hand shows ticket rows, while any other draw shows owned and
 * required points and disables the summon button when points fall short. Pressing summon closes
 * the window and sends the draw request through summonProxy. On success it loads either the Summon
 * or the ChainSummon scene and passes the draw result to that scene's controller in two callbacks.
 * Initialize must run before the button is pressed, since the stored chain count picks which path
 * runs.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Jalriren.Util;
using Jalriren.Sound;
using Jalriren.UI;
using Jalriren.VO;
using Jalriren.Core;

namespace Jalriren.SceneController
{
    public class ConfirmSummonWindow : WindowBase
    {
        [SerializeField]
        private Text _havePowerNum;    //持っている神力の数値

        [SerializeField]
        private Text _usePowerNum;     //必要な神力の数値

        [SerializeField]
        private Text _explainText;     //注意文章テキスト

        [SerializeField]
        private ColorOutlinedTextButton _summonButton;  //召喚ボタン

        [SerializeField]
        private Text _summonChainNum;   //召喚回数テキスト

        private int _chainNum;          //モードによって値が異なる。１、10

        private bool _useTicket;

        /// <summary>
        /// 初期化
        /// </summary>
        /// <param name="chainNum">
        /// 1の場合は単発、10の場合は10連続
        /// </param>
        public void Initialize(int chainNum, int ticketNum)
        {
            // Read later by OnClickSummonButton, where any value above 1 takes the chain path.
            _chainNum = chainNum;

            // チケットを持っていたら単独（１枠目のみしか使用できないようにする）
            if (chainNum == 1 && ticketNum > 0)
            {
                // Only a single draw uses a ticket, so chainNum 10 with tickets still falls
                // through to the point display below.
                _useTicket = true;
                _explainText.text = "金の型紙を使用して召喚しますか？";
                // The point rows are hidden and the ticket rows shown in their place, both found
                // by name anywhere under this window.
                gameObject.FindDeep("UsePoint", true).SetActive(false);
                gameObject.FindDeep("HavePoint", true).SetActive(false);

                var useTicket = gameObject.FindDeep("UseTicket", true);
                var haveTicket = gameObject.FindDeep("HaveTicket", true);
                useTicket.SetActive(true);
                haveTicket.SetActive(true);

                useTicket.FindDeep("TicketIcon", true).GetComponent<ItemIcon>().SetItemIcon("summon_gold", 0);
                haveTicket.FindDeep("TicketIcon", true).GetComponent<ItemIcon>().SetItemIcon("summon_gold", 0);

                gameObject.FindDeep<Text>("HaveTicketValue", true).text = ticketNum + "枚";
            }
            else
            {
                // Defaults are for a single draw. For a chain, the label count comes from
                // gameInfoVO rather than chainNum, so it shows whatever the
                // chain_gold_gacha_exec_count value is.
                int usePower = App.core.gameInfoVO.require_gold_gacha_charge_point;
                int chainExecCount = 1;

                if (_chainNum > 1)
                {
                    usePower = App.core.gameInfoVO.require_chain_gold_gacha_charge_point;
                    chainExecCount = App.core.gameInfoVO.chain_gold_gacha_exec_count;
                }

                // 所持している量によって表や色を切り替える
                _havePowerNum.text = App.core.playerVO.point.ToString();
                _usePowerNum.text = usePower.ToString();
                _summonChainNum.text = "召喚" + chainExecCount + "回：";

                // みんなの神力が足りない場合
                if (usePower > App.core.playerVO.point)
                {
                    // Reached only when the cost exceeds the points held, so an exact match still
                    // allows summoning. Otherwise the text, its color and the button state are
                    // left as they were.
                    _explainText.color = Util.Utils.ConvertHexToColor(0xFF4E4EFF);
                    _explainText.text = "神力が不足しています";
                    _summonButton.interactable = false;
                }
            }
        }

        /// <summary>
        /// 召喚ボタン
        /// </summary>
        public void OnClickSummonButton()
        {
            // The close animation is started before the request, and the request is sent without
            // waiting for it.
            AnimationClose();
            if (_chainNum > 1)
            {
                StartGoldChainSummon();
            }
            else
            {
                StartGoldSummon();
            }
        }

        /// <summary>
        /// クローズボタン
        /// </summary>
        public void OnClickCloseButton()
        {
            AnimationClose();
        }

        /// <summary>
        /// Dispose
        /// </summary>
        protected override void Dispose()
        {
            base.Dispose();
            // After base cleanup, the whole window GameObject is destroyed.
            UnityEngine.Object.Destroy(gameObject);
        }

        /// <summary>
        /// ゴールド召喚通信開始
        /// </summary>
        private void StartGoldSummon()
        {
            // On success the Summon scene is loaded. The first callback gives its controller the
            // received units to build an asset bundle name list, and the second passes the full
            // result to Initialize. Each cast throws if the scene's controller is of another type.
            App.proxy.summonProxy.Lot(2, 1, (gachaResultVO) =>
                {
                    SceneLoader.Instance.LoadSceneAsync("Summon",
                        (SceneControllerBase controller) =>
                        {
                            var summonSceneCtr = (SummonSceneController)controller;
                            summonSceneCtr.BuildLoadAsseBundleNameList(gachaResultVO.receiveUnitVOList);
                        }, (SceneControllerBase controller)=>
                        {
                            var summonSceneCtr = (SummonSceneController)controller;
                            summonSceneCtr.Initialize(gachaResultVO);
                        }, true);
                }, null);
        }

        /// <summary>
        /// ゴールド召喚(10回)通信開始
        /// </summary>
        private void StartGoldChainSummon()
        {
            // The draw count is read from gameInfoVO, the same value shown in the label, rather
            // than from _chainNum.
            App.proxy.summonProxy.Lot(2, App.core.gameInfoVO.chain_gold_gacha_exec_count, (gachaResultVO) =>
                {
                    SceneLoader.Instance.LoadSceneAsync("ChainSummon",
                    (SceneControllerBase controller) =>
                    {
                        var summonSceneCtr = (ChainSummonSceneController)controller;
                        summonSceneCtr.BuildLoadAsseBundleNameList(gachaResultVO.receiveUnitVOList);
                    }, (SceneControllerBase controller) =>
                    {
                        var summonSceneCtr = (ChainSummonSceneController)controller;
                        summonSceneCtr.Initialize(gachaResultVO);
                    }, true);

                }, null);
        }
    }
}
