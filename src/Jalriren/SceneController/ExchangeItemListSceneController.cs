/*
 * Lists the exchange offers of one NPC. The static Load first fetches the offers from the exchange
 * proxy, then opens the scene and passes them to Initialize. The onBeforeEnter handler registered
 * in Awake then sets the NPC speech and image and fills the scroll view from that stored data.
 * Returning, or closing the empty-list notice, loads the school scene.
 */
using System;
using Jalriren.Core;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Jalriren.VO;
using Jalriren.UI;
using Scenes.School.ExchangeItemList;

namespace Jalriren.SceneController
{
	public class ExchangeItemListSceneController : SceneControllerBase
	{
		[SerializeField]
		private GameObject _npcChip;
		[SerializeField]
		private Texture[] _npcTexture;
		[SerializeField]
		private BalloonMove balloonMove;
		[SerializeField]
		private Text balloonSerif;
		[SerializeField]
		private ExchangeItemListScrollView _exchangeItemListScrollView;
		[SerializeField]
		private GameObject _exchangeItemListItem;
		[SerializeField]
		private GameObject _equipmentIconTexturesPrefab;
		private EquipmentIconTextures _equipmentIconTextures;
		private int _npcCode;
		/// <summary>
		/// The list starts empty, so if onBeforeEnter ran before Initialize the view would be empty
		/// and the no-items notice would open.
		/// </summary>
		private List<ExchangeItemVO> _exchangeItemVOs = new List<ExchangeItemVO>();

		public override string sceneName
		{
			get
			{
				return "ExchangeItemList";
			}
		}

		public override string explainText
		{
			get
			{
				return string.Empty;
			}
		}

		protected override void Awake()
		{
			base.Awake();
			base.onBeforeEnter += delegate
			{
				this.balloonSerif.text = this.GetNpcSerif();
				this._npcChip.GetComponent<RawImage>().texture = this.GetNpcTexture();
				this.UpdateExchangeItemScrollView();
			};
			this.onReturnButtonClickDefault = new Action(SchoolSceneController.Load);
			// The speech balloon starts animating only after the enter transition completes.
			base.onEnterComplete += new Action(this.balloonMove.StartAnimation);
		}

		public override void Dispose()
		{
			base.Dispose();
		}

		public static void Load(int npcCode)
		{
			// The scene is loaded only after the proxy returns, so Initialize receives the fetched
			// list and the NPC code together.
			App.proxy.exchangeProxy.Load(npcCode, delegate(List<ExchangeItemVO> exchangeItemVOs)
			{
				SceneLoader.Instance.LoadSceneAsync("ExchangeItemList", delegate(SceneControllerBase controller)
				{
					(controller as ExchangeItemListSceneController).Initialize(exchangeItemVOs, npcCode);
				});
			});
		}

		public void Initialize(List<ExchangeItemVO> exchangeItemVOs, int npcCode)
		{
			this._exchangeItemVOs = exchangeItemVOs;
			this._npcCode = npcCode;
		}

		private void UpdateExchangeItemScrollView()
		{
			// The scroll view is filled even when the list is empty, before the notice opens.
			this._exchangeItemListScrollView.Init(this._exchangeItemVOs);
			if (Enumerable.Count<ExchangeItemVO>(this._exchangeItemVOs) <= 0)
			{
				this.OpenNoExchangeItemWindow();
				return;
			}
		}

		private void OpenNoExchangeItemWindow()
		{
			// Closing the notice leaves for the school scene because there is nothing to pick
			// here.
			WindowManager.OpenWithModal(ConfirmWindow.Build(string.Empty, "交換できる品物がありません", new Action(SchoolSceneController.Load), "閉じる"), true);
		}

		private string GetNpcSerif()
		{
			string result = string.Empty;
			switch (this._npcCode)
			{
			case 102:
				result = "ワシが望む物を持っていれば、\n様々なアイテムと交換してやるぞ？";
				break;
			case 104:
				result = "珍しい品物を持ってくれば、便利なアイテムと\n交換してあげよう。";
				break;
			case 107:
				result = "あなたの持つ式姫の分霊を合わせ、\n御霊といたしましょう。";
				break;
			}
			return result;
		}

		private Texture GetNpcTexture()
		{
			Texture result = null;
			// Uses the same mapping as the detail scene: 104 to slot 0, 102 to slot 1 and 107 to
			// slot 2; other codes give null.
			switch (this._npcCode)
			{
			case 102:
				result = this._npcTexture[1];
				break;
			case 104:
				result = this._npcTexture[0];
				break;
			case 107:
				result = this._npcTexture[2];
				break;
			}
			return result;
		}
	}
}
