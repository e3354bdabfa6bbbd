/*
 * A collapsible note row. Start records the designed minHeight of its LayoutElement and collapses
 * it to zero; Show sets a target, and Update eases minHeight toward that target each frame. The
 * button stays disabled while the row is collapsed or moving and is enabled only when opening
 * finishes. Clicking sends the row's cursor and content to the callback.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

namespace Scenes.School.CribNotes
{
	public class CribNotesItem : MonoBehaviour
	{
		private enum ProcMode
		{
			NOP = 0,
			OPEN = 1,
			CLOSE = 2,
		}
		
		[SerializeField]
		GameObject Cursor;
		
		LayoutElement _element;

		/// <summary>
		/// The designed height captured in Start, used as the target when opening.
		/// </summary>
		float _minHeight;

		Button _button;

		ProcMode _mode;

		string _title;
		
		string _content;

		Action<GameObject, string> _action;

		void Awake()
		{
			_element = GetComponent<LayoutElement>();
			_button = GetComponent<Button>();
		}
		
		void Start()
		{
			_minHeight = _element.minHeight;
			_element.minHeight = 0f;
			_button.enabled = false;
			
			Text text = GetComponentInChildren<Text>();
			if(text != null)
			{
				text.text = _title;
			}

			this.Cursor.SetActive(false);
		}
		
		void Update()
		{
			switch(_mode)
			{
			case ProcMode.OPEN:
				// Each frame covers deltaTime*20 of the remaining gap. At 60 fps that is about a
				// third, so from 0 toward 30 the height goes to 10, then about 16.7, and it snaps
				// once within 0.01.
				_element.minHeight = Mathf.Lerp(_element.minHeight, _minHeight, Time.deltaTime * 20f);
				if(Mathf.Abs(_element.minHeight - _minHeight) < 0.01f)
				{
					_element.minHeight = _minHeight;
					_button.enabled = true;
					_mode = ProcMode.NOP;
				}
				break;
				
			case ProcMode.CLOSE:
				_element.minHeight = Mathf.Lerp(_element.minHeight, 0f, Time.deltaTime * 20f);
				if((Mathf.Abs(_element.minHeight) < 0.01f))
				{
					_element.minHeight = 0f;
					_mode = ProcMode.NOP;
				}
				break;
			}
		}
		
		public void Initialize(string title, string content, Action<GameObject,string> func)
		{
			_title = title;
			_content = content;
			_action = func;
		}

		public void Show(bool flag)
		{
			_mode = flag ? ProcMode.OPEN : ProcMode.CLOSE;
			// Disabled at once so a row in motion cannot be clicked; OPEN re-enables it when it
			// arrives.
			_button.enabled = false;
		}

		public void OnClickButton()
		{
			_action(this.Cursor,_content);
		}
	}
}
