/*
 * Player for effects with sixteen voices, wrapping each loaded data in a new SE that shares the
 * player's playing and paused lists.
 */
using System.Collections.Generic;
using UnityEngine;
using Jalriren.Core;

namespace Jalriren.Sound {
    public class SEPlayer : SoundPlayer {
        public static readonly string[] audioClipNames = new string[] {
            "se_00_enemystance"
        };

        protected override uint polyphony { get { return 16; } }

        protected override Sound BuildSoundInstance(SoundData data, List<AudioSource> audioSourceList) {
            return new SE(data as SEData, audioSourceList, _playingSoundList, _pauseSoundList);
        }
    }
}
