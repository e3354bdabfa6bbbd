/*
 * Effect data that adds a priority, a per-name voice limit and a flag that keeps the first copies
 * playing when that limit is hit.
 */
using System;
using UnityEngine;
using UnityEngine.Audio;

namespace Jalriren.Sound {
    public class SEData : SoundData {
        [Range(1, 256)]
        [SerializeField] int _priority;

        [Range(1, 4)]
        [SerializeField] int _polyphony;

        [SerializeField] bool _firstNotePriority;

        public int priority { get { return _priority; } }
        public int polyphony { get { return _polyphony; } }
        public bool firstNotePriority { get { return _firstNotePriority; } }

        /// <summary>
        /// Editor defaults: full volume, no loop, priority 128 and one voice.
        /// </summary>
        protected void Reset() {
            _originalVolume = 1;
            _loop = false;
            _loopStartSamplePoint = 0;
            _loopEndSamplePoint = 0;

            _priority = 128;
            _polyphony = 1;
            _firstNotePriority = false;
        }
    }
}
