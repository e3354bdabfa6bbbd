using UnityEngine;

namespace Jalriren.Battle.Unit
{
    /// <summary>
    /// Layout of a multi-hit group: where the group starts and where each hit sits in it.
    /// </summary>
    public partial class PopNumMulti
    {
        /// <summary>
        /// Player hits start at the unit's origin, like single player numbers; enemy hits start at
        /// one of the positionizer's free spots around the enemy.
        /// </summary>
        private void GetOrgPosition(out Vector3 dst)
        {
            if (_player)
            {
                dst = Vector3.zero;
                return;
            }
            _positionizer.GetPosition(out dst);
        }

        /// <summary>
        /// Hits climb one row each, centred on the group's origin, and alternate left and right so
        /// that neighbours do not overlap. For 3 hits: (-0.5,-1), (0.5,0), (-0.5,1). The caller
        /// scales these by the number's size.
        /// </summary>
        private void GetPosition(out Vector3 dst, int count, int index)
        {
            float x = (index % 2 == 0) ? -0.5f : 0.5f;
            float y = index - (count - 1) * 0.5f;
            dst = new Vector3(x, y, 0);
        }
    }
}
