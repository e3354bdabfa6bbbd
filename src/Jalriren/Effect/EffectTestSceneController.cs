/*
 * Debug scene for playing effect prefabs from a list assigned in the inspector, picked either by
 * the name typed into the input field or as the first list entry. Both buttons end in Play, which
 * logs an error for a missing prefab and otherwise hands the prefab to EffectManager with a
 * callback that logs when playback completes.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Jalriren.Core;
using Jalriren.SceneController;

namespace Jalriren.Effect
{
	public class EffectTestSceneController : SceneControllerBase
	{
		#region instances
		[SerializeField]
		private GameObject[] _effectPrefabs;

		[SerializeField]
		private InputField _inputField;
		#endregion instances

		#region properties

		public override DisplayType displayType
		{
			get { return DisplayType.Main; }
		}

		public override string sceneName
		{
			get { return "EffectTest"; }
		}

		public override string bgmName
		{
			get { return bgmNone; }
		}

		#endregion properties

		#region public functions

		/// <summary>
		/// Playボタンが押された時の処理
		/// </summary>
		public void OnClickPlay()
		{
			// The match is exact and case-sensitive against the prefab name. With duplicate names
			// the earliest in array order wins, and no match yields null.
			GameObject prefab = _effectPrefabs.Where(p => p.name == _inputField.text).FirstOrDefault();
			Play(prefab);
		}

		/// <summary>
		/// ０番目のエフェクトを再生
		/// </summary>
		public void OnClick0Play()
		{
			// An empty array yields null here, which Play reports as an error.
			GameObject prefab = _effectPrefabs.FirstOrDefault();
			Play(prefab);
		}

		/// <summary>
		/// エフェクトプレハブを渡して再生
		/// </summary>
		private void Play(GameObject prefab)
		{
			if (prefab == null)
			{
				Debug.logger.LogError("Error", "プレハブが存在しません。");
				return;
			}

			EffectManager.PlayEffect(prefab, () => { Debug.logger.Log("再生完了"); }, true);
		}
		#endregion public functions
	}
}
