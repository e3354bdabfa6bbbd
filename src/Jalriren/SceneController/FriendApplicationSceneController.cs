/*
 * Shows the owner of a unit rented for an expedition, lets the player send that owner a friend
 * request, and then moves on to the field scene. A caller passes the rented unit, the expedition
 * result and two callbacks to Initialize before the scene enters. The onBeforeEnter handler
 * registered in Awake then fills the owner name, rank and unit panel from that data.
 * BuildLoadAsseBundleNameList queues the unit's face icon path so SetUnitInfo can take the loaded
 * texture from assetBundleNameToAssetMap. OnClickNextButton reloads the inventory, loads an area
 * or region list scene, and then runs one of the two callbacks, chosen by whether the rank went
 * up.
 */
using Jalriren.UI;
using Jalriren.VO;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Jalriren.Core;

namespace Jalriren.SceneController
{
	public class FriendApplicationSceneController : SceneControllerBase
	{
        private UnitVO _rentalUnitVO;

        private ExpeditionResultVO _expeditionResultVO;

        private Action _openRankUpWindow;

        private Action _openNewAreaDialog;

		public override string sceneName
		{
			get
			{
				return "FriendApplication";
			}
		}

		public override string bgmName
		{
			get
			{
				return bgmContinued;
			}
		}

		public override SceneControllerBase.DisplayType displayType
		{
			get
			{
				return SceneControllerBase.DisplayType.Fullscreen;
			}
		}

		[SerializeField]
		private GameObject _rankUpWindowPrefab;

        [SerializeField]
        private GameObject _unitInfoGO;

        [SerializeField]
        private Text _playerNameText;

        [SerializeField]
        private Text _playerRankText;

		protected override void Awake()
		{
			base.Awake();
			// The texts are filled here rather than in Initialize because the handler reads
			// _expeditionResultVO and _rentalUnitVO. Both must be set before the scene enters, or
			// these member accesses throw a NullReferenceException.
			this.onBeforeEnter += new Action(delegate()
			{
                this.SetPlayerInfo();
                this.SetUnitInfo();
			});
		}

        /// <summary>
        /// Only stores the references used later by SetPlayerInfo, SetUnitInfo and
        /// OnClickNextButton. Nothing is checked for null here.
        /// </summary>
        public void Initialize(UnitVO rentalUnitVO, ExpeditionResultVO expeditionResultVO, Action openRankUpWindow, Action openNewAreaDialog)
        {
            this._rentalUnitVO = rentalUnitVO;
            this._expeditionResultVO = expeditionResultVO;
            this._openRankUpWindow = openRankUpWindow;
            this._openNewAreaDialog = openNewAreaDialog;
        }

        private void SetPlayerInfo()
        {
            this._playerNameText.text = this._expeditionResultVO.rental_owner_name;
            this._playerRankText.text = this._expeditionResultVO.rental_owner_rank.ToString();
        }

        private void SetUnitInfo()
        {
            // SetData gets null as its second argument, and the face icon is set separately below.
            // The map lookup needs face_icon_image_path to have been queued by
            // BuildLoadAsseBundleNameList, and the `as` cast gives null if that asset is not a
            // Texture2D.
            this._unitInfoGO.GetComponent<UnitInfoGameObject>().SetData(_rentalUnitVO, null);
            this._unitInfoGO.FindDeep("UnitFaceIconSimple", false).GetComponent<UnitFaceIconNonLongTap>().Initialize(
                this._rentalUnitVO,
                this.assetBundleNameToAssetMap[this._rentalUnitVO.face_icon_image_path] as Texture2D
            );
            // The panel shows max_hp and max_mp, not current values.
            this._unitInfoGO.FindDeep("Hp", false).FindDeep("HpValue", false).GetComponent<Text>().text = this._rentalUnitVO.max_hp.ToString();
            this._unitInfoGO.FindDeep("Mp", false).FindDeep("MpValue", false).GetComponent<Text>().text = this._rentalUnitVO.max_mp.ToString();
        }

		public void OnClickApplicationButton()
        {
            // Sends the request to the rented unit's player_id. The success callback opens a modal
            // confirm window that is handed OnClickNextButton, so the flow continues from that
            // window.
            App.proxy.friendProxy.SendOffer(
                this._rentalUnitVO.player_id,
                () =>
                {
                    ConfirmWindow window = ConfirmWindow.Build(
                        "確認",
                        "フレンド申請を行いました",
                        this.OnClickNextButton,
                        "閉じる"
                    );
                    WindowManager.OpenWithModal(window, true);
                },
                null
            );
        }

		public void OnClickNextButton()
		{
			// The tutorial and non-tutorial branches run the same steps. The tutorial flag only
			// changes which scene LoadAfterExpeditionScene loads.
			if (!App.core.playerVO.is_tutorial)
			{
				App.proxy.inventoryProxy.LoadInventory(delegate
				{
					// An up_rank_num of 0 runs the new-area dialog callback, and any other value
					// opens the rank-up window. Either runs only after the next scene has loaded
					// and EnterOverlay has been called.
					if (this._expeditionResultVO.up_rank_num == 0)
					{
						this.LoadAfterExpeditionScene(delegate
						{
							SceneLoader.Instance.EnterOverlay();
							this._openNewAreaDialog();
						});
					}
					else
					{
						this.LoadAfterExpeditionScene(delegate
						{
							SceneLoader.Instance.EnterOverlay();
							this._openRankUpWindow();
						});
					}
				});
			}
			else
			{
				App.proxy.inventoryProxy.LoadInventory(delegate
				{
					if (this._expeditionResultVO.up_rank_num == 0)
					{
						this.LoadAfterExpeditionScene(delegate
						{
							SceneLoader.Instance.EnterOverlay();
							this._openNewAreaDialog();
						});
					}
					else
					{
						this.LoadAfterExpeditionScene(delegate
						{
							SceneLoader.Instance.EnterOverlay();
							this._openRankUpWindow();
						});
					}
				});
			}
		}

		private void LoadAfterExpeditionScene(Action onLoadSceneCallback)
		{
			// During the tutorial the main menu is loaded instead of a field list.
			if (App.core.playerVO.is_tutorial)
			{
				MainMenuSceneController.Load(onLoadSceneCallback);
			}
			else
			{
				// Fetches the areas of the finished expedition's region. A non-empty list opens
				// the area list for that region, while an empty list falls through to loading the
				// whole world and opening the region list.
				App.proxy.fieldProxy.GetRegions(this._expeditionResultVO.region_id, this._expeditionResultVO.is_event, delegate(List<AreaVO> areaVOList)
				{
					if (areaVOList.Count > 0)
					{
						// The first callback queues asset names for the scene and the second
						// builds its header and buttons. onLoadSceneCallback runs last, after the
						// buttons exist.
						App.sceneLoader.LoadSceneAsync("SoloBattleAreaList", delegate(SceneControllerBase scene)
						{
							SoloBattleAreaListScene soloBattleAreaListScene = scene as SoloBattleAreaListScene;
							soloBattleAreaListScene.BuildLoadAsseBundleNameList(areaVOList);
						}, delegate(SceneControllerBase scene)
						{
							SoloBattleAreaListScene soloBattleAreaListScene = scene as SoloBattleAreaListScene;
							soloBattleAreaListScene.SetHeaderTitle(this._expeditionResultVO.region_name);
							soloBattleAreaListScene.CreateAreaButtons(areaVOList, this._expeditionResultVO.is_event);
							onLoadSceneCallback();
						}, true);
						// Without this return, the world fallback below would also run.
						return;
					}
					App.proxy.fieldProxy.LoadWorld(this._expeditionResultVO.is_event, delegate(List<RegionVO> regionVOList, string bannerPath, bool existTimelyDungeon)
					{
						App.sceneLoader.LoadSceneAsync("SoloBattleRegionList", delegate(SceneControllerBase scene)
						{
							SoloBattleRegionListScene soloBattleRegionListScene = scene as SoloBattleRegionListScene;
							soloBattleRegionListScene.CreateRegionButtons(regionVOList, this._expeditionResultVO.is_event, bannerPath, existTimelyDungeon);
							onLoadSceneCallback();
						});
					});
				});
			}
		}

		protected override void OnQuitCompleteLocal()
		{
			this.Dispose();
		}

        public void BuildLoadAsseBundleNameList(UnitVO rentalUnitVO)
        {
            // Must be called before the scene loads its bundles, because SetUnitInfo looks up the
            // texture by this same path.
            this.loadAssetBundleNameList.Add(rentalUnitVO.face_icon_image_path);
        }

		public override void Dispose()
		{
			base.Dispose();
		}
	}
}
