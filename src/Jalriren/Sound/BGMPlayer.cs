/*
 * Music player with one voice that builds one BGM per track name and reuses it.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Jalriren.Core;

namespace Jalriren.Sound {
    public class BGMPlayer : SoundPlayer {
        public static readonly string[] audioClipNames = new string[] {
            "kagura_battle01"
        };

        protected override uint polyphony { get { return 1; } }

        /// <summary>
        /// Returning the instance already playing or paused under this name keeps a single BGM
        /// object per track, so a repeat request reuses it instead of creating another.
        /// </summary>
        protected override Sound BuildSoundInstance(SoundData data, List<AudioSource> audioSourceList) {
            // 重複再生する場合を満たす
            if (IsPlaying(data.name)) {
                return _playingSoundList.First(sound => sound.name == data.name);
            }
            if (IsPause(data.name)) {
                return _pauseSoundList.First(sound => sound.name == data.name);
            }
            return new BGM(data as BGMData, audioSourceList, _playingSoundList, _pauseSoundList);
        }

        public string playingBGMName {
            get {
                // Gives the first playing entry's name, or an empty string when nothing is
                // playing.
                var sound = _playingSoundList.FirstOrDefault();
                if (sound != null) {
                    return sound.name;
                }
                return string.Empty;
            }
        }
    }
}
