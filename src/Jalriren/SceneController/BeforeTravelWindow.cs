/*
 * Shows a unit just before it leaves on travel, with its info and a copy of a face scene placed
 * under a serialized parent. Initialize must run first to store the unit and the callback. The
 * leave button sends the unit to the travel proxy. When the proxy reports back, the window shows a
 * farewell balloon and shrinks the main panel away. The next mouse click then invokes the callback
 * and closes the window.
 */
using Jalriren.Core;
using Jalriren.UI;
using Jalriren.VO;
using UnityEngine;
using UnityEngine.UI;

namespace Jalriren.SceneController
{
    public class BeforeTravelWindow : WindowBase
    {
        /// <summary>
        /// Set only inside the Leave success callback, so Update ignores clicks until the farewell
        /// balloon is showing.
        /// </summary>
        private bool _seeYou;
        private UnitVO _unitVO;
        private System.Action _callback;

        [SerializeField]
        private GameObject _unitFaceSceneParentGO = null;
        [SerializeField]
        private GameObject _mainGO = null;
        [SerializeField]
        private GameObject _unitInfoGO = null;
        [SerializeField]
        private GameObject _balloonGO = null;

        protected override void Awake()
        {
            base.Awake();

            // These name lookups replace whatever was serialized. The hierarchy must hold Main
            // with a UnitInfo descendant, and UnitFaceSceneArea with a Balloon descendant.
            _mainGO = transform.FindDeep("Main");
            _unitInfoGO = _mainGO.FindDeep("UnitInfo");
            var unitFaceScene = transform.FindDeep("UnitFaceSceneArea");
            _balloonGO = unitFaceScene.FindDeep("Balloon", true);
        }

        public void Update()
        {
            // Once the farewell is up, any left click anywhere counts, and the caller's callback
            // runs before the close animation starts.
            if (_seeYou && Input.GetMouseButtonDown(0))
            {
                _callback.Invoke();
                AnimationClose();
            }
        }

        public void Initialize(UnitVO unitVO, System.Action callback)
        {
            _unitVO = unitVO;
            _callback = callback;
            _unitInfoGO.GetComponent<UnitInfoGameObject>().SetData(unitVO, null);
        }

        public void SetUnitFaceScene(GameObject unitFaceSceneGO)
        {
            // Each call adds a new copy of the given scene, and Dispose destroys these copies.
            var unitFaceSceneObj = (GameObject)Instantiate(unitFaceSceneGO);
            var unitFaceScene = unitFaceSceneObj.transform;
            unitFaceScene.SetParent(_unitFaceSceneParentGO.transform, false);
        }

        public void OnClickLeaveButton()
        {
            // Before Initialize there is no unit to send, so the click does nothing.
            if (_unitVO == null)
            {
                return;
            }

            App.proxy.travelProxy.Leave(_unitVO, () =>
                {
                    _seeYou = true;

                    var textGO = _balloonGO.FindDeep("Text", true);
                    textGO.GetComponent<Text>().text = _unitVO.messageTravelLeave;
                    _balloonGO.SetActive(true);

                    // Tweens the main panel's scale and hides it when the tween completes, leaving
                    // the balloon on screen.
                    _mainGO.transform
                        .scaleTo(0.2f, 0.5f)
                        .setOnCompleteHandler(tween => {
                            _mainGO.SetActive(false);
                        });
                }
            );
        }

        public void OnClickLeaveCancelButton()
        {
            AnimationClose();
        }

        protected override void Dispose()
        {
            base.Dispose();

            // Removes the face-scene copies before the window's own object is destroyed.
            foreach(Transform item in _unitFaceSceneParentGO.transform)
            {
                Destroy(item.gameObject);
            }

            Destroy(gameObject);
        }
    }
}
