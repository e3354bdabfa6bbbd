/*
 * Inspector-set description of one sound (its clip, mixer group, loop points and base volume),
 * which the Sound classes read when they set up a source.
 */
using UnityEngine;
using UnityEngine.Audio;

namespace Jalriren.Sound {
    public class SoundData : MonoBehaviour {
        [SerializeField] AudioClip _audioClip;
        [SerializeField] AudioMixerGroup _audioMixerGroup;
        [SerializeField] protected bool _loop;
        [SerializeField] protected int _loopStartSamplePoint;
        [SerializeField] protected int _loopEndSamplePoint;
        [Range(0f, 1f)]
        [SerializeField] protected float _originalVolume = 1f;

        public AudioClip audioClip { get { return _audioClip; } protected set { _audioClip = value; } }
        public AudioMixerGroup audioMixerGroup { get { return _audioMixerGroup; } protected set { _audioMixerGroup = value; } }
        public float originalVolume { get { return _originalVolume; } protected set { _originalVolume = value; } }
        public virtual bool loop { get { return _loop; } protected set { _loop = value; } }

        /// <summary>
        /// Loop points read as -1 when looping is off, so a non-looping sound reports no loop
        /// range.
        /// </summary>
        public int loopStartSamplePoint { get { return loop ? _loopStartSamplePoint : -1; } }
        public int loopEndSamplePoint { get { return loop ? _loopEndSamplePoint : -1; } }

        /// <summary>
        /// Empty hooks that subclasses can override.
        /// </summary>
        protected virtual void Awake() {

        }

        protected virtual void Start() {

        }

        protected virtual void Update() {

        }

        /// <summary>
        /// Lets code fill in the clip and mixer group that are otherwise set in the inspector.
        /// </summary>
        public void SetAudioClip(AudioClip clip) {
            _audioClip = clip;
        }

        public void SetAudioMixer(AudioMixerGroup mixer) {
            _audioMixerGroup = mixer;
        }
    }
}
