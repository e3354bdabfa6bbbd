/*
 * A unit list for choosing a unit to evolve: tapping an icon opens BeforeEvolve for that unit, and
 * icons that cannot be chosen get an over-text label. Load queues the list's face icon bundles
 * before the scene loads.
 */
using System;
using Jalriren.Core;

namespace Jalriren.SceneController
{
	public class EvolveUnitSelectSceneController : UnitListSceneController
	{
		public override string sceneName {
			get {
				return "EvolveUnitSelect";
			}
		}

		public override string explainText {
			get {
				return string.Empty;
			}
		}

		protected override void Awake () {
			base.Awake();
		}

		public static void Load ()
		{
			SceneLoader.Instance.LoadSceneAsync("EvolveUnitSelect", controller => {
				var scene = controller as EvolveUnitSelectSceneController;
				scene.BuildLoadAsseBundleNameList();
			}, null, true);
		}

		protected override void SetOnClickEvent (UnitFaceIcon unitFaceIcon)
		{
			unitFaceIcon.onClick += () => {
				BeforeEvolveSceneController.Load(unitFaceIcon.unitVO);
			};
		}

		protected override void CheckAndSetIconDisable(UnitFaceIcon unitFaceIcon)
		{
			// The label is reset first, because icons are reused and this check runs again on
			// every sort or show-type change.
			unitFaceIcon.SetOverTextActive(string.Empty, false, true);

			// Only the first matching case sets a label, in this order: job cannot evolve,
			// traveling, player unit, then deletion lock.
			if (!App.core.ableToEvoloveJobCode.Contains(unitFaceIcon.unitVO.job_code))
			{
				unitFaceIcon.SetOverTextActive("進化\nできません", true, false);
			}
			else if (unitFaceIcon.unitVO.traveling)
			{
				unitFaceIcon.SetOverTextActive("修行中", true, false);
			}
			else if (unitFaceIcon.unitVO.player_unit_flg)
			{
				unitFaceIcon.SetOverTextActive("主人公", true, false);
			}
			else if (unitFaceIcon.unitVO.deletion_lock)
			{
				unitFaceIcon.SetOverTextActive("ロック中", true, false);
			}
		}
	}
}
