/*
 * Battle skill panel, a UiBattlePanel with no members of its own.
 */
using UnityEngine;
using Jalriren.Core;
using Jalriren.VO;

namespace Jalriren.UI.Battle
{
	public class UiBattleSkillPanel : UiBattlePanel
	{
	}
}
