using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Jalriren.Core;
using Jalriren.Core.AssetBundle;
using Jalriren.VO;
using RaidWatchPanel = Scenes.Shared.RaidWatch.RaidWatch;

namespace Jalriren.SceneController
{
	/// <summary>
	/// The menu bar over the main content (SceneLoader's "MainOverlay"). Each button is a child
	/// found by name; a click runs the matching onClick…Action when a scene has set one, otherwise
	/// the button's Default, which opens the screen the button names. The RaidWatch panel wires its
	/// own button and only gets its hook from here.
	/// </summary>
	public class MainOverlayController : MonoBehaviour
	{
		private static readonly Vector3 GOING_BUTTON_LARGE_SCALE = new Vector3(1.3f, 1.3f, 1f);

		public Action onClickOpenSceneHelpButton;
		public Action onClickMainMenuButtonAction;
		public Action onClickSchoolMenuButtonAction;
		public Action onClickUnitMenuButtonAction;
		public Action onClickItemMenuButtonAction;
		public Action onClickSummonMenuButtonAction;
		public Action onClickShopMenuButtonAction;
		public Action onClickHeroineMenuButtonAction;
		public Action onClickSoloButtonAction;
		public Action onClickRaidButtonAction;
		public Action onClickPowerConfirmButtonAction;
		public Action onClickOtherMenuButtonAction;
		public Action onClickFormationButtonAction;
		public Action onClickEquipmentButtonAction;

		private RaidWatchPanel _raidWatch;
		private RaidWatchPanel raidWatch {
			get { return _raidWatch ?? (_raidWatch = gameObject.FindDeep("RaidWatch", true).GetComponent<RaidWatchPanel>()); }
		}

		private GameObject _goingButtonGO;
		private GameObject goingButtonGO {
			get { return _goingButtonGO ?? (_goingButtonGO = gameObject.FindDeep("GoingButton", true)); }
		}

		void Awake()
		{
			AddButtonListener("MainMenuButton", () => onClickMainMenuButtonAction, OnClickMainMenuButtonDefault);
			AddButtonListener("SchoolMenuButton", () => onClickSchoolMenuButtonAction, OnClickSchoolMenuButtonDefault);
			AddButtonListener("UnitMenuButton", () => onClickUnitMenuButtonAction, OnClickUnitMenuButtonDefault);
			AddButtonListener("ItemMenuButton", () => onClickItemMenuButtonAction, OnClickItemMenuButtonDefault);
			AddButtonListener("SummonMenuButton", () => onClickSummonMenuButtonAction, OnClickSummonMenuButtonDefault);
			AddButtonListener("ShopMenuButton", () => onClickShopMenuButtonAction, OnClickShopMenuButtonDefault);
			AddButtonListener("HeroineMenuButton", () => onClickHeroineMenuButtonAction, OnClickHeroineMenuButtonDefault);
			AddButtonListener("SoloButton", () => onClickSoloButtonAction, OnClickSoloButtonDefault);
			AddButtonListener("RaidButton", () => onClickRaidButtonAction, OnClickRaidButtonDefault);
			AddButtonListener("PowerConfirmButton", () => onClickPowerConfirmButtonAction, OnClickPowerConfirmButtonDefault);
			AddButtonListener("OtherMenuButton", () => onClickOtherMenuButtonAction, OnClickOtherMenuButtonDefault);
			AddButtonListener("FormationButton", () => onClickFormationButtonAction, OnClickFormationButtonDefault);
			AddButtonListener("EquipmentButton", () => onClickEquipmentButtonAction, OnClickEquipmentButtonDefault);
			// Help does nothing in scenes without help data (SceneLoader then clears the hook).
			AddButtonListener("SceneHelpButton", () => onClickOpenSceneHelpButton, () => { });
			// The going button opens the sortie choices (SOLO / RAID); the face icon the party popup.
			AddButtonListener("GoingButton", () => null, () => ToggleChild("GoingPopup"));
			AddButtonListener("PlayerFaceIcon", () => null, () => ToggleChild("PartyPopup"));
		}

		void AddButtonListener(string buttonName, Func<Action> hook, Action defaultAction)
		{
			gameObject.FindDeep(buttonName, true).GetComponent<Button>().onClick.AddListener(() => {
				Action action = hook();
				if (action != null) {
					action();
				} else {
					defaultAction();
				}
			});
		}

		void ToggleChild(string childName)
		{
			GameObject go = gameObject.FindDeep(childName, true);
			go.SetActive(!go.activeSelf);
		}

		/// <summary>
		/// Shows the bar with the player's icon.
		/// </summary>
		public void Enter()
		{
			gameObject.SetActive(true);
			SetPlayerFaceIconAsync();
		}

		/// <summary>
		/// Hides the bar, closing what it has opened.
		/// </summary>
		public void Quit()
		{
			CloseRaidWatch();
			InitGoingButton();
			InitPartyPopup();
			gameObject.SetActive(false);
		}

		public void CloseRaidWatch()
		{
			raidWatch.Close();
		}

		public void SetOnClickRaidWatchButtonAction(Action action)
		{
			raidWatch.onClickRaidWathcButtonAction = action;
		}

		/// <summary>
		/// Loads the face icon of the player's own unit into the "PlayerFaceIcon" image.
		/// </summary>
		public void SetPlayerFaceIconAsync()
		{
			UnitVO unitVO = UnitVO.GetMyUnit();
			if (unitVO == null) {
				return;
			}
			RawImage image = gameObject.FindDeep("PlayerFaceIcon", true).GetComponent<RawImage>();
			string path = unitVO.face_icon_image_path;
			// The dictionary form skips (and logs) a name the bundle masters do not list.
			AssetBundleManager.Instance.LoadAssetsAsync(new[] { path }, (Dictionary<string, UnityEngine.Object> assets) => {
				UnityEngine.Object asset;
				if (assets.TryGetValue(path, out asset)) {
					image.texture = asset as Texture2D;
				}
			});
		}

		public void SwitchGoingButtonToLarge()
		{
			goingButtonGO.transform.localScale = GOING_BUTTON_LARGE_SCALE;
		}

		public void SwitchGoingButtonToNormal()
		{
			goingButtonGO.transform.localScale = Vector3.one;
		}

		/// <summary>
		/// Closes the sortie choices opened by the going button.
		/// </summary>
		public void InitGoingButton()
		{
			gameObject.FindDeep("GoingPopup", true).SetActive(false);
		}

		/// <summary>
		/// Closes the party popup opened by the face icon.
		/// </summary>
		public void InitPartyPopup()
		{
			gameObject.FindDeep("PartyPopup", true).SetActive(false);
		}

		public void OnClickMainMenuButtonDefault()
		{
			MainMenuSceneController.Load();
		}

		public void OnClickSchoolMenuButtonDefault()
		{
			SchoolSceneController.Load();
		}

		public void OnClickUnitMenuButtonDefault()
		{
			SceneLoader.Instance.LoadSceneAsync("UnitList", controller => {
				(controller as UnitListSceneController).BuildLoadAsseBundleNameList();
			}, null);
		}

		public void OnClickItemMenuButtonDefault()
		{
			SceneLoader.Instance.LoadSceneAsync("ItemMenu");
		}

		public void OnClickSummonMenuButtonDefault()
		{
			SummonIntroductionSceneController.Load();
		}

		public void OnClickShopMenuButtonDefault()
		{
			ShopMenuSceneController.Load();
		}

		public void OnClickHeroineMenuButtonDefault()
		{
			HeroineMenuScene.Load();
		}

		public void OnClickSoloButtonDefault()
		{
			SoloBattleRegionListScene.Load(false);
		}

		public void OnClickRaidButtonDefault()
		{
			JoinBossListSceneController.Load();
		}

		public void OnClickPowerConfirmButtonDefault()
		{
			PowerConfirmSceneController.Load(ShopMenuSceneController.KIND_POWER);
		}

		public void OnClickRaidWatchButtonDefault()
		{
			raidWatch.OnClickRaidWatchButtonDefault();
		}

		public void OnClickOtherMenuButtonDefault()
		{
			SceneLoader.Instance.LoadSceneAsync("OtherMenu");
		}

		public void OnClickFormationButtonDefault()
		{
			PartyListSceneController.Load();
		}

		public void OnClickEquipmentButtonDefault()
		{
			App.proxy.inventoryProxy.LoadAllEquipments(() => SceneLoader.Instance.LoadSceneAsync("EquipmentMenu"), null);
		}
	}
}
