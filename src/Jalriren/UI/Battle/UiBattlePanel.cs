/*
 * Empty MonoBehaviour base class for battle UI panels.
 */
using UnityEngine;
using UniRx.Triggers;

namespace Jalriren.UI.Battle
{
	public class UiBattlePanel : MonoBehaviour
	{
	}
}
