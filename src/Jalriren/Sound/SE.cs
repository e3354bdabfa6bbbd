/*
 * Sound effect that applies the effect mute and level settings and picks a source using per-name
 * voice limits and priority.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Audio;
using Jalriren.Core;

namespace Jalriren.Sound {
    public class SE : Sound {
        private readonly SEData _data;

        public SE(SEData data, List<AudioSource> audioSourceList, List<Sound> playingSoundList, List<Sound> pauseSoundList) 
            : base(data, audioSourceList, playingSoundList, pauseSoundList) {
            _data = data;
        }
        public new SEData data { get { return _data; } }

        public override float volume {
            get {
                var volumes = SavableSingleton<Settings>.Instance.volumes;
                if (volumes.isMuteSE) {
                    return 0;
                }
                return base.volume * volumes.se;
            }
        }

        protected override void FindSourceAndPlay(float fromSec = 0) {
            if (isPlaying) {
                PlayOnAudioSource(this.source, fromSec);
                return;
            }

            // Counts the playing effects that share this name; for example, with polyphony 2 and
            // two copies playing, the limit is reached.
            var sameSeList = playingSoundList.Cast<SE>().Where(se => se.data.name == data.name).ToList();
            var sameSeCount = sameSeList.Count;
            // 制限数到達時、最初のSEデータで鳴らしているかどうか
            if (data.polyphony <= sameSeCount) {
                // 初回発声のSEを最後まで優先する場合は何もせず終了
                if (data.firstNotePriority) {
                    return;
                }

                // 古い同名のSEを止める
                var oldSe = sameSeList.FirstOrDefault();
                if (oldSe != null) {
                    var oldSeSource = oldSe.source;
                    oldSe.Stop();
                    // The oldest copy's source is reused, so the number of same-name copies stays
                    // at the limit.
                    PlayOnAudioSource(oldSeSource, fromSec);
                    return;
                }
            }

            // Below the limit, an idle source is taken first.
            var availableAudioSource = audioSourceList.Where(source => !source.isPlaying).FirstOrDefault();
            if (availableAudioSource != null) {
                PlayOnAudioSource(availableAudioSource, fromSec);
                return;
            }

            // AudioSource があん分使われていた場合にはプライオリティが低いSEに乗っ取って再生する
            var playingSmallPriorityAudioSe = playingSoundList.Cast<SE>().FirstOrDefault(se => se.data.priority >= data.priority);
            if (playingSmallPriorityAudioSe != null) {
                // 古いSEを止めるとsourceがnullになるので、先に退避しておく
                var resuableAudioSource = playingSmallPriorityAudioSe.source;
                playingSmallPriorityAudioSe.Stop();
                PlayOnAudioSource(resuableAudioSource, fromSec);
                return;
            }
        }

        protected override void PlayOnAudioSource(AudioSource source, float fromSec = 0) {
            // The per-sound priority is copied onto the source, where a lower number is more
            // important.
            source.priority = data.priority;
            base.PlayOnAudioSource(source, fromSec);
        }
    }
}
