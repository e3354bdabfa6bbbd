/*
 * Restricts a heroine clip to the motion names in MotionLabel before handing playback to the base
 * clip. The name list is built on first use and cached in a static field shared by all heroine
 * clips. An unknown label throws with the label in its message. Only the enum names matter; their
 * numeric values are never read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UniRx;
using Jalriren.Core;
using UnityEngine;

namespace Jalriren.SwfMovieClip
{
    public class HeroineMovieClip : UnitMovieClip
    {
        public enum MotionLabel
        {
            stay_b = 0,
            stay_f = 1,
            walk_b = 2,
            walk_f = 3,
            item_b = 4,
            item_f = 5,
            start_f = 6,
            win_f_1 = 7,
            win_f_2 = 8,
            win_f_3 = 9,
            win_f_4 = 10,
            win_f_5 = 11,
            win_f_6 = 12,
            astay_b_1 = 13,
            astay_b_2 = 14,
            astay_b_3 = 15,
            astay_b_4 = 16,
            astay_b_5 = 17,
            astay_b_6 = 18,
            astay_f_1 = 19,
            astay_f_2 = 20,
            astay_f_3 = 21,
            astay_f_4 = 22,
            astay_f_5 = 23,
            astay_f_6 = 24,
            attack_b_1 = 25,
            attack_b_2 = 26,
            attack_b_3 = 27,
            attack_b_4 = 28,
            attack_f = 29,
            magic_b_5 = 30,
            magic_b_6 = 31,
            magic_f = 32,
            down_b = 33,
            down_f = 34,
            down_f_end = 35,
            up_b = 36,
            up_f = 37,
            run_b = 38,
            run_f = 39,
            fishing_b = 40,
            fishing_f = 41,
            search_b = 42,
            search_f = 43,
            search_success_f = 44,
        }

        private static List<string> _motionList;
        public override void GotoAndPlay(string label, bool loop = true, Action callback = null)
        {
            if (_motionList == null)
            {
                _motionList = Enum.GetValues(typeof(MotionLabel)).Cast<MotionLabel>().AsSafeEnumerable().Select(x => x.ToString()).ToList();
            }
            // Matching is exact and case-sensitive, so "stay_F" or a numbered name such as
            // "attack_f_1" is refused.
            if (!_motionList.Contains(label))
            {
                throw new Exception("invalid heroine label. labelName:" + label);
            }

            // loop defaults to true here, so callers that want a single pass must pass false.
            base.GotoAndPlay(label, loop, callback);
        }
    }
}
