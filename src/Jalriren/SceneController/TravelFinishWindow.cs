/*
 * Asks whether to cancel or finish a unit's travel. Initialize stores the unit and two callbacks.
 * The cancel and finish buttons each send the matching request to the travel proxy, and the window
 * runs the caller's callback and closes only once the proxy calls back. The close button closes
 * with no request.
 */
using Jalriren.Core;
using UnityEngine;

namespace Jalriren.SceneController
{
    public class TravelFinishWindow : WindowBase
    {
        private VO.UnitVO _unitVO;
        private System.Action _cancelCallback;
        private System.Action _finishCallback;

        public void Initialize(VO.UnitVO unitVO, System.Action cancelCallback, System.Action finishCallBack)
        {
            _unitVO = unitVO;
            _cancelCallback = cancelCallback;
            _finishCallback = finishCallBack;
        }

        public void OnClickCancelButton()
        {
            App.proxy.travelProxy.Cancel(
                _unitVO, () =>
                {
                    // The caller hears of the cancel before the close animation begins.
                    _cancelCallback.Invoke();
                    AnimationClose();
                });
        }

        public void OnClickFinishButton()
        {
            App.proxy.travelProxy.Finish(
                _unitVO, () =>
                {
                    _finishCallback.Invoke();
                    AnimationClose();
                });
        }

        public void OnClickCloseButton()
        {
            AnimationClose();
        }

        protected override void Dispose()
        {
            base.Dispose();
            Destroy(gameObject);
        }
    }
}
