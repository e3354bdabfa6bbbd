/*
 * Identifies a fishing spot by id and code with start and end positions.
 */
using UnityEngine;
using Jalriren.Core;

namespace Jalriren.VO
{
    public class FishingVO
    {
        public int id;
        public int code;
        public Vector2 start_position;
        public Vector2 end_position;
    }
}
