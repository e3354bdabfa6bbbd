/*
 * Drives the avatar change scene for one unit. Load asks the avatar proxy for the unit's avatar
 * list and opens the scene only when at least one entry is available. The loader is given two
 * callbacks on the loaded controller: one queues asset bundle names and the other calls
 * Initialize, which stores the state and fills the before and after panels. The onBeforeEnter hook
 * registered in Awake builds one list row per avatar and opens the intro window, reading assets by
 * path name from assetBundleNameToAssetMap. Changing or removing the avatar, and going back, each
 * update the current party through the unit proxy first, then load the party list at the index
 * that opened this scene.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Jalriren.Core;
using Jalriren.Core.AssetBundle;
using Jalriren.SceneController;
using Jalriren.SwfMovieClip;
using Jalriren.UI;
using Jalriren.VO;
using Scenes.UnitMenu.Avatar;
using UnityEngine;
using UnityEngine.UI;

namespace Jalriren.SceneController
{
    public class AvatarChangeSceneController : SceneControllerBase
    {
        [SerializeField] GameObject _avatarChangeItemPrefab = null;
        [SerializeField] ScrollRect _scrollRect = null;
        [SerializeField] GameObject _beforeAvatarGO = null;
        [SerializeField] GameObject _afterAvatarGO = null;
        [SerializeField] GameObject _disableAvatarGO = null;
        [SerializeField] GameObject _avatarChangeIntroWindowPrefab = null;

        /// <summary>
        /// Party index sent to UpdateCurrentParty; Initialize sets it to firstPartyIndex and
        /// nothing else in this class changes it.
        /// </summary>
        private int _currentItemIndex;
        /// <summary>
        /// Party index the party list scene is reloaded with when this scene is left by any of its
        /// three exits.
        /// </summary>
        private int _firstPartyIndex;
        private List<AvatarVO> _avatarVOList;
        private UnitVO _unitVO;

        public override string sceneName
        {
            get
            {
                return "AvatarChange";
            }
        }

        #region load, awake, close
        public static void Load(int partyIndex, UnitVO unitVO)
        {
            App.proxy.avatarProxy.List(unitVO, avatarVOList =>
            {
                // An empty list, or one whose entries are all unavailable, shows the confirmation
                // window instead of loading the scene. For example, three avatars with available
                // false give a count of 0.
                if(avatarVOList.Where(a => a.available).Count() > 0)
                {
                    SceneLoader.Instance.LoadSceneAsync("AvatarChange", 
                    controller => (controller as AvatarChangeSceneController).BuildLoadAsseBundleNameList(avatarVOList, unitVO),
                    controller => (controller as AvatarChangeSceneController).Initialize(partyIndex, avatarVOList, unitVO));
                }
                else
                {
                    WindowManager.OpenWithModal(ConfirmWindow.Build("確認", "変化できる式姫がいません", confirmButtonLabel: "閉じる"));
                }
            });
        }

        protected override void Awake()
        {
            base.Awake();
            // Rows and the intro window are built on entry rather than in Awake, because
            // BuildContents reads _avatarVOList, which is only set in Initialize.
            onBeforeEnter += () =>
            {
                BuildContents();
                ShowFaceScene();
            };
            onBeforeQuit += () =>
            {
            };
            // The default return action goes through OnClickBackButton, so backing out also
            // updates the current party before the party list loads.
            onReturnButtonClickDefault = OnClickBackButton;
        }

        void OnClickBackButton()
        {
            UpdateCurrentParty(() => PartyListSceneController.Load(_firstPartyIndex));
        }

        /// <summary>
        /// The party list the proxy returns is ignored. callback runs only inside the proxy's
        /// completion callback, so the next scene loads after the update has returned.
        /// </summary>
        void UpdateCurrentParty(Action callback)
        {
            App.proxy.unitProxy.UpdateCurrentParty(_currentItemIndex, updatePartyVOList =>
            {
                callback();
            });
        }
        #endregion

        public void Initialize(int firstPartyIndex, List<AvatarVO> avatarVOList, UnitVO unitVO)
        {
            this._unitVO = unitVO;
            this._firstPartyIndex = firstPartyIndex;
            this._currentItemIndex = firstPartyIndex;
            this._avatarVOList = avatarVOList;
            // The after panel starts hidden and the placeholder starts shown; SetAfterAvatarInfo
            // reverses both only when the unit currently uses an avatar.
            _afterAvatarGO.SetActive(false);
            _disableAvatarGO.SetActive(true);

            SetBeforeAvatarInfo(unitVO);
            if(unitVO.IsAvatar())
            {
                SetAfterAvatarInfo(unitVO);
            }
        }

        /// <summary>
        /// Uses the _origin paths and job_name_origin. Any CanvasSwfMovieClip on the clip object is
        /// destroyed, and a ShikihimeMovieClip (reused if present) plays stay_f in its place.
        /// </summary>
        void SetBeforeAvatarInfo(UnitVO unitVO)
        {
            Texture2D texture = (Texture2D)assetBundleNameToAssetMap[unitVO.face_icon_image_path_origin];
            GameObject char_chip = (GameObject)assetBundleNameToAssetMap[unitVO.chip_path_origin];
            _beforeAvatarGO.FindDeep("UnitFaceIconSimple").GetComponent<UnitFaceIcon>().Initialize(unitVO, texture);
            _beforeAvatarGO.FindDeep("Name").GetComponent<Text>().text = unitVO.job_name_origin;
            var movieClipGO = _beforeAvatarGO.FindDeep("MovieClip");
            var canvasMovieClip = movieClipGO.GetComponent<CanvasSwfMovieClip>();
            if(canvasMovieClip != null) {
                Destroy(canvasMovieClip);
            }
            var shikihimehime = movieClipGO.GetComponent<ShikihimeMovieClip>();
            if(shikihimehime == null) {
                shikihimehime = movieClipGO.AddComponent<ShikihimeMovieClip>();
            }
            shikihimehime.Initialize(char_chip.GetComponent<MovieClipAsset>());
            shikihimehime.GotoAndPlay("stay_f");
        }

        /// <summary>
        /// Mirrors SetBeforeAvatarInfo with the non-origin paths and job_name, and also puts an
        /// over-text label on the face icon.
        /// </summary>
        void SetAfterAvatarInfo(UnitVO unitVO)
        {
            _disableAvatarGO.SetActive(false);
            _afterAvatarGO.SetActive(true);
            Texture2D texture = (Texture2D)assetBundleNameToAssetMap[unitVO.face_icon_image_path];
            GameObject char_chip = (GameObject)assetBundleNameToAssetMap[unitVO.chip_path];
            var unitFaceIcon = _afterAvatarGO.FindDeep("UnitFaceIconSimple", hideLog: true).GetComponent<UnitFaceIcon>();
            unitFaceIcon.Initialize(unitVO, texture);
            unitFaceIcon.SetOverTextActive("元に戻す", true, true);

            _afterAvatarGO.FindDeep("Name").GetComponent<Text>().text = unitVO.job_name;
            var movieClipGO = _afterAvatarGO.FindDeep("MovieClip");
            var canvasMovieClip = movieClipGO.GetComponent<CanvasSwfMovieClip>();
            if(canvasMovieClip != null) {
                Destroy(canvasMovieClip);
            }
            var shikihimehime = movieClipGO.GetComponent<ShikihimeMovieClip>();
            if(shikihimehime == null) {
                shikihimehime = movieClipGO.AddComponent<ShikihimeMovieClip>();
            }
            shikihimehime.Initialize(char_chip.GetComponent<MovieClipAsset>());
            shikihimehime.GotoAndPlay("stay_f");
        }

        public void OnClickPlayMotionButton(GameObject movieClipGO)
        {
            var movieClip = movieClipGO.GetComponent<ShikihimeMovieClip>();
            movieClip.GotoAndPlay("attack_f", false, () => movieClip.GotoAndPlay("stay_f"));
        }

        /// <summary>
        /// The avatar proxy applies the change, then UpdateCurrentParty runs, then the party list
        /// reloads at _firstPartyIndex. OnClickPutOffButton follows the same chain with PutOff.
        /// </summary>
        public void OnClickListItem(AvatarVO avatarVO)
        {
            App.proxy.avatarProxy.Change(_unitVO, avatarVO, 
                () => UpdateCurrentParty(
                    () => PartyListSceneController.Load(_firstPartyIndex)
                )
            );
        }

        public void OnClickPutOffButton()
        {
            App.proxy.avatarProxy.PutOff(_unitVO, 
                () => UpdateCurrentParty(
                    () => PartyListSceneController.Load(_firstPartyIndex)
                )
            );
        }

        void ShowFaceScene()
        {
            var avatarChangeIntroWindow = Instantiate(_avatarChangeIntroWindowPrefab).GetComponent<AvatarChangeIntroWindow>();
            // This fixed asset name is the one queued in BuildLoadAsseBundleNameList. The sprite
            // is taken from its child object named Image.
            var tex =  (GameObject)assetBundleNameToAssetMap[AssetBundlePaths.face_scene_path + "c_0_492_0001"];
            var sprite = tex.FindDeep("Image").GetComponent<Image>().sprite;
            avatarChangeIntroWindow.Initialize(sprite);
            WindowManager.OpenWithModal(avatarChangeIntroWindow);
        }

        void BuildContents()
        {
            GameObject content = _scrollRect.content.gameObject;
            // Removes rows left in the scroll content before new ones are added. Destroy is
            // deferred to the end of the frame, so the old children still exist while this loop
            // runs.
            foreach (Transform child in content.transform)
            {
                Destroy(child.gameObject);
            }

            foreach (var avatarVO in _avatarVOList)
            {
                GameObject go = Instantiate(_avatarChangeItemPrefab);
                go.transform.SetParent(content.transform, false);
                AvatarVO vo = avatarVO;
                // A temporary UnitVO is built only so its face_icon_image_path and chip_path can
                // be derived from face_name. For example, avatar_code 12 gives the face_name
                // "0_12".
                UnitVO unitVO = new UnitVO();
                unitVO.face_name = "0_" + avatarVO.avatar_code;
                unitVO.job_kind = avatarVO.job_kind;
                unitVO.job_name = avatarVO.job_name;
                Texture2D texture = (Texture2D)assetBundleNameToAssetMap[unitVO.face_icon_image_path];
                GameObject char_chip = (GameObject)assetBundleNameToAssetMap[unitVO.chip_path];
                go.GetComponent<AvatarChangeItem>().Initialize(unitVO, texture, char_chip, vo, OnClickListItem);
            }
        }

        /// <summary>
        /// Dispose runs once quitting completes, and the override only delegates to the base class.
        /// </summary>
        protected override void OnQuitCompleteLocal()
        {
            Dispose();
        }

        public override void Dispose()
        {
            base.Dispose();
        }

        /// <summary>
        /// Queues the unit's origin face icon and chip, the fixed face-scene asset, and a face icon
        /// and chip named c_0_&lt;avatar_code&gt;_0001 for each avatar. For example, three avatars
        /// queue 3 + 6 = 9 names.
        /// </summary>
        public void BuildLoadAsseBundleNameList(List<AvatarVO> avatarVOList, UnitVO unitVO)
        {
            loadAssetBundleNameList.Add(unitVO.face_icon_image_path_origin);
            loadAssetBundleNameList.Add(unitVO.chip_path_origin);
            loadAssetBundleNameList.Add(AssetBundlePaths.face_scene_path + "c_0_492_0001");
            foreach (var avatarVO in avatarVOList)
            {
                loadAssetBundleNameList.Add(AssetBundlePaths.face_icon_path + "c_0_" + avatarVO.avatar_code + "_0001");
                loadAssetBundleNameList.Add(AssetBundlePaths.char_chip_path + "c_0_" + avatarVO.avatar_code + "_0001");
            }
        }
    }
}
