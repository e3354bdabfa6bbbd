/*
 * Lists the soul exchanges on offer to the player. Load first fetches the exchange records from
 * the exchange proxy, then loads this scene and stores the records through Initialize. The scroll
 * view is rebuilt from the stored list each time the scene is about to be entered. An empty list
 * opens a notice window whose close returns to the school scene.
 */
using Jalriren.Core;
using Jalriren.UI;
using Jalriren.VO;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace Jalriren.SceneController
{
    public class ExchangeSoulListSceneController : SceneControllerBase
    {
        // 吹き出し
        [SerializeField] BalloonMove balloonMove;
        [SerializeField] private Text _balloonSerif;

		[SerializeField] private Scenes.School.ExchangeItemList.ExchangeItemListScrollView _exchangeItemListScrollView;

        [SerializeField] private GameObject _equipmentIconTexturesPrefab;
        private EquipmentIconTextures _equipmentIconTextures;

        /// <summary>
        /// Starts as an empty list, so a refresh that runs before Initialize shows no rows and
        /// opens the empty-list window.
        /// </summary>
        List<ExchangeItemVO> _exchangeItemVOs = new List<ExchangeItemVO>();

		public override string sceneName { get { return "ExchangeSoulList"; } }
		public override string explainText { get { return string.Empty; } }


		protected override void Awake()
		{
			base.Awake();

			// The scroll view is rebuilt before each enter from the list Initialize last stored,
			// not once in Awake.
			onBeforeEnter += () =>
			{
				UpdateExchangeItemScrollView();
			};

			onReturnButtonClickDefault = SchoolSceneController.Load;

			// 吹き出しメッセージ
			_balloonSerif.text = "あなたの霊珠を、わたくしの貴重な品物と\n交換しませんか？";
			onEnterComplete += balloonMove.StartAnimation;

		}


        public override void Dispose()
        {
            base.Dispose();
        }


        //to request
        public static void Load()
        {
            // The scene loads only after the proxy has returned the records, and Initialize
            // receives that fetched list.
            App.proxy.exchangeProxy.Load(
            106,
            (List<ExchangeItemVO> exchangeItemVOs) =>
            {
                SceneLoader.Instance.LoadSceneAsync("ExchangeSoulList", (SceneControllerBase controller) =>
                {
                    var self = controller as ExchangeSoulListSceneController;
                    self.Initialize(exchangeItemVOs);
                });
            });
        }

        public void Initialize(List<ExchangeItemVO> exchangeItemVOs)
        {
            _exchangeItemVOs = exchangeItemVOs;
        }


        //scroll view update
        void UpdateExchangeItemScrollView()
        {
            _exchangeItemListScrollView.Init(_exchangeItemVOs);

            // The scroll view is set even for an empty list, and then the notice window is opened.
            if (_exchangeItemVOs.Count() <= 0)
            {
                OpenNoExchangeItemWindow();
                return;
            }
        }


        /// <summary>
        /// The window has no title, and closing it goes back to the school scene instead of leaving
        /// the player on an empty list.
        /// </summary>
        void OpenNoExchangeItemWindow()
        {
            var window = ConfirmWindow.Build(
                string.Empty,
                "交換できる品物がありません",
                // 行き先の処理
                SchoolSceneController.Load,
                "閉じる"
            );
            WindowManager.OpenWithModal(window);
        }

    }
}
