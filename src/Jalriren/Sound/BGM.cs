/*
 * Background music sound whose volume adds the music mute and level settings. Starting a track
 * pauses every other sound on the shared playing list.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Audio;
using Jalriren.Core;

namespace Jalriren.Sound {
    public class BGM : Sound {
        private readonly BGMData _data;

        public BGM(BGMData data, List<AudioSource> audioSourceList, List<Sound> playingSoundList, List<Sound> pauseSoundList)
            : base(data, audioSourceList, playingSoundList, pauseSoundList) {
            _data = data;
        }
        public new BGMData data { get { return _data; } }

        public override float volume {
            get {
                var volumes = SavableSingleton<Settings>.Instance.volumes;
                if (volumes.isMuteBGM) {
                    return 0;
                }
                return base.volume * volumes.bgm;
            }
        }

        /// <summary>
        /// Other tracks are paused rather than stopped, so they keep their sample position for
        /// UnPause.
        /// </summary>
        protected override void FindSourceAndPlay(float fromSec = 0) {
            // 再生中の他のBGMは一時停止する
            foreach (var sound in playingSoundList.ToList()) {
                if (sound != this) {
                    sound.Pause();
                }
            }

            if (isPlaying) {
                PlayOnAudioSource(source, fromSec);
                return;
            }
            // A track that is not already playing always takes the first source in the list.
            PlayOnAudioSource(audioSourceList.First(), fromSec);
        }

        protected override void PlayOnAudioSource(AudioSource source, float fromSec = 0) {
            source.priority = 0;
            base.PlayOnAudioSource(source, fromSec);
        }

        /// <summary>
        /// Left empty so that a music track stays Playing even when a state read finds its source
        /// idle.
        /// </summary>
        public override void UpdateIsPlaying() {
            // no need
        }
    }
}
