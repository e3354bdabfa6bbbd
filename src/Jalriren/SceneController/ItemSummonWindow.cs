/*
 * Shows a summon window in one of two modes and starts a summon from it. Initialize picks the free
 * area or the point area. In point mode it shows the held points and how many 200-point summons
 * they cover, and it enables the single and chained buttons from that count. Each summon click
 * closes the window and calls summonProxy.Lot with code 101 and a count. The result callback loads
 * the ItemSummon or ChainItemSummon scene and hands it the GachaResultVO with the same code.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using Jalriren.Core;
using Jalriren.Proxy;
using Jalriren.Util;
using Jalriren.SceneController;
using Jalriren.VO;
using Jalriren.UI;

namespace Jalriren.SceneController {
	//=========================================================================
	public class ItemSummonWindow : WindowBase {
		#region Fields
        [SerializeField]
        private GameObject _freeAreaGO;
        [SerializeField]
        private GameObject _pointAreaGO;
        [SerializeField]
        private Text _havePointText;
        [SerializeField]
        private Text _usePointText;
        [SerializeField]
        private Text _execNumText;
        [SerializeField]
        private ColorOutlinedTextButton _summonButtonGo;
        [SerializeField]
        private ColorOutlinedTextButton _chainSummonButtonGo;
        private bool _isDailyFree;
		#endregion

		#region Methods
		//=====================================================================
		public ItemSummonWindow()
		{
		}

        /// <summary>
        /// Must run before the window is used, since it sets which area is visible and the button
        /// states; in free mode the point texts and buttons are left untouched.
        /// </summary>
        public void Initialize(bool isDailyFree) {
            this._isDailyFree = isDailyFree;
            if (this._isDailyFree) {
                this._freeAreaGO.SetActive(true);
                this._pointAreaGO.SetActive(false);
            } else {
                this._freeAreaGO.SetActive(false);
                this._pointAreaGO.SetActive(true);
                // 200 is the per-summon point cost; the same figure drives the count computed
                // below and the check that enables the buttons.
                this._usePointText.text = 200.ToString() + " P";
                int havePoint = App.core.playerVO.friend_gacha_point;
                this._havePointText.text = havePoint.ToString() + " P";
                // Dividing by 200.0 keeps the division in floating point before flooring, e.g. 730
                // points gives 3.65 and so 3 summons, while 150 points gives 0.
                int execChain = (int)System.Math.Floor(havePoint / 200.0);
                //中央表示
                if (execChain >= 1) {
                    // This text uses the uncapped count, so 2600 points reads 13 here while the
                    // chained button below is capped at 10.
                    this._execNumText.text = execChain + "回召喚できます";
                } else {
                    this._execNumText.text = "※フレンドPが足りません";
                    this._execNumText.color = Utils.ConvertHexToColor(0xfb5d60ff);
                }
                // Below 200 points both buttons are disabled; from 200 to 399 points the count is
                // 1, so only the single summon is enabled.
                if (200 <= havePoint) {
                    if (execChain > 10) {
                        execChain = 10;
                    }
                    if (execChain > 1) {
                        _summonButtonGo.interactable = true;
                        _chainSummonButtonGo.FindDeep("Text").GetComponent<Text>().text = execChain + "回";
                        _chainSummonButtonGo.interactable = true;
                        // The lambda captures execChain after capping, so a chained summon
                        // requests at most 10 at once.
                        _chainSummonButtonGo.onClick.AddListener(() => {
                            this.OnClickChainSummonButton(execChain);
                        });
                    } else {
                        _summonButtonGo.interactable = true;
                        _chainSummonButtonGo.FindDeep("Text").GetComponent<Text>().text = "連続";
                        _chainSummonButtonGo.interactable = false;
                    }
                } else {
                    _chainSummonButtonGo.FindDeep("Text").GetComponent<Text>().text = "連続";
                    _chainSummonButtonGo.interactable = false;
                    _summonButtonGo.interactable = false;
                }
            }
        }

		//=====================================================================
		protected override void Dispose()
		{
			// Base cleanup runs first, then the window's own GameObject is destroyed.
			base.Dispose();
            GameObject.Destroy(gameObject);
		}

        /// <summary>
        /// The window closes before the request is sent; the fourth argument to Lot is null, and
        /// the scene is loaded inside the result callback.
        /// </summary>
        private void execFreeSummon() {
            this.AnimationClose();
            App.proxy.summonProxy.Lot(101, 1, (GachaResultVO gachaResultVO) => {
                SceneLoader.Instance.LoadSceneAsync("ItemSummon", (SceneControllerBase controller) => {
                    ItemSummonSceneController itemSummonSceneController = controller as ItemSummonSceneController;
                    itemSummonSceneController.Initialize(gachaResultVO, 101);
                });
            }, null);
        }

        private void execChainFreeSummon(int chain) {
            this.AnimationClose();
            App.proxy.summonProxy.Lot(101, chain, (GachaResultVO gachaResultVO) => {
                SceneLoader.Instance.LoadSceneAsync("ChainItemSummon", (SceneControllerBase controller) => {
                    ChainItemSummonSceneController chainItemSummonSceneController = controller as ChainItemSummonSceneController;
                    chainItemSummonSceneController.Initialize(gachaResultVO, 101);
                });
            }, null);
        }
        #endregion
        #region Callback

        //=====================================================================
        public void OnClickFreeSummonButton()
        {
            execFreeSummon();
        }

        /// <summary>
        /// Routes to the same one-summon path as the free button, so both modes request a single
        /// Lot with code 101.
        /// </summary>
        public void OnClickSummonButton() {
            execFreeSummon();
        }

        //=====================================================================
        public void OnClickChainSummonButton(int chain) {
            execChainFreeSummon(chain);
        }
        //=====================================================================
        public void OnClickCloseButton()
        {
            AnimationClose();
        }

        #endregion
    }
}
