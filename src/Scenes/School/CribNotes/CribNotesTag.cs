/*
 * A tab toggle that shows its scroll view only while on, moves its label to y 4 or -4, and plays
 * the select sound only on an off-to-on change.
 */
using UnityEngine;
using UnityEngine.UI;
using Jalriren.Sound;

namespace Scenes.School.CribNotes
{
	public class CribNotesTag : MonoBehaviour
	{
		[SerializeField]
		GameObject ScrollView;
		
		[SerializeField]
		GameObject Label;

		[SerializeField]
		SEContainer TabSelectSE;
		
		bool _isOn;
		
		void Start()
		{
			Toggle tag = GetComponent<Toggle>();
			tag.onValueChanged.AddListener(OnToggleChange);
			// _isOn is set before the first call, so the initial sync plays no sound.
			_isOn = tag.isOn;
			OnToggleChange(_isOn);
		}

		void OnToggleChange(bool flag)
		{
			Label.transform.localPosition = new Vector2(Label.transform.localPosition.x, flag ? 4f : -4f);
			ScrollView.SetActive(flag);
			if( flag && !_isOn)
			{
				TabSelectSE.PlaySE();
			}
			_isOn = flag;
		}
	}
}
