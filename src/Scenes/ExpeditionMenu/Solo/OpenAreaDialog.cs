using System;
using System.Collections.Generic;
using Jalriren.SceneController;
using UnityEngine;

namespace Scenes.ExpeditionMenu.Solo
{
	/// <summary>
	/// Tells which areas were opened, one line per area ("region area"; a weekly area has no area
	/// name and shows its region only).
	/// </summary>
	public class OpenAreaDialog : ConfirmWindow
	{
		/// <summary>
		/// With nothing opened no dialog is shown and onClose runs at once, so a chain of result
		/// windows goes on either way.
		/// </summary>
		public static void Show(GameObject prefab, List<Dictionary<string, string>> openAreas, Action onClose)
		{
			if (openAreas == null || openAreas.Count == 0)
			{
				if (onClose != null) onClose();
				return;
			}

			var lines = new List<string>();
			foreach (var area in openAreas)
			{
				lines.Add((area["region_name"] + " " + area["area_name"]).Trim());
			}

			var dialog = (Instantiate(prefab) as GameObject).GetComponent<OpenAreaDialog>();
			dialog.titleText = "新エリア解放";
			dialog.mainText = string.Join("\n", lines.ToArray()) + "\nが解放されました。";
			dialog.onConfirmClick += onClose;
			WindowManager.OpenWithModal(dialog, true);
		}
	}
}
