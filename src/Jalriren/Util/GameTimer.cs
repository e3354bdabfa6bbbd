/*
 * Wraps a coroutine on App.Instance that calls a callback after a delay, either once or
 * repeatedly. Cancel stops it, and Fire stops it and then calls the callback at once. The
 * coroutine starts in the constructor; Utils.OneShotTimer and PeriodicTimer build instances.
 */
using System;
using System.Collections;
using UnityEngine;
using Jalriren.Core;


namespace Jalriren.Util {
    public class GameTimer
    {
        private       Coroutine _coroutine;
        private       Action    _callback;

        public GameTimer(float seconds, Action callback, bool periodic)
        {
            this._callback  = callback;
            this._coroutine = App.Instance.StartCoroutine(WaitAndExec(seconds, callback, periodic));
        }

        public void Cancel()
        {
            App.Instance.StopCoroutine(this._coroutine);
        }

        /// <summary>
        /// Stopping first means a periodic timer does not fire again after this call.
        /// </summary>
        public void Fire()
        {
            App.Instance.StopCoroutine(this._coroutine);
            this._callback();
        }

        private IEnumerator WaitAndExec(float seconds, Action callback, bool periodic)
        {
            var count = 0;
            // Runs until stopped when periodic; otherwise it exits after one callback because
            // count becomes 1.
            while (periodic || (!periodic && count == 0))
            {
                yield return new WaitForSeconds(seconds);
                callback();
                count++;
            }
        }
    }
}
