/*
 * Shows a unit's deletion lock as one of two child objects and toggles the lock through
 * App.proxy.unitProxy. Initialize must run first to bind the unit; a toggle before that does
 * nothing.
 */
using Jalriren.Core;
using UnityEngine;
using UnityEngine.UI;
using Jalriren.VO;

namespace Jalriren.UI
{
    public class UnitLockToggle : MonoBehaviour
    {

        GameObject _lockOn;
        GameObject _lockOff;

        UnitVO _unitVO;
        bool _locked;

        void Awake()
        {
            _lockOn = this.transform.FindDeep("LockOn", true);
            _lockOff = this.transform.FindDeep("LockOff", true);
        }

        public void Initialize(UnitVO unitVO)
        {
            if(unitVO.deletion_lock)
            {
                _lockOn.SetActive(true);
                _lockOff.SetActive(false);
            }
            else
            {
                _lockOn.SetActive(false);
                _lockOff.SetActive(true);
            }

            // The lock state is cached here rather than read back from the unit on each toggle.
            _locked = unitVO.deletion_lock;
            _unitVO = unitVO;
        }

        public void OnChangeUnitLockToggle()
        {
            if (_unitVO == null) return;

            // Visuals and _locked change only inside the callback, so the display flips only once
            // the proxy invokes it. Until then, another toggle sends the same request again.
            if(_locked == true)
            {
                App.proxy.unitProxy.DeletionUnLock(_unitVO, () =>
                    {
                        _locked = false;
                        _lockOn.SetActive(false);
                        _lockOff.SetActive(true);
                    });
            }
            else
            {
                App.proxy.unitProxy.DeletionLock(_unitVO, () =>
                    {
                        _locked = true;
                        _lockOn.SetActive(true);
                        _lockOff.SetActive(false);
                    });
            }
        }
    }
}
