/*
 * Player for jingles with one voice, wrapping each loaded data in a new Jingle that shares the
 * player's playing and paused lists.
 */
using System.Collections.Generic;
using UnityEngine;
using Jalriren.Core;

namespace Jalriren.Sound {
    public class JinglePlayer : SoundPlayer {
        protected override uint polyphony { get { return 1; } }

        protected override Sound BuildSoundInstance(SoundData data, List<AudioSource> audioSourceList) {
            return new Jingle(data as JingleData, audioSourceList, _playingSoundList, _pauseSoundList);
        }
    }
}
