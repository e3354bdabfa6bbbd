/*
 * Holds the icon, name label and buff data for one buff list row.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Jalriren.Battle.UI 
{
    public class BuffListItem : MonoBehaviour
    {
        public RawImage buffIcon;
        public Text buffName;
        public Jalriren.Battle.BattleInfo.Buff buff;
    }
}
