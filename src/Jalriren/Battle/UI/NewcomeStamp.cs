/*
 * Shows a newly received stamp at a random spot on the left or right side, then Update drives it
 * through a timed sequence: a 0.1-second scale-in, a 3-second hold and a 0.1-second scale-out.
 * SetOut can end the hold early, and IsEnd lets the owner poll for when the stamp has finished.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Jalriren.Battle.UI
{
    public class NewcomeStamp : MonoBehaviour
    {
        enum State
        {
            STATE_INIT = 0,
            STATE_IN,
            STATE_WAIT,
            STATE_OUT,
            STATE_END,
        }

        /// <summary>
        /// X is picked between -350 and -320 for the left side, or between 320 and 350 for the
        /// right.
        /// </summary>
        const float LEFT_SIDE_LEFT_LIMIT = -350;
        const float LEFT_SIDE_RIGHT_LIMIT = -320;
        const float RIGHT_SIDE_LEFT_LIMIT = 320;
        const float RIGHT_SIDE_RIGHT_LIMIT = 350;
        const float TOP_LIMIT = 100;
        const float BOTTOM_LIMIT = -100;

        State state = State.STATE_INIT;
        /// <summary>
        /// Starting elapsed equal to target gives a ratio of 1 on the first Update, so INIT lasts
        /// one frame before the scale-in begins.
        /// </summary>
        float fElapseTime = 1;
        float fTargetTime = 1;

        public void Setting(Transform tra, Sprite stamp, bool in_battle, bool left)
        {
            GameObject ballon = transform.FindChild("Ballon").gameObject;
            transform.FindChild("Stamp").GetComponent<Image>().sprite = stamp;
            transform.FindChild("InBattle").gameObject.SetActive(in_battle);

            float fx = 0;
            if (left)
            {
                fx = Random.Range(LEFT_SIDE_LEFT_LIMIT, LEFT_SIDE_RIGHT_LIMIT);
            }
            else
            {
                fx = Random.Range(RIGHT_SIDE_LEFT_LIMIT, RIGHT_SIDE_RIGHT_LIMIT);
            }
            float fy = Random.Range(TOP_LIMIT, BOTTOM_LIMIT);

            transform.SetParent(tra);
            gameObject.transform.localPosition = new Vector3(fx, fy, 0);
        }

        void Update()
        {
            bool finish = false;

            // A phase's progress is elapsed over target, clamped at 1; reaching 1 resets the clock
            // and signals the state switch. At target 0.1 with 0.05 elapsed, the stamp is at half
            // scale.
            float fr = fElapseTime / fTargetTime;
            if (fr >= 1)
            {
                fr = 1;
                fElapseTime = 0;
                finish = true;
            }

            switch (state)
            {
                case State.STATE_INIT:
                    if (finish)
                    {
                        state = State.STATE_IN;
                        fTargetTime = 0.1f;
                    }
                    break;

                case State.STATE_IN:
                    {
                        gameObject.transform.localScale = new Vector3(fr, fr, 1);

                        if (finish)
                        {
                            state = State.STATE_WAIT;
                            fTargetTime = 3;
                        }
                    }
                    break;

                case State.STATE_WAIT:
                    if (finish)
                    {
                        state = State.STATE_OUT;
                        fTargetTime = 0.1f;
                    }
                    break;

                case State.STATE_OUT:
                    {
                        // Mirrors the scale-in, shrinking from full size to zero.
                        gameObject.transform.localScale = new Vector3(1 - fr, 1 - fr, 1);

                        if (finish)
                        {
                            state = State.STATE_END;
                        }
                    }
                    break;

                case State.STATE_END:
                    break;
            }

            fElapseTime += Time.deltaTime;
        }

        public void SetOut()
        {
            // Only a waiting stamp can be sent out; a stamp still scaling in, or already leaving,
            // is unaffected.
            if(state == State.STATE_WAIT)
            {
                state = State.STATE_OUT;
                fTargetTime = 0.1f;
            }
        }

        public bool IsEnd()
        {
            return state == State.STATE_END;
        }
    }
}
