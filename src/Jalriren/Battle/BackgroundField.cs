/*
 * Loads a battle field prefab by name from BattleAssets and instantiates it under field; Dispose
 * later destroys every child of field, including anything placed there other than by Init.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Jalriren.Battle
{
	public class BackgroundField : MonoBehaviour
	{
		public GameObject field;
		public GameObject targetMask;

		public void Init(string battleFieldName)
		{
			var fieldPrefab = BattleAssets.Instance.GetAsset<GameObject>(battleFieldName);
			if(fieldPrefab == null)
			{
				Debug.logger.LogError("Error", "not found battle field prefab");
				return;
			}
			var battleField = UnityEngine.Object.Instantiate(fieldPrefab);
			// Passing false keeps the prefab's local position, rotation and scale relative to
			// field instead of preserving its world placement.
			battleField.transform.SetParent(field.transform, false);
		}

		public void ShowTargetMask()
		{
		}

		public void HideTargetMask()
		{
		}

		public void Dispose()
		{
			foreach (Transform child in field.transform) {
				GameObject.Destroy(child.gameObject);
			}
		}
	}
}
