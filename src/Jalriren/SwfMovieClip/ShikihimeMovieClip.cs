/*
 * Checks a shikihime label against the MotionLabel names, cached in a static list on first use,
 * and throws on a mismatch before the base clip plays it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UniRx;
using Jalriren.Core;

namespace Jalriren.SwfMovieClip
{
    public class ShikihimeMovieClip : UnitMovieClip
    {
        public enum MotionLabel
        {
            stay_b = 1,
            stay_f = 2,
            walk_b = 3,
            walk_f = 4,
            item_b = 5,
            item_f = 6,
            start_f = 7,
            win_f = 8,
            astay_b = 9,
            astay_f = 10,
            attack_b = 11,
            attack_f = 12,
            magic_b = 13,
            magic_f = 14,
            down_b = 15,
            down_f = 16,
            up_b = 17,
            up_f = 18,
            run_b = 19,
            run_f = 20,
        }

        private static List<string> _motionList;
        public override void GotoAndPlay(string label, bool loop = true, Action callback = null)
        {
            if (_motionList == null)
            {
                _motionList = Enum.GetValues(typeof(MotionLabel)).Cast<MotionLabel>().AsSafeEnumerable().Select(x => x.ToString()).ToList();
            }
            // The message leaves out the rejected label, and these names carry no numbers, so
            // "attack_f" passes but "astay_f_1" does not.
            if (!_motionList.Contains(label))
            {
                throw new Exception("invalid shikihime label.");
            }

            base.GotoAndPlay(label, loop, callback);
        }
    }

}
