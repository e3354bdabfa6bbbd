/*
 * Allows only stay_f: any other label returns quietly and leaves the current motion as it was,
 * rather than throwing as other clips do.
 */
using System;

namespace Jalriren.SwfMovieClip
{
    public class NPCMovieClip : UnitMovieClip
    {
        public enum MotionLabel
        {
            stay_f = 1
        }

        public override void GotoAndPlay(string label, bool loop = true, Action callback = null)
        {
            if (label != MotionLabel.stay_f.ToString())
            {
                return;
            }
            base.GotoAndPlay(label, loop, callback);
        }
    }
}
