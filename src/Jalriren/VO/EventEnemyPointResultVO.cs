/*
 * Records an enemy name with an event point value and a count.
 */
using UnityEngine;
using Jalriren.Core;
using Jalriren.VO;

namespace Jalriren.VO
{
    public class EventEnemyPointResultVO
    {
        public string enemy_name;
        public int point;
        public int count;
    }
}
