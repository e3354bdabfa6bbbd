/*
 * Jingle sound that takes all its behaviour from SE, including the effect mute and volume settings
 * and the source-picking rules, and only exposes its data as JingleData.
 */
using System.Collections.Generic;
using UnityEngine;
using Jalriren.Core;

namespace Jalriren.Sound {
    public class Jingle : SE {
        private readonly JingleData _data;

        public Jingle(JingleData data, List<AudioSource> audioSourceList, List<Sound> playingSoundList, List<Sound> pauseSoundList)
            : base(data, audioSourceList, playingSoundList, pauseSoundList) {
            _data = data;
        }
        public new JingleData data { get { return _data; } }
    }
}
