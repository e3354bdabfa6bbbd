/*
 * Music data whose loop flag always reads true, so its loop points are always reported.
 */
using UnityEngine;
using UnityEngine.Audio;

namespace Jalriren.Sound {
    public class BGMData : SoundData {
        public override bool loop { get { return true; } }

        private void Reset() {
            _loop = true;
        }
    }
}
