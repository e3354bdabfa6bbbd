/*
 * Animates a multi-hit damage display. The per-hit popups pop in one after another and shrink
 * away, then the total popup appears at their average position, rises and fades. Finally it
 * destroys the container GameObject along with every popup under it. Initialize must be called
 * once after creation, with the hits and the total already scaled by the emitter. Every chain is
 * stored so OnDestroy can remove it from Go.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using Random = System.Random;

namespace Jalriren.Battle.Unit
{
    public partial class PopNumMulti : MonoBehaviour
    {
        private bool _player;
        private List<PopNum> _popNums;
        private PopNum _sumPopNum;

        private List<AbstractGoTween> _tweens;
        private PopNumPositionizer _positionizer;

        private void Awake()
        {
            _tweens = new List<AbstractGoTween>();
        }

        private void OnDestroy()
        {
            foreach (AbstractGoTween tween in _tweens)
            {
                Go.removeTween(tween);
            }
            _tweens.Clear();
        }

        public void Initialize(bool player, List<PopNum> popNums, PopNum sumPopNum, PopNumPositionizer positionizer)
        {
            this._player = player;
            this._popNums = popNums;
            this._sumPopNum = sumPopNum;
            this._positionizer = positionizer;

            Vector3 parentPos;
            Vector3 position = Vector3.zero;
            GetOrgPosition(out parentPos);
            // The total popup's scale already includes the emitter's value-based ratio, so the
            // hits are sized at 90% of it.
            Vector3 scale = _sumPopNum.transform.localScale;

            for (int i = 0; i < _popNums.Count; ++i)
            {
                var transform = _popNums[i].transform;
                transform.localScale = scale * 0.9f;

                Vector3 pos;
                GetPosition(out pos, _popNums.Count, i);
                // The offset from GetPosition is stretched by the hit's scale, 1.5 times more
                // across than up, so larger numbers spread further apart.
                pos.x = pos.x * (transform.localScale.x * 1.5f);
                pos.y = pos.y * (transform.localScale.y * 1f);
                transform.localPosition = parentPos + pos;
                // Summed so that the total can be placed at the average hit position.
                position += transform.localPosition;

                float orgScale = transform.localScale.x;
                transform.localScale = new Vector3(0, 0, 1);
                GoTween scaling = new GoTween(transform, 0.032f, new GoTweenConfig().scale(new Vector3(orgScale, orgScale, 1)));
                GoTween hide = new GoTween(transform, 0.5f, new GoTweenConfig().scale(new Vector3(0, 0, 1), false));

                // Hit i waits i*0.05 s, grows for 0.032 s, then waits 0.5 − i*0.05 s. So every hit
                // starts shrinking at 0.532 s and is gone by 1.032 s, whatever its index.
                GoTweenChain flow = new GoTweenChain().appendDelay(i * 0.05f).append(scaling).appendDelay(0.5f - (i * 0.05f)).append(hide);
                flow.play();
                _tweens.Add(flow);
            }
            
            SetSumTween(position / _popNums.Count);
        }

        private void SetSumTween(Vector3 position)
        {
            var transform = _sumPopNum.transform;

            float orgScale = transform.localScale.x;
            transform.localPosition = position;
            transform.localScale = new Vector3(0, 0, 1);
            GoTween scaling = new GoTween(transform, 0.1f, new GoTweenConfig().scale(new Vector3(orgScale, orgScale, 1f), false));
            // A relative move of 0.6 units up over 2 s from the averaged position.
            GoTween move = new GoTween(transform, 2f, new GoTweenConfig().localPosition(new Vector3(0, 0.6f, 0), true).setEaseType(GoEaseType.Linear));
            GoTween alpha = new GoTween(_sumPopNum.Alpha, 0.5f, new GoTweenConfig().floatProp("Value", 0f).setEaseType(GoEaseType.Linear));

            // Inside the flow the rise starts at 0 and the fade at 1.5 s, so both end together at
            // 2 s.
            GoTweenFlow flow = new GoTweenFlow()
                                    .insert(0, move)
                                    .insert(1.5f, alpha);
            GoTweenChain chain = new GoTweenChain();

            // Strictly above 1000 here, whereas the single-hit path shakes at 1000 or more.
            if (_sumPopNum.num > 1000)
            {
                GoTween shake = new GoTween(transform, 0.25f, new GoTweenConfig().shake(new Vector3(0.5f, 0.25f, 0), GoShakeType.Position, 1));
                // Both branches reach the flow at 1.5 s (0.4 + 0.1 + 0.25 + 0.75, or 0.4 + 0.1 +
                // 1), so the total always ends 3.5 s after Initialize.
                chain.appendDelay(0.4f).append(scaling).append(shake).appendDelay(0.75f).append(flow);
            }
            else
            {
                chain.appendDelay(0.4f).append(scaling).appendDelay(1f).append(flow);
            }
            // Destroying the container also destroys the hit and total popups, which are its
            // children.
            chain.setOnCompleteHandler(tween => { GameObject.Destroy(this.gameObject); });
            chain.play();
            _tweens.Add(chain);
        }
    }
}
