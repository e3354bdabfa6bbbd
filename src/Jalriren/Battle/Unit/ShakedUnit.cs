/*
 * Jitters this transform's local position in a short burst after StartShake and holds it at the
 * local origin otherwise. Calling StartShake again during a shake restarts the burst.
 */
using UnityEngine;

namespace Jalriren.Battle.Unit
{
    /// <summary>
    /// ゲーム振動（画面が揺れる演出用）
    /// </summary>
    public class ShakedUnit : MonoBehaviour
    {
        private const float SHAKE_START_TIME = 0.2f;
        private const float SHAKE_INVERVAL = 0.04f;
        private const int SHAKE_START_COUNT = 5;
        private const float SHAKE_RANGE = 0.25f;

        private float _shakedTime = 0.0f;
        private int _shakedCount = 0;

        public void StartShake()
        {
            _shakedTime = SHAKE_START_TIME;
            _shakedCount = SHAKE_START_COUNT;
        }

        private void Update()
        {
            // While idle, the position is forced back to zero every frame, overriding anything
            // else that moves this transform locally.
            if (_shakedTime <= 0.0f)
            {
                _shakedTime = 0.0f;
                transform.localPosition = new Vector3(0.0f, 0.0f, 0.0f);
                return;
            }

            // A jump fires once the remaining time drops to count × 0.04. Starting at 0.2 s with a
            // count of 5, jumps happen at about 0.2, 0.16, 0.12, 0.08 and 0.04 s remaining, at
            // most one per frame.
            if (_shakedCount * SHAKE_INVERVAL >= _shakedTime)
            {
                // Each jump picks x and y independently within ±0.25.
                float posX = Random.Range(-SHAKE_RANGE, SHAKE_RANGE);
                float posY = Random.Range(-SHAKE_RANGE, SHAKE_RANGE);
                transform.localPosition = new Vector3(posX, posY, 0.0f);
                --_shakedCount;
            }
            _shakedTime -= Time.deltaTime;
        }
    }
}
