/*
 * Plays an effect animation together with a sound effect named by the BattleEffect or by the
 * caller. Initialize sets scale 1.2 and a sorting order by party, then marks the clip ready.
 * GotoAndPlay starts the sound after the motion, and the sound is stopped when a non-looping
 * motion finishes or the clip is stopped.
 */
using Jalriren.Battle;
using Jalriren.Core;
using System;
using UnityEngine;

namespace Jalriren.SwfMovieClip
{
    public class EffectMovieClip : UnitMovieClip
    {
        public static readonly string MotionLabel = "default";
        protected string _se;
        protected Jalriren.Sound.Sound _sound;
        public void Initialize(BattleEffect effect, int a_party_index)
        {
            Initialize(effect.asset, effect.se, a_party_index);
        }

        public void Initialize(MovieClipAsset asset, String se, int a_party_index)
        {
            Initialize(asset);
            _se = se;
            WorldSwfMovieClip clip = this.GetComponent<WorldSwfMovieClip>();
            if (clip != null)
            {
                clip.OffSet(0, 0);
            }
            
            transform.localScale = new Vector3(1.2f, 1.2f, 1);
            Renderer rendenrer = this.GetComponent<Renderer>();
            rendenrer.sortingLayerName = "Character";
            // Party index 1 draws at order 9 in the Character layer; any other index draws at
            // order 3.
            if (a_party_index == 1)
            {
                rendenrer.sortingOrder = 9;
            }
            else
            {
                rendenrer.sortingOrder = 3;
            }

            _isReady = true;
        }

        public override void Clear()
        {
            base.Clear();
            _se = null;
        }
        public override void Stop()
        {
            base.Stop();
            if (_se != null)
            {
                SoundManager.Instance.StopSE(_se);
            }
        }
        public override void GotoAndPlay(string label, bool loop = false, Action callback = null)
        {
            // Only the label "default" is accepted; any other label throws before anything starts.
            if (label != MotionLabel)
            {
                throw new Exception("invalid effect label:" + label);
            }
            // The finish callback stops the sound only for non-looping play and then runs the
            // caller's callback, so a looping effect keeps its sound until Stop.
            base.GotoAndPlay(label, loop, () =>
            {
                if (!loop)
                {
                    SoundManager.Instance.StopSE(_se);
                }
                if (callback != null)
                {
                    callback();
                }
            });
            SoundManager.Instance.PlaySE(_se);
        }

        public void SetSEName(string seName)
        {
            _se = seName;
        }
    }
}
