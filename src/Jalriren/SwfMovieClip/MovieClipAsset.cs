/*
 * Pairs a motion description text asset with its sprite-sheet texture.
 */
using UnityEngine;

namespace Jalriren.SwfMovieClip
{
    public class MovieClipAsset : MonoBehaviour
    {
        public TextAsset motion;
        public Texture2D texture;
    }
}
