/*
 * Holds one emotion code and its comment.
 */
using UnityEngine;

namespace Jalriren.VO
{
    public class EmotionVO
    {
        public const int EMOTION_NONE = 0;
        public const int EMOTION_INV = 1;
        public const int EMOTION_SOLO = 2;
        public const int EMOTION_BYE = 3;
        public const int EMOTION_AFK = 4;
        public const int EMOTION_SELL = 5;
        public const int EMOTION_BUY = 6;

        /// <summary>
        /// The default of 0 equals EMOTION_NONE.
        /// </summary>
        public int emotion;
        /// <summary>
        /// Starts as an empty string, not null.
        /// </summary>
        public string emotion_comment = string.Empty;
    }
}
