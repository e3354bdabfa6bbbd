/*
 * Builds a tooltip for an AIType from the manager's prefab and writes its name, trend and
 * description into child texts found by name. It has no resizing step, and closing destroys the
 * object.
 */
using Jalriren.SceneController;
using Jalriren.UI;
using Jalriren.VO;
using UnityEngine;
using UnityEngine.UI;
using Scenes.UnitMenu.Ability;

namespace Jalriren.UI {
	
	public class StrategyToolTip : ToolTipBase
	{
		public StrategyToolTip ()
		{
		}
		
		public static StrategyToolTip Build (AIType aiType)
		{
			GameObject prefab = ToolTipManager.strategyToolTipPrefab;
			
			StrategyToolTip tooltip = ((GameObject)UnityEngine.Object.Instantiate (prefab)).GetComponent<StrategyToolTip> ();
			
			tooltip.Initialize (aiType);
			return tooltip;
		}
		
		private void Initialize (AIType aiType)
		{
			// All three child texts must exist in the prefab under these names.
			gameObject.FindDeep<Text> ("TitleText").text = aiType.name;
			gameObject.FindDeep<Text> ("Trend").text = aiType.trend;
			gameObject.FindDeep<Text> ("Desc").text = aiType.description;
		}
		
		public override void DisposeToolTip ()
		{
			base.DisposeToolTip ();
			Destroy (gameObject);
		}
	}
}
